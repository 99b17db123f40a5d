/*
 * Maps a packet to one with a rewritten address.
 */
using Fenlario.NET.Sdk.GnProtocol;

namespace Fenlario.NET.Sdk.GNP.PacketTransforms
{
    internal interface IEventAddressRemapper
    {
        Packet RemapAddress(Packet packet);
    }
}
