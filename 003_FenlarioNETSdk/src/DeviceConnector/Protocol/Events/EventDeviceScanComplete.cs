namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

/// <summary>Every transport present at start-up has been attached.</summary>
public class EventDeviceScanComplete : EventBase
{
}
