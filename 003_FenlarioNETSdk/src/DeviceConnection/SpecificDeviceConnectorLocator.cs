/*
 * Returns launch details for a connector whose path and arguments come from configuration, with
 * environment variables expanded in both. The file is not checked for existence, and its standard
 * error is never treated as debug output.
 */
using Fenlario.NET.Sdk.Configuration;
using System;

namespace Fenlario.NET.Sdk.DeviceConnection
{
    internal class SpecificDeviceConnectorLocator : IDeviceConnectorLocator
    {
        private readonly DeviceConnectorConfiguration config;

        public SpecificDeviceConnectorLocator(DeviceConnectorConfiguration config)
        {
            this.config = config;
        }

        public DeviceConnectorInfo GetDeviceConnectorInfo(DeviceDiscoveryConfiguration configuration)
        {
            return new DeviceConnectorInfo(Environment.ExpandEnvironmentVariables(config.Path), false, GetCommandLineArguments(configuration));
        }

        private string GetCommandLineArguments(DeviceDiscoveryConfiguration configuration)
        {
            var arguments = string.IsNullOrWhiteSpace(config.Arguments)
                ? string.Empty
                : Environment.ExpandEnvironmentVariables(config.Arguments);

            // The switch is appended with a leading space, so with no configured arguments the
            // result is " --enable-classic-bt".
            if (configuration.EnableBluetoothClassic)
            {
                arguments += " --enable-classic-bt";
            }

            return arguments;
        }
    }
}
