namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

/// <summary>A message from the device connector. <see cref="Event"/> is its tag.</summary>
public abstract class EventBase
{
    protected EventBase()
    {
        Event = ProtocolSerializer.TagOf(GetType(), "Event");
    }

    public string Event { get; set; }
}
