/*
 * Builds the GNP channel for one transport, choosing a path by the "gnp" feature switch. Packets
 * either go as messages through the device connector transport or are written to and read from a
 * HID report. Either way a listener and a dispatcher are paired inside a GnpCommunicationChannel.
 * The dispatcher gets a GnpLock over the transport, so each request first takes the device
 * connector's GNP lock.
 */
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.ConnectionDetection;
using Fenlario.NET.Sdk.Configuration;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.GNP.Types;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;


namespace Fenlario.NET.Sdk.GNP {
    internal class GnpChannelFactory : IGnpChannelFactory {

        private readonly GnpConfiguration configuration;
        private readonly ITransport transport;
        private readonly IDeviceConnectorFeatureSwitchBoard featureSwitchBoard;

        public GnpChannelFactory(GnpConfiguration configuration, ITransport transport, IDeviceConnectorFeatureSwitchBoard featureSwitchBoard) {
            this.configuration = configuration;
            this.transport = transport;
            this.featureSwitchBoard = featureSwitchBoard;
        }

        public IGnpCommunicationChannel CreateGnpChannel(string transportId, IHidChannel hidChannel, IDisconnectMonitor disconnectMonitor) {

            GnpCommunicationChannelConfig config = new GnpCommunicationChannelConfig(Address.Get((byte)configuration.SourceAddress));

            // With the switch on, the HID channel is not used at all. With it off, the transport
            // is still used for the lock.
            if (featureSwitchBoard.IsEnabled("gnp")) {
                return CreateGnpMessageBasedChannel(transportId, disconnectMonitor, config);
            } else {
                return CreateGnpOverHidChannel(transportId, hidChannel, disconnectMonitor);
            }

        }

        private GnpCommunicationChannel CreateGnpOverHidChannel(string transportId, IHidChannel hidChannel, IDisconnectMonitor disconnectMonitor) {

            // The HID path needs an output report on the GNP usage page with the Data usage, and
            // HidGnpDispatcher rejects any other report.
            var report = hidChannel.FindDescriptor((int)GnUsagePage.GnProtocol, (int)GnUsage.Data, ReportType.Output);

            // Without such a report the device cannot carry GNP over HID, and the caller gets null
            // instead of a channel.
            if (report == null) {
                return null;
            }

            GnpCommunicationChannelConfig config = new GnpCommunicationChannelConfig(Address.Get((byte)configuration.SourceAddress)); 
            return CreateHidBasedChannel(transportId, hidChannel, disconnectMonitor, config, report);

        }

        private GnpCommunicationChannel CreateGnpMessageBasedChannel(string transportId, IDisconnectMonitor disconnectMonitor, GnpCommunicationChannelConfig config) {

            var listener = new GnpMessageListener(disconnectMonitor, transport, transportId);
            // The same listener goes to the dispatcher and to the channel, which takes its event
            // stream from it.
            var dispatcher = new GnpMessageDispatcher(transportId, transport, listener, new GnpLock(transport));

            return new GnpCommunicationChannel(config, disconnectMonitor, listener, dispatcher);

        }

        private GnpCommunicationChannel CreateHidBasedChannel(string transportId, IHidChannel hidChannel, IDisconnectMonitor disconnectMonitor, GnpCommunicationChannelConfig config, HidUsage report) {

            var listener = new HidGnpListener(hidChannel);
            // Unlike the message path, this listener reads from the HID channel, yet the lock
            // still goes through the device connector transport.
            var dispatcher = new HidGnpDispatcher(transportId, hidChannel, report, new GnpLock(transport), listener);

            return new GnpCommunicationChannel(config, disconnectMonitor, listener, dispatcher);


        }
    }
}
