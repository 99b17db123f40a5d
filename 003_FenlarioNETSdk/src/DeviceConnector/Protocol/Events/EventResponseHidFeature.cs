/*
 * The value read in answer to a feature-report request, matched to that request by Token.
 */
namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

public class EventResponseHidFeature : EventBase
{
    public string Token { get; set; }
    public int Value { get; set; }
}
