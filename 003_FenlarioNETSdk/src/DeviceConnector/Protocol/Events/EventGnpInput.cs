namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

/// <summary>GNP bytes from a transport.</summary>
public class EventGnpInput : EventBase
{
    public string TransportId { get; set; }
    public byte[] CommandData { get; set; }
}
