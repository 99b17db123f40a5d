/*
 * Gives up the call lock on a transport, under the tag "releaseCallLock"; the id is fixed at
 * construction.
 */
namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;

public class ActionReleaseCallLock : ActionBase
{
    public ActionReleaseCallLock(string transportId)
    {
        TransportId = transportId;
    }

    public string TransportId { get; }
}
