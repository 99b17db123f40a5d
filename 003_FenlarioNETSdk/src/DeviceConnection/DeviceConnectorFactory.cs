/*
 * Builds a connector process from the launch details that the locator resolves for the discovery
 * settings, without starting it. All three standard streams are redirected and no window is shown,
 * which DeviceConnector relies on to talk to the process. The caller must call Start on the
 * returned object.
 */
using Fenlario.NET.Sdk.Configuration;
using Fenlario.NET.Sdk.Core;
using System;
using System.Diagnostics;

namespace Fenlario.NET.Sdk.DeviceConnection
{
    internal class DeviceConnectorFactory : IDeviceConnectorFactory
    {
        private readonly IDeviceConnectorLocator locator;
        private readonly DeviceDiscoveryConfiguration deviceDiscoveryConfiguration;

        public DeviceConnectorFactory(IDeviceConnectorLocator locator, DeviceDiscoveryConfiguration deviceDiscoveryConfiguration)
        {
            this.locator = locator;
            this.deviceDiscoveryConfiguration = deviceDiscoveryConfiguration;
        }

        public IDeviceConnectorProcess Create()
        {
            // This call sits outside the try block, so an exception from the locator, such as its
            // own InitException, propagates unwrapped.
            var deviceConnectorInfo = 
                this.locator.GetDeviceConnectorInfo(this.deviceDiscoveryConfiguration);
            try
            {
                var deviceConnectorProcess = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = deviceConnectorInfo.Path,
                        Arguments = deviceConnectorInfo.Arguments,
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        RedirectStandardOutput = true,
                        RedirectStandardInput = true,
                        RedirectStandardError = true
                    },

                };
                
                return new DeviceConnector(deviceConnectorProcess, deviceConnectorInfo.StdErrIsDebug);
            }
            catch (Exception ex)
            {
                // Any failure while building the process object is rewrapped as InitException,
                // with the original exception kept as the inner exception.
                throw new InitException("Something went wrong when initializing the Fenlario Device Connector", ex);
            }
        }

    }
}
