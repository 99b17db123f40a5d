/*
 * Whether the softphone has focus, under the tag "softphoneInFocus".
 */
namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

public class EventSoftphoneInFocus : EventBase
{
    public bool InFocus { get; set; }
}
