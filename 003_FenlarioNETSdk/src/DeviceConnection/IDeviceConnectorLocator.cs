/*
 * Resolves which connector to use from the device discovery configuration.
 */
using Fenlario.NET.Sdk.Configuration;

namespace Fenlario.NET.Sdk.DeviceConnection
{
    internal interface IDeviceConnectorLocator
    {
        DeviceConnectorInfo GetDeviceConnectorInfo(DeviceDiscoveryConfiguration configuration);
    }
}
