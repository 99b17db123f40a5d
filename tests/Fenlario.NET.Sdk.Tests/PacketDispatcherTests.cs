/*
 * Tests PacketDispatcherBase.SendAndWaitForReply through LoopbackDispatcher. That subclass hands
 * each sent packet to a test-supplied function and pushes any packet the function returns into the
 * Subject the base class reads through Listener. Each test builds its own dispatcher and Subject
 * and sends the shared Request. Each checks one outcome: a normal reply, a Nack reply, or silence
 * until the timeout.
 */
using System.Reactive.Subjects;
using Fenlario.NET.Sdk.GNP;
using Fenlario.NET.Sdk.GnProtocol;

namespace Fenlario.NET.Sdk.Tests;

public class PacketDispatcherTests
{
    /// <summary>Sends packets to a device that answers each request through <see cref="answer"/>, or not at all.</summary>
    private sealed class LoopbackDispatcher(Func<Packet, Packet?> answer, Subject<Packet> received)
        : PacketDispatcherBase(new Listener(received))
    {
        protected override Task DoSend(Packet packet)
        {
            // The reply is pushed synchronously, before DoSend returns. A null from answer pushes
            // nothing, which is how the timeout test gets a silent device.
            if (answer(packet) is { } reply)
                received.OnNext(reply);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The loopback needs nothing prepared around a send, so the state passed on is null and
        /// OnAfterSend ignores it.
        /// </summary>
        protected override Task<object> OnBeforeSend(Packet packet) => Task.FromResult<object>(null!);
        protected override Task OnAfterSend(object state) => Task.CompletedTask;
    }

    private sealed class Listener(IObservable<Packet> packets) : IPacketListener
    {
        public IObservable<Packet> ReceivedPackets => packets;
    }

    /// <summary>
    /// The answer functions copy PacketId from the packet DoSend actually receives, not from this
    /// field. So a reply carries whatever id the sent packet had, not necessarily PacketId.Unset().
    /// </summary>
    private static readonly Packet Request = new(Address.Headset2, Address.Pc, PacketId.Unset(), PacketType.Get, IdentSubcommand.Type, PacketData.Empty);

    [Fact]
    public async Task ReplyWithTheRequestsIdIsReturned()
    {
        // Source and Destination are copied unswapped. The reply differs from the request only in
        // type and data, whose three bytes must come back as a Data.Length of 3.
        var dispatcher = new LoopbackDispatcher(request => new Packet(request.Source, request.Destination, request.PacketId,
            PacketType.Reply, request.Subcommand, new GnProtocol.DataTypes.Raw([2, 3, 1])), new Subject<Packet>());

        var reply = await dispatcher.SendAndWaitForReply(Request, TimeSpan.FromSeconds(1), default);

        Assert.Equal(3, reply.Data.Length);
    }

    [Fact]
    public async Task NackReplyRaisesNackException()
    {
        var dispatcher = new LoopbackDispatcher(request => new Packet(request.Source, request.Destination, request.PacketId,
            PacketType.Nack, NackSubcommand.IllegalAddr, PacketData.Empty), new Subject<Packet>());

        // The Nack code travels in the reply's Subcommand slot, and the exception's Nack must be
        // that very instance.
        var ex = await Assert.ThrowsAsync<NackException>(() => dispatcher.SendAndWaitForReply(Request, TimeSpan.FromSeconds(1), default));

        Assert.Same(NackSubcommand.IllegalAddr, ex.Nack);
    }

    [Fact]
    public async Task NoReplyRaisesReplyTimeoutException()
    {
        // A 200 ms timeout keeps the wait for a reply that never comes short.
        var dispatcher = new LoopbackDispatcher(_ => null, new Subject<Packet>());

        await Assert.ThrowsAsync<ReplyTimeoutException>(() => dispatcher.SendAndWaitForReply(Request, TimeSpan.FromMilliseconds(200), default));
    }
}
