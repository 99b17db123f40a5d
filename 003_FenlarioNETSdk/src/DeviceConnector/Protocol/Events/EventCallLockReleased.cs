/*
 * The call lock on this transport was released, under the tag "callLockReleased".
 */
namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

public class EventCallLockReleased : EventBase
{
    public string TransportId { get; set; }
}
