using Fenlario.NET.Sdk.Core.Types;

namespace Fenlario.NET.Sdk.ConnectionDetection;

/// <summary>A connection was found, with what could be read of the device behind it.</summary>
internal interface IConnectionEvent
{
    DeviceType DeviceType { get; }
    bool IsRootConnection { get; }
    IReadOnlyList<string> SerialNumbers { get; }
    int Vid { get; }
    int Pid { get; }
    string Name { get; }
    string TransportId { get; }
    IConnectionInternal Connection { get; }
    bool IsConnectedThroughDongle { get; }
    IConnectionId ConnectionId { get; }
    bool SupportsGnp();
}
