/*
 * Picks the bundled connector executable for the current operating system and checks that the file
 * exists before returning its launch details. The platform checks run in a fixed order: Linux,
 * then macOS, then a Darwin match in the OS description, then Windows. The first match wins, so
 * this order decides which folder is used. Any other platform raises InitException.
 */
using Fenlario.NET.Sdk.Configuration;
using Fenlario.NET.Sdk.Core;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Fenlario.NET.Sdk.DeviceConnection
{
    internal class OsDeviceConnectorLocator : IDeviceConnectorLocator
    {
        /// <summary>
        /// Resolved once, as the Fenlario.Utilities/DeviceConnector folder next to this assembly;
        /// the per-OS subfolder is appended later.
        /// </summary>
        private static readonly string ConsoleAppsFolder =
            Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!, "Fenlario.Utilities", "DeviceConnector");

        public DeviceConnectorInfo GetDeviceConnectorInfo(DeviceDiscoveryConfiguration configuration)
        {
            var connectorInfo = GetOsSpecificDeviceConnector(configuration);
            // The existence check happens here, so the error message names the exact path that was
            // probed.
            if (!File.Exists(connectorInfo.Path))
            {
                throw new InitException($"The Fenlario Device Connector was not found in {connectorInfo.Path}. Make sure your build copies the executable correctly.");
            }

            return connectorInfo;
        }

        private static DeviceConnectorInfo GetOsSpecificDeviceConnector(DeviceDiscoveryConfiguration configuration)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                // Linux is the only platform whose standard error is treated as debug output.
                return new DeviceConnectorInfo(Path.Combine(ConsoleAppsFolder, "linux", "fenlario-device-connector"), true, "");
            }

            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                return new DeviceConnectorInfo(Path.Combine(ConsoleAppsFolder, "darwin", "fenlario-device-connector"), false, "");
            }

            if (IsMacCatalyst())
            {
                return new DeviceConnectorInfo(GetMacCatalystDeviceConnectorPath(), false, "");
            }

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // Only on Windows does the Bluetooth Classic setting become a command-line switch;
                // the other platforms ignore it.
                var btclassic = configuration.EnableBluetoothClassic ? "--enable-classic-bt" : string.Empty;
                return new DeviceConnectorInfo(Path.Combine(ConsoleAppsFolder, "win32", "fenlario-device-connector.exe"), false, btclassic);
            }

            throw new InitException("Unsupported OS");
        }

        private static bool IsMacCatalyst()
        {
            // Tests case-insensitively for "Darwin" anywhere in the OS description, and is reached
            // only when the OSX check failed.
            return RuntimeInformation.OSDescription.IndexOf("Darwin",
                StringComparison.InvariantCultureIgnoreCase) >= 0;
        }


        private static string GetMacCatalystDeviceConnectorPath()
        {
            // Unlike the other platforms, this path goes up one level from the assembly folder
            // into a sibling Resources folder instead of using ConsoleAppsFolder.
            return Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                "..", "Resources", "Fenlario.Utilities", "DeviceConnector", "darwin", "fenlario-device-connector");
        }
    } 
}
