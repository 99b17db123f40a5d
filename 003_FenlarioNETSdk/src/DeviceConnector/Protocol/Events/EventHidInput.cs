/*
 * An input report from a usage, under the tag "hidInput", with Value decoded from base64.
 */
namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

public class EventHidInput : EventBase
{
    public string Id { get; set; }
    public int UsagePage { get; set; }
    public int Usage { get; set; }
    public byte[] Value { get; set; }
}
