namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

/// <summary>The answer to a call-lock request on a transport: granted, or held by another client.</summary>
public class EventResponseCallLock : EventBase
{
    public string TransportId { get; set; }
    public bool Granted { get; set; }
}
