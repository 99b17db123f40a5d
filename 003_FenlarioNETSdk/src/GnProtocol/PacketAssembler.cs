using System.Reactive.Linq;

namespace Fenlario.NET.Sdk.GnProtocol;

internal interface IPacketAssembler
{
    IObservable<Packet> Packets { get; }
}

/// <summary>
/// Rebuilds packets from the chunks they arrive in (HID reports, or whole packets in GNP messages).
/// The first byte of a packet gives its length; bytes that don't start a packet with a valid CRC are dropped.
/// </summary>
internal class PacketAssembler : IPacketAssembler
{
    public PacketAssembler(IObservable<byte[]> fragments)
    {
        Packets = Observable.Create<Packet>(observer =>
        {
            var buffer = new List<byte>();
            return fragments.Subscribe(
                fragment =>
                {
                    buffer.AddRange(fragment);
                    foreach (var packet in Assemble(buffer))
                        observer.OnNext(packet);
                },
                observer.OnError,
                observer.OnCompleted);
        });
    }

    public IObservable<Packet> Packets { get; }

    private static IEnumerable<Packet> Assemble(List<byte> buffer)
    {
        var packets = new List<Packet>();
        while (buffer.Count > 0)
        {
            if (ParseAt(buffer, 0) is { } packet)
            {
                buffer.RemoveRange(0, buffer[0]);
                packets.Add(packet);
                continue;
            }

            // A packet whose rest is still to come, unless a whole packet follows: then this was no packet's start.
            if (buffer[0] >= Packet.MinLength && buffer.Count < buffer[0]
                && !Enumerable.Range(1, buffer.Count - 1).Any(start => ParseAt(buffer, start) != null))
                break;

            buffer.RemoveAt(0); // resynchronize on the next byte
        }

        return packets;
    }

    private static Packet ParseAt(List<byte> buffer, int start)
    {
        int length = buffer[start];
        return length >= Packet.MinLength && start + length <= buffer.Count
            ? Packet.Parse(buffer.GetRange(start, length).ToArray())
            : null;
    }
}
