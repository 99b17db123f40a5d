/*
 * Supplies the SDK's own version and the device connector's version as NuGet semantic versions.
 * Parse errors are logged as an InitException and replaced by 0.0.0. The SDK version is read
 * lazily from the informational version attribute of the assembly containing Api and cached after
 * the first read. The connector version comes from the Version string of the first ready event,
 * and that stream is built once in the constructor.
 */
using System.Reactive.Linq;
using System;
using System.Linq;
using System.Reflection;
using NuGet.Versioning;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Core
{
    internal class VersionProvider
    {
        private readonly ILogger logger;
        private readonly IVersionParser versionParser;

        private SemanticVersion sdkVersion;
        /// <summary>
        /// The backing field is filled on the first read, so later reads skip parsing and logging.
        /// </summary>
        public SemanticVersion SdkVersion => sdkVersion ??= GetSdkVersionOrDefault();
        public IObservable<SemanticVersion> DeviceConnectorVersion { get; }

        internal VersionProvider(IObservable<EventReady> readyEvent, ILogger logger, IVersionParser versionParser)
        {
            this.logger = logger;
            this.versionParser = versionParser;

            DeviceConnectorVersion =
                WaitForDeviceConnectorVersion(readyEvent);
        }
        
        private SemanticVersion GetSdkVersionOrDefault()
        {
            var versionString = GetAssemblyVersion();
            try
            {
                return versionParser.Parse(versionString);
            }
            catch(Exception e)
            {
                // Only exceptions from parsing are caught here. The message is rewrapped in an
                // InitException for the log, and the 0.0.0 fallback below is returned.
                logger.WriteException(new InitException(e.Message));
            }

            //fallback for when nothing else works
            return new SemanticVersion(0,0,0);
        }
        
        private string GetAssemblyVersion()
        {           
            var assembly = typeof(Api).Assembly;
            
            // The informational version can carry a suffix after a hyphen, which the parser keeps
            // as a prerelease label.
            return assembly.GetCustomAttributes<AssemblyInformationalVersionAttribute>().FirstOrDefault().InformationalVersion;
        }

        private IObservable<SemanticVersion> WaitForDeviceConnectorVersion(IObservable<EventReady> readyEvent)
        {
            // Take(1) means only the first ready event sets the connector version. A parse error
            // is logged and replaced by a single 0.0.0 value before the result goes through
            // ShareReplayHot.
            return readyEvent
                .Take(1)
                .Select(e => versionParser.Parse(e.Version))
                .Catch((Exception ex) =>
                {
                    logger.WriteException(new InitException(ex.Message));
                    return Observable.Return(new SemanticVersion(0,0,0));
                })
                .ShareReplayHot();
        }

    }
}
