/*
 * Rewrites the source address of headset battery status events and mute-state boolean log events
 * so they appear to come from one fixed address. Packets that already carry that address, and all
 * other packets, are returned unchanged.
 */
using Fenlario.NET.Sdk.GnProtocol;

namespace Fenlario.NET.Sdk.GNP.PacketTransforms
{
    internal class DongleAddressRemapper : IEventAddressRemapper
    {
        private const byte MuteStateEventId = 0x00;
        private readonly Address desiredAddress;

        public DongleAddressRemapper(Address address)
        {
            desiredAddress = address;
        }

        public Packet RemapAddress(Packet packet)
        {
            // Mute state is identified by a first data byte of 0x00; the length check keeps empty
            // payloads from being indexed.
            if (packet.Source != desiredAddress && IsBadEvent(packet))
            {
                return SetDesiredAddress(packet);
            }

            return packet;
        }

        /// <summary>
        /// Builds a new packet with only the source replaced; destination, id, type, subcommand and
        /// data are carried over.
        /// </summary>
        private Packet SetDesiredAddress(Packet packet)
            => new Packet(packet.Destination, desiredAddress, packet.PacketId, packet.Type, packet.Subcommand, packet.Data);

        // Reassigning source address on battery/mute events.

        private static bool IsBadEvent(Packet ev)
            => ev.Subcommand == StatusSubcommand.HsBattery ||
               (ev.Subcommand == LogSubcommand.EventBool && ev.Data.Length > 0 && ev.Data[0] == MuteStateEventId);

    } // EndClass
} // EndNamespace
