namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

/// <summary>The transport with this id went away.</summary>
public class EventDetach : EventBase
{
    public string Id { get; set; }
}
