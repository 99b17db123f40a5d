/*
 * Tracks whether the softphone is in focus and registers the app with the device connector. The
 * focus stream is seeded from the first installed flag and then follows focus events. It is shared
 * and replayed for late subscribers. Registration derives a softphone id from the partner key and
 * app id, then sends it with the app name.
 */
using System;
using System.Reactive.Linq;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Modules.CallControl
{
    internal class Softphone
    {
        public IObservable<bool> SoftphoneInFocus { get; }
        
        readonly ITransport transport;
        readonly ILogger logger;
        
        public Softphone(ITransport transport, IObservable<bool> isFenlarioDirectInstalled, ILogger logger)
        {
            this.transport = transport;
            this.logger = logger;
            // Example: when the flag is false, the stream starts with true, so the softphone
            // counts as in focus with no focus events; when true, it starts false until a focus
            // event arrives.
            SoftphoneInFocus = isFenlarioDirectInstalled
                .Take(1)
                .SelectMany(isInstalled => transport
                    .DeviceConnectorEvents.OfType<EventSoftphoneInFocus>()
                    .Select(e => e.InFocus)
                    .StartWith(!isInstalled)
                ).ShareReplayHot();
        }
        
        public void SetSharedSoftphoneInfo(Config? config = default)
        {
            // A null config also ends up here, through the null-conditional access, and logs the
            // PartnerKey warning.
            if (config?.PartnerKey == null)
            {
                logger.Write("Unable to register with Fenlario Direct: PartnerKey missing in Config.", LogLevel.Warning);
                return;
            }

            if (config?.AppId == null)
            {
                logger.Write("Unable to register with Fenlario Direct: AppId missing in Config.", LogLevel.Warning);
                return;
            }

            // The id input is the partner key followed directly by the app id, with no separator.
            var fullKey = config.PartnerKey + config.AppId;
            var softphoneId = GuidUtility.Create(GuidUtility.IsoOidNamespace, fullKey);

            // An empty or null AppName falls back to AppId as the name sent to the connector.
            var appName = string.IsNullOrEmpty(config.AppName) ? config.AppId : config.AppName;
            if (string.IsNullOrEmpty(config.AppName))
            {
                logger.Write("AppName missing in Config. Falling back to use AppId as AppName.", LogLevel.Warning);
            }

            var action = new ActionSetSoftphoneInfo(softphoneId.ToString(), appName);
            transport.WriteAction(action);
        }
    }
}
