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
            int length = buffer[0];
            if (length >= Packet.MinLength && buffer.Count < length)
                break; // wait for the rest of the packet

            var packet = length >= Packet.MinLength ? Packet.Parse(buffer.Take(length).ToArray()) : null;
            if (packet == null)
            {
                buffer.RemoveAt(0); // not the start of a packet: resynchronize on the next byte
                continue;
            }

            buffer.RemoveRange(0, length);
            packets.Add(packet);
        }

        return packets;
    }
}
