namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

/// <summary>The GNP lock requested with this token is granted.</summary>
public class EventResponseGnpLock : EventBase
{
    public string Token { get; set; }
}
