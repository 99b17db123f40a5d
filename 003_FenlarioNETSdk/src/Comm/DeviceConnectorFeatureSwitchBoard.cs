/*
 * Thread-safe set of named feature flags. A name counts as enabled only after Enable has been
 * called for it. Unknown names report false, and nothing here turns a flag off.
 */
using System.Collections.Concurrent;

namespace Fenlario.NET.Sdk.Comm
{
    internal class DeviceConnectorFeatureSwitchBoard : IDeviceConnectorFeatureSwitchBoard
    {
        private readonly ConcurrentDictionary<string, bool> features = new();

        public void Enable(string featureName)
        {
            // AddOrUpdate makes repeated or concurrent Enable calls for the same name harmless.
            features.AddOrUpdate(featureName, true, (_, _) => true);
        }

        public bool IsEnabled(string featureName)
        {
            return features.TryGetValue(featureName, out var enabled) && enabled;
        }
    }
}
