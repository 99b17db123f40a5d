namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

/// <summary>An event whose tag this SDK doesn't know.</summary>
public class EventUnknown : EventBase
{
    public EventUnknown(string tag)
    {
        Event = tag;
    }
}
