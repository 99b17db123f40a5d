/*
 * Exposes the SDK's top-level API over a transport and a device detector. Device add, remove and
 * list streams are re-emitted on the thread pool, and log events from the device connector are
 * bridged into the logger. The connector's first ready event is captured and replayed to later
 * subscribers; it also switches on features and feeds the version provider. All subscriptions are
 * wired in the constructor, so the ready event is watched from construction onward, and Start then
 * starts the transport and waits for that event. Dispose releases the subscriptions, the
 * transport, the detector and every background service, once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

namespace Fenlario.NET.Sdk.Core
{
    internal class Api : IApiInternal
    {
        private bool isDisposed;
        private readonly IDisposable eventSubscription;
        private readonly VersionProvider versionProvider;
        private readonly IDeviceDetector deviceDetector;
        private readonly ICollection<IBackgroundService> backgroundServices;
        private readonly Comm.IDeviceConnectorFeatureSwitchBoard featureSwitchBoard;

        /// <summary>
        /// How long after construction the connector has to send its first ready event; past this,
        /// the ready stream fails with a TimeoutException, which Start's await then throws.
        /// </summary>
        private static readonly TimeSpan DeviceConnectorReadyTimeout = TimeSpan.FromSeconds(20);

        public Config Config { get; }

        public IObservable<EventReady> ReadyEvents { get; }
        public IObservable<IDevice> DeviceAdded { get; }
        public IObservable<IDevice> DeviceRemoved { get; }
        public IObservable<List<IDevice>> DeviceList { get; }
        /// <summary>
        /// Built from the detector's current value on every read, so each caller gets a new list
        /// that later detector changes don't alter.
        /// </summary>
        public List<IDevice> CurrentDevices => deviceDetector.GetValue().Cast<IDevice>().ToList();
        public IObservable<Unit> InitialScanComplete => deviceDetector.InitialScanComplete;
        public event EventHandler FatalError;
        public ITransport Transport { get; }
        public IObservable<LogEvent> LogEvents => Logger.Events;

        public ILogger Logger { get; }

        public Api(
            IDeviceDetector deviceDetector,
            ITransport transport,
            ICollection<IBackgroundService> backgroundServices,
            ILogger logger,
            Comm.IDeviceConnectorFeatureSwitchBoard featureSwitchBoard,
            Config config = null)
        {
            Config = config;
            Transport = transport;
            Logger = logger;
            this.featureSwitchBoard = featureSwitchBoard;

            DeviceAdded = deviceDetector.ItemAdded.ObserveOn(ThreadPoolScheduler.Instance);
            DeviceRemoved = deviceDetector.ItemRemoved.ObserveOn(ThreadPoolScheduler.Instance);
            DeviceList = deviceDetector.ItemList.Select(devices => devices.Cast<IDevice>().ToList()).ObserveOn(ThreadPoolScheduler.Instance);
            this.deviceDetector = deviceDetector;

            ReadyEvents = GetReadyEvents(Transport).ObserveOn(ThreadPoolScheduler.Instance);
            this.backgroundServices = backgroundServices;

            eventSubscription = Transport.DeviceConnectorEvents
                .OfType<DeviceConnector.Protocol.Events.EventLog>()
                .Select(log =>
                {
                    // If the level text matches no LogLevel name (case is ignored), TryParse
                    // leaves logLevel at the enum's default value and the message is still logged.
                    Enum.TryParse(log.Level, true, out LogLevel logLevel);
                    return new LogEvent(
                        log.Message,
                        logLevel,
                        layer: StackLayer.NativeConsole);
                })
                .Subscribe(log => Logger.Write(log));

            versionProvider = new VersionProvider(ReadyEvents, logger, new VersionParser());

            Transport.FatalError += Transport_FatalError;
        }

        /// <summary>
        /// Re-raises the transport's fatal error with this Api as sender, so callers only need to
        /// subscribe here.
        /// </summary>
        private void Transport_FatalError(object sender, EventArgs e)
        {
            FatalError?.Invoke(this, EventArgs.Empty);
        }

        public NuGet.Versioning.SemanticVersion GetSdkVersion() => versionProvider.SdkVersion;
        public async Task<NuGet.Versioning.SemanticVersion> GetDeviceConnectorVersion() => await versionProvider.DeviceConnectorVersion.FirstAsync();

        public async Task Start()
        {
            // Subscribed before the transport starts, so the version line is logged whenever the
            // version provider emits the connector version.
            versionProvider.DeviceConnectorVersion.Subscribe(deviceConnVersion => Logger.Write($"Fenlario SDK version: {GetSdkVersion()} | Fenlario Device Connector version: {deviceConnVersion}", LogLevel.Info, StackLayer.NetLib));
            await Transport.Start();
            await ReadyEvents.FirstAsync();
        }

        public void Dispose()
        {
            // Repeated Dispose calls return here, so resources are released at most once.
            if (isDisposed)
            {
                return;
            }
            isDisposed = true;
            eventSubscription.Dispose();
            Transport.FatalError -= Transport_FatalError;
            Transport.Dispose();
            deviceDetector.Dispose();

            foreach (var backgroundService in backgroundServices)
            {
                backgroundService.Dispose();
            }
        }

        private IObservable<EventReady> GetReadyEvents(ITransport transport)
        {
            var readyEvents = transport.DeviceConnectorEvents
                .OfType<DeviceConnector.Protocol.Events.EventReady>()
                .Do(readyEvent =>
                {
                    // Runs for the first ready event only, because FirstAsync ends the upstream
                    // subscription after it.
                    EnableFeatures(readyEvent.Features);
                })
                .Select(dto => new EventReady
                {
                    Version = dto.Version,
                    FenlarioDirectInstalled = dto.FenlarioDirectInstalled
                })
                .Timeout(
                    DeviceConnectorReadyTimeout
                )
                .FirstAsync()
                .PublishLast();
            // Connect subscribes at once, which starts the timeout and catches a ready event sent
            // before anyone awaits it; PublishLast then replays that single event to every later
            // subscriber.
            readyEvents.Connect();
            return readyEvents;
        }

        private void EnableFeatures(ProtocolFeatureRegistry features)
        {
            // When the ready event's feature registry carries a Gnp entry, the connector is sent
            // ActionUseGnp and the "gnp" switch is turned on; otherwise nothing changes.
            if (features.Gnp != null)
            {
                Transport.WriteAction(new ActionUseGnp());
                featureSwitchBoard.Enable("gnp");
            }
        }
    }
}
