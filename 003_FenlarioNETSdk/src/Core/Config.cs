/*
 * Holds start-up settings: the three identification strings are fixed at construction, each
 * instance gets its own discovery settings, and DebugLogging can change later.
 */
using Fenlario.NET.Sdk.Configuration;

namespace Fenlario.NET.Sdk.Core
{
    public sealed class Config
    {
        public Config(string partnerKey = null, string appId = null, string appName = null)
        {
            PartnerKey = partnerKey;
            AppId = appId;
            AppName = appName;
        }

        public string PartnerKey { get; private set; }
        public string AppId { get; private set; }
        public string AppName { get; private set; }

        public DeviceDiscoveryConfiguration DeviceDiscovery { get; } = new DeviceDiscoveryConfiguration();

        public bool DebugLogging { get; set; }
    }
}
