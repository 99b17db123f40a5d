using Fenlario.NET.Sdk.Core.Types;

namespace Fenlario.NET.Sdk.ConnectionDetection;

/// <summary>
/// This class represents a connection event not compliant with GNP protocol, or a connection event prior to 
/// GNP devices detection. Root events occur as result of USB transport hot-plugging. In those cases we don't
/// receive device neither Serial number information.
/// </summary>
internal class BasicUsbDeviceConnectionEvent : IConnectionEvent
{
    public DeviceType DeviceType { get; } = DeviceType.Any;
    public bool IsRootConnection { get; } = true;

    public BasicUsbDeviceConnectionEvent(IConnectionInternal connection, int vendorId, int productId, string name)
    {
        Connection = connection;
        Vid = vendorId;
        Pid = productId;
        Name = name;
    }

    public IReadOnlyList<string> SerialNumbers
    {
        get { return Array.Empty<string>(); }
    }

    public int Vid { get; }
    public int Pid { get; }
    public string Name { get; }
    public string TransportId
    {
        get { return Connection.Id.TransportId; }
    }
    public IConnectionInternal Connection { get; }
    public bool IsConnectedThroughDongle { get; }

    public IConnectionId ConnectionId
    {
        get { return Connection.Id; }
    }

    public bool SupportsGnp()
    {
        return false;
    }
}
