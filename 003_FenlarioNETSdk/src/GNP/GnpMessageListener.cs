/*
 * Builds the received-packet stream for one transport from the device connector's GNP input
 * events.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.ConnectionDetection;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using Fenlario.NET.Sdk.GnProtocol;

namespace Fenlario.NET.Sdk.GNP 
{
    internal class GnpMessageListener : IPacketListener {
        private readonly IPacketAssembler packetAssembler;

        public GnpMessageListener(IDisconnectMonitor disconnectMonitor, ITransport transport, string transportId) {

            // Only EventGnpInput for this transport id is taken, and its raw CommandData chunks go
            // to the PacketAssembler. The source completes when the disconnect monitor signals a
            // disconnect.
            packetAssembler = new PacketAssembler(transport.DeviceConnectorEvents
                .OfType<EventGnpInput>()
                .Where(x => x.TransportId == transportId)
                .Select(message => message.CommandData)
                .TakeUntil(disconnectMonitor.Disconnect));
        }

        public IObservable<Packet> ReceivedPackets => packetAssembler.Packets;
    }
}
