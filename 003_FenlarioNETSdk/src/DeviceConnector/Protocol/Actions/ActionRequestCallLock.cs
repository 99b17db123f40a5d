/*
 * Asks for the call lock on a transport; an EventResponseCallLock gives the answer.
 */
namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;

public class ActionRequestCallLock : ActionBase
{
    public ActionRequestCallLock(string transportId)
    {
        TransportId = transportId;
    }

    public string TransportId { get; }
}
