namespace Fenlario.NET.Sdk.Core.Types;

public enum ConnectionType
{
    Usb,
    Bluetooth,
    BluetoothLe,
    /// <summary>A headset reached through a dongle or base.</summary>
    Indirect
}
