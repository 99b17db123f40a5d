/*
 * Optional executable path and argument string for the device connector, bound from the
 * DeviceConnector section of the config file.
 */
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Configuration
{
    internal class DeviceConnectorConfiguration
    {
        public string? Path { get; set; }
        public string? Arguments { get; set; }
    }
}
