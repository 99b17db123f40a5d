using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Fenlario.NET.Sdk.GnProtocol;

namespace Fenlario.NET.Sdk.GNP;

/// <summary>
/// Sends GNP packets and matches replies to requests. Each packet gets its own packet id; a request waits for
/// the reply with that id from the address it was sent to. A NACK reply raises <see cref="NackException"/>, no
/// reply within the time-out <see cref="ReplyTimeoutException"/>, and cancellation a <see cref="TaskCanceledException"/>.
/// Subclasses send the bytes and may hold a lock from <see cref="OnBeforeSend"/> until <see cref="OnAfterSend"/>.
/// </summary>
internal abstract class PacketDispatcherBase : IPacketDispatcher
{
    private readonly IPacketListener listener;
    private static int lastPacketId;

    protected PacketDispatcherBase(IPacketListener listener)
    {
        this.listener = listener;
    }

    public TimeSpan ReplyTimeout { get; } = TimeSpan.FromSeconds(2);

    protected abstract Task DoSend(Packet packet);
    protected abstract Task<object> OnBeforeSend(Packet packet);
    protected abstract Task OnAfterSend(object state);

    public async Task Send(Packet packet)
    {
        var state = await OnBeforeSend(packet);
        try
        {
            await DoSend(WithNextId(packet));
        }
        finally
        {
            await OnAfterSend(state);
        }
    }

    public async Task<Packet> SendAndWaitForReply(Packet packet, TimeSpan timeout, CancellationToken cancellationToken)
    {
        var state = await OnBeforeSend(packet);
        try
        {
            var request = WithNextId(packet);
            var reply = listener.ReceivedPackets
                .FirstAsync(p => p.PacketId == request.PacketId
                                 && p.Source == request.Destination
                                 && (p.Type == PacketType.Reply || p.Type == PacketType.Nack))
                .Timeout(timeout)
                .ToTask(cancellationToken);

            await DoSend(request);

            Packet result;
            try
            {
                result = await reply;
            }
            catch (TimeoutException)
            {
                throw new ReplyTimeoutException(request, timeout);
            }

            if (result.Type == PacketType.Nack)
                throw new NackException(NackSubcommand.From(result.Subcommand), request);

            return result;
        }
        finally
        {
            await OnAfterSend(state);
        }
    }

    private Packet WithNextId(Packet packet)
    {
        var id = (byte)(Interlocked.Increment(ref lastPacketId) % byte.MaxValue + 1);
        return new Packet(packet.Destination, packet.Source, new PacketId(id), packet.Type, packet.Subcommand, packet.Data);
    }
}
