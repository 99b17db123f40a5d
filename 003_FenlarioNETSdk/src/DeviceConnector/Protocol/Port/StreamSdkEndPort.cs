using System.Diagnostics;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Port;

/// <summary>The SDK's end: events from the connector process's stdout, actions to its stdin.</summary>
public class StreamSdkEndPort : StreamProtocolPort<EventBase, ActionBase>
{
    public StreamSdkEndPort(Process process)
        : base(process.StandardOutput, process.StandardInput)
    {
    }
}
