/*
 * Root of the configuration tree. Each section is pre-initialized, so a section missing from the
 * JSON still yields a default object rather than null.
 */
using System.Text.Json;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Configuration
{
    internal class SdkConfiguration
    {
        public TransportLoggingConfiguration TransportLogging { get; set; } =
            new TransportLoggingConfiguration();

        public DeviceConnectorConfiguration DeviceConnector { get; set; } =
            new DeviceConnectorConfiguration();

        public GnpConfiguration Gnp { get; set; } = new GnpConfiguration();
    }
}
