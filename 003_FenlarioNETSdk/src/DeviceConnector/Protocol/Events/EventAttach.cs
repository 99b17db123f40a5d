/*
 * The message sent when a transport appears, carrying its HID usages, its connection type and the
 * protocol features it offers.
 */
namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

/// <summary>A transport (a USB or Bluetooth connection to a device) appeared.</summary>
public class EventAttach : EventBase
{
    public string TransportId { get; set; }
    public int Vid { get; set; }
    public int Pid { get; set; }
    public string Name { get; set; }
    public string SerialNumber { get; set; }
    /// <summary>
    /// This stays empty rather than null when a message has no descriptor field.
    /// </summary>
    public IEnumerable<HidUsage> Descriptor { get; set; } = Array.Empty<HidUsage>();
    public ConnectionInfo Connection { get; set; } = new();
    public ProtocolFeatureRegistry Features { get; set; } = new();
}

public class ConnectionInfo
{
    public ConnectionType Type { get; set; }
}

/// <summary>
/// Read by name; unlike Core.Types.ConnectionType, it has no Indirect member.
/// </summary>
public enum ConnectionType
{
    Usb,
    Bluetooth,
    BluetoothLe
}
