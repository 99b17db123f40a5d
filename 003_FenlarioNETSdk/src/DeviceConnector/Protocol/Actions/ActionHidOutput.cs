/*
 * Output report bytes for a usage, sent under the tag "hidOutput", with Value written as base64.
 */
namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;

public class ActionHidOutput : ActionBase
{
    public string Id { get; set; }
    public int UsagePage { get; set; }
    public int Usage { get; set; }
    public byte[] Value { get; set; }
}
