/*
 * Requests a usage's feature report under the tag "requestHidFeature"; EventResponseHidFeature
 * carries a Token and an int value.
 */
namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;

public class ActionRequestHidFeature : ActionBase
{
    public string Id { get; set; }
    public string Token { get; set; }
    public int UsagePage { get; set; }
    public int Usage { get; set; }
}
