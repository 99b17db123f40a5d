using Fenlario.NET.Sdk.DeviceConnection;

namespace Fenlario.NET.Sdk.Configuration
{
    /// <summary>
    /// Public discovery settings: a Bluetooth Classic switch, plus an optional connector instance
    /// or a connector path and its arguments.
    /// </summary>
    public sealed class DeviceDiscoveryConfiguration
    {
        public bool EnableBluetoothClassic { get; set; }
        public IDeviceConnector? DeviceConnector { get; set; }
        public string? DeviceConnectorPath { get; set; }
        public string? DeviceConnectorArguments { get; set; }
    }
}
