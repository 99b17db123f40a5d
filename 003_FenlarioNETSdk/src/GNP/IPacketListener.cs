/*
 * The stream of received GNP packets, where PacketDispatcherBase looks for replies.
 */
using Fenlario.NET.Sdk.GnProtocol;

namespace Fenlario.NET.Sdk.GNP;

internal interface IPacketListener
{
    IObservable<Packet> ReceivedPackets { get; }
}
