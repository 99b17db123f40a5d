/*
 * Sets a usage's feature report to a single byte, under the tag "setHidFeature".
 */
namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;

public class ActionSetHidFeature : ActionBase
{
    public string Id { get; set; }
    public int UsagePage { get; set; }
    public int Usage { get; set; }
    public byte Value { get; set; }
}
