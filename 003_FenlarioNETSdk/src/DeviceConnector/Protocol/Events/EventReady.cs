/*
 * The connector is ready: it gives its version and the features it offers, under the tag "ready".
 */
namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

public class EventReady : EventBase
{
    public string Version { get; set; }
    public bool FenlarioDirectInstalled { get; set; }
    public ProtocolFeatureRegistry Features { get; set; } = new();
}
