/*
 * GNP settings. SourceAddress stays Address.Pc when the config file omits it.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Configuration
{
    internal class GnpConfiguration
    {
        public Address SourceAddress { get; set; } = Address.Pc;
    }
}
