/*
 * Turns the HID channel's input reports into GNP packets. Only reports flagged as GNP pass
 * through, their value bytes feed a packet assembler, and the assembled packets are exposed as an
 * observable.
 */
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.GnProtocol;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Channels;

namespace Fenlario.NET.Sdk.GNP
{
    internal class HidGnpListener : IPacketListener
    {
        private readonly IPacketAssembler packetAssembler;

        public HidGnpListener(IHidChannel hidChannel)
        {
            packetAssembler = new PacketAssembler(hidChannel.Input
                .Where(report => report.IsGnProtocol)
                .Select(report => report.Values));
        }

        public IObservable<Packet> ReceivedPackets => packetAssembler.Packets;
    }
}
