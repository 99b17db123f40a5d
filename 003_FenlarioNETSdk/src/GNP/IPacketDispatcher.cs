/*
 * Sends GNP packets, optionally waiting up to a time-out for the reply.
 */
using Fenlario.NET.Sdk.GnProtocol;

namespace Fenlario.NET.Sdk.GNP;

internal interface IPacketDispatcher
{
    TimeSpan ReplyTimeout { get; }
    Task Send(Packet packet);
    Task<Packet> SendAndWaitForReply(Packet packet, TimeSpan timeout, CancellationToken cancellationToken);
}
