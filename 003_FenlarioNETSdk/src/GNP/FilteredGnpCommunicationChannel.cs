/*
 * Wraps another GNP channel and changes only its event stream: each incoming event packet has its
 * address rewritten by the remapper and is then kept or dropped by the filter. Reads, writes,
 * outgoing events, the timeout and the description pass straight to the inner channel.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.GNP.PacketTransforms;

namespace Fenlario.NET.Sdk.GNP 
{
    internal class FilteredGnpCommunicationChannel : IGnpCommunicationChannel
    {
        private readonly IGnpCommunicationChannel innerChannel;
        private readonly Func<Packet, bool> eventFilter;
        private readonly IEventAddressRemapper eventAddressRemapper;

        public FilteredGnpCommunicationChannel(IGnpCommunicationChannel innerChannel, Func<Packet, bool> eventFilter, IEventAddressRemapper eventAddressRemapper)
        {
            this.innerChannel = innerChannel;
            this.eventFilter = eventFilter;
            this.eventAddressRemapper = eventAddressRemapper;
        }

        public TimeSpan DefaultTimeout => innerChannel.DefaultTimeout;

        /// <summary>
        /// Remapping runs before filtering, so the filter sees the rewritten addresses. Each read
        /// of this property builds a new query over the inner stream.
        /// </summary>
        public IObservable<Packet> Events => innerChannel.Events.Select(eventAddressRemapper.RemapAddress).Where(eventFilter);

        public string Description => innerChannel.Description;

        public Task<PacketData> Read(Address destination, Subcommand subcommand, PacketData packetData, TimeSpan timeout) => innerChannel.Read(destination, subcommand, packetData, timeout);

        public void SendEvent(Address destination, Subcommand subcommand, PacketData packetData) => innerChannel.SendEvent(destination, subcommand, packetData);

        public Task Write(Address destination, Subcommand subcommand, PacketData packetData, TimeSpan timeout) => innerChannel.Write(destination, subcommand, packetData, timeout);
    }
}
