namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

/// <summary>The protocol features the other end offers; a feature that is not null is offered.</summary>
public class ProtocolFeatureRegistry
{
    public object Gnp { get; set; }
}
