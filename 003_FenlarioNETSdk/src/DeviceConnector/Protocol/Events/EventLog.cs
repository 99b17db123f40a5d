/*
 * A log line from the connector; Level is a plain string, not an enum.
 */
namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

public class EventLog : EventBase
{
    public string Level { get; set; }
    public string Message { get; set; }
}
