/*
 * Loads the SDK configuration from fenlario.config.json, at the path that the file system
 * abstraction resolves relative to the assembly. The JSON is deserialized into SdkConfiguration.
 * Property names match case-insensitively, and GnpAddressConverter handles Address values. A
 * missing file and any failure while reading or parsing both fall back to a default
 * SdkConfiguration, so callers always get an object.
 */
using System;
using System.IO;
using System.Text.Json;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Configuration
{
    internal class ConfigurationService
    {
        private readonly ILogger logger;
        private readonly IFileSystem fileSystem;

        /// <summary>
        /// The converter lets Address properties such as Gnp.SourceAddress be written as hex ids or
        /// names.
        /// </summary>
        private readonly JsonSerializerOptions serializerOptions = new()
        {
            Converters = {new GnpAddressConverter()},
            PropertyNameCaseInsensitive = true
        };

        public ConfigurationService(ILogger logger, IFileSystem fileSystem)
        {
            this.logger = logger;
            this.fileSystem = fileSystem;
        }

        public SdkConfiguration ReadConfiguration()
        {
            try
            {
                var assemblyPath = this.fileSystem.GetPathRelativeToAssembly("fenlario.config.json");
                // A missing file is treated as normal, not as an error, and yields defaults
                // without logging.
                if (!File.Exists(assemblyPath))
                {
                    return GetDefaultConfiguration();
                }

                var content = File.ReadAllText(assemblyPath);
                return ParseConfiguration(content);
            }
            catch (Exception e)
            {
                // Malformed JSON or a converter failure ends up here. It is logged and swallowed
                // so that startup continues with defaults.
                logger.WriteException(e, StackLayer.NetLib);
                return GetDefaultConfiguration();
            }
        }

        internal SdkConfiguration ParseConfiguration(string content)
        {
            // Throws on malformed content. ReadConfiguration relies on its own catch to handle
            // that.
            return JsonSerializer.Deserialize<SdkConfiguration>(
                content,
                serializerOptions
            )!;
        }

        private SdkConfiguration GetDefaultConfiguration()
        {
            return new SdkConfiguration();
        }
    }
}
