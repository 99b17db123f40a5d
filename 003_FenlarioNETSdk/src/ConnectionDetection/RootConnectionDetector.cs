/*
 * Turns device-connector attach events into connection events. Attach events are split at the
 * device-scan-complete event into an initial batch and a later stream. Each attach is converted
 * asynchronously: a connection is created, and devices without GNP support become a
 * BasicUsbDeviceConnectionEvent. GNP devices get their serial numbers read through a retrying
 * channel. Any failed conversion is logged and dropped. InitialScanComplete signals once the
 * initial batch has been processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.GNP;
using Fenlario.NET.Sdk.ToolsAndHelpers;
using Fenlario.NET.Sdk.Utilities;
using static System.Reactive.Disposables.Disposable;
using static Fenlario.NET.Sdk.ToolsAndHelpers.RxHelpers;
using static Fenlario.NET.Sdk.GnProtocol.HidCommunicationSubcommand;
using static Fenlario.NET.Sdk.GnProtocol.DeviceSubcommand;

namespace Fenlario.NET.Sdk.ConnectionDetection
{
    internal class RootConnectionDetector : IConnectionDetector
    {
        private readonly ILogger logger;
        private readonly IConnectionFactory connectionFactory;
        private readonly IRetryStrategy retryStrategy;
        private readonly ISerialNumberReader serialNumberReader;

        public RootConnectionDetector(
            ITransport transport,
            ILogger logger,
            IConnectionFactory connectionFactory,
            IGnpAddressProbe gnpAddressProbe,
            IRetryStrategy retryStrategy,
            ISerialNumberReader serialNumberReader
        )
        {
            this.logger = logger;
            this.connectionFactory = connectionFactory;
            this.retryStrategy = retryStrategy;
            this.serialNumberReader = serialNumberReader;

            // The first stream of the split is treated as the initial batch, and
            // InitialScanComplete waits for it to complete.
            var (initialAttachEvents, subsequentAttachEvents) = transport.DeviceConnectorEvents
               .OfType<EventAttach>()
               .SplitAt(transport.DeviceConnectorEvents.OfType<EventDeviceScanComplete>());

            // ConnectionEvents and InitialScanComplete both subscribe to this stream. That is why
            // the initial conversions are shared rather than a plain SelectAsync.
            var initialConnectionEvents = initialAttachEvents
                                         .SelectAsync(TryCreateConnectionEvent)
                                         .Share();

            var subsequentConnectionEvents = subsequentAttachEvents
               .SelectAsync(TryCreateConnectionEvent);

            // Concat subscribes to later attaches only after the initial batch completes, so those
            // results follow all initial ones. WhereNotNull removes the failed conversions, which
            // come through as null.
            ConnectionEvents = initialConnectionEvents
                              .Concat(subsequentConnectionEvents)
                              .WhereNotNull()
                              .StartShare();

            // LastOrDefaultAsync emits only once the initial stream completes. It still emits when
            // no device was attached, so an empty scan also signals completion.
            InitialScanComplete = initialConnectionEvents
                                 .LastOrDefaultAsync()
                                 .Noop()
                                 .StartReplay(1);
        }

        public IObservable<IConnectionEvent> ConnectionEvents { get; }
        public IObservable<Unit> InitialScanComplete { get; }

        /// <summary>
        /// Never throws; every failure returns null. A device removed during setup is logged at
        /// Info level, and any other error at Error level.
        /// </summary>
        private async Task<IConnectionEvent?> TryCreateConnectionEvent(
            EventAttach attach
        )
        {
            try
            {
                var hidDescriptor = HidDescriptor.From(attach);
                var connection = await connectionFactory
                   .CreateConnection(attach, hidDescriptor);

                // A device without GNP support skips serial-number reading and gets a basic event
                // with only its USB identity.
                if (!connection.HasGnpSupport())
                {
                    return new BasicUsbDeviceConnectionEvent(
                        connection,
                        attach.Vid,
                        attach.Pid,
                        attach.Name
                    );
                }

                return await CreateConnectionEvent(attach, connection);
            }
            catch (DeviceDisconnectedException e)
            {
                logger.Info(
                    $"The USB connection '{attach.TransportId}' was removed again before it was announced: {e.Message}"
                );
            }
            catch (Exception e)
            {
                logger.Error(
                    $"Failed to read basic properties from newly detected device '{attach.TransportId}': {e}"
                );
            }

            return null;
        }

        private async Task<IConnectionEvent> CreateConnectionEvent(
            EventAttach attach,
            IConnectionInternal connection
        )
        {
            // The serial number reported in the attach event is kept when no default GNP channel
            // exists.
            IReadOnlyList<string> serialNumbers = new[] {attach.SerialNumber};

            if (connection.TryGetChannel(out IDefaultGnpChannel? gnpChannel))
            {
                // Reads go through the retry wrapper, while the address still comes from the
                // unwrapped channel.
                var retryWrappedChannel = gnpChannel.WithRetry(retryStrategy);

                // The using scope disposes this cancellation when the method returns.
                using var cancellation = CancellationSubscription.From(connection);

                try
                {
                    serialNumbers = await serialNumberReader.ReadSerialNumbers(retryWrappedChannel, gnpChannel.Address);
                }
                catch (ReplyTimeoutException)
                {
                    // A reply timeout is turned into a disconnection only if cancellation from the
                    // connection was requested. That routes it to the Info log in
                    // TryCreateConnectionEvent, while other timeouts are rethrown and logged as
                    // errors.
                    if (cancellation.IsCancellationRequested)
                    {
                        throw new DeviceDisconnectedException();
                    }

                    throw;
                }
            }

            return new ConnectionEvent
            {
                SerialNumbers     = serialNumbers,
                Vid               = attach.Vid,
                Pid               = attach.Pid,
                Name              = attach.Name,
                Connection        = connection
            };
        }
    }
}
