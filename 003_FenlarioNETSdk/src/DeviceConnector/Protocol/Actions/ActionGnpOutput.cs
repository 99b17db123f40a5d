namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;

/// <summary>GNP bytes for a transport.</summary>
public class ActionGnpOutput : ActionBase
{
    public string TransportId { get; set; }
    public byte[] CommandData { get; set; }
}
