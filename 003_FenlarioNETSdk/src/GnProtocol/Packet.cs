/*
 * Encodes and decodes GNP packets. GetBytes writes the seven header bytes, copies the payload
 * after them and appends a CRC computed over everything before it. Parse undoes this and gives
 * null when the length byte or the checksum doesn't match. A decoded packet maps its address and
 * subcommand bytes back through Address.Get and Subcommand.Get, and keeps its payload as Raw
 * bytes.
 */
using Fenlario.NET.Sdk.GnProtocol.DataTypes;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.GnProtocol;

/// <summary>
/// A GNP packet. On the wire:
/// [0] length of the whole packet | [1] destination | [2] source | [3] packet id | [4] packet type |
/// [5] command | [6] subcommand | [7..] data | CRC-16/CCITT of all bytes before it, little-endian.
/// </summary>
public class Packet
{
    internal const int HeaderLength = 7;
    internal const int CrcLength = 2;
    /// <summary>
    /// A packet with no data is 9 bytes: 7 header bytes plus 2 CRC bytes.
    /// </summary>
    internal const int MinLength = HeaderLength + CrcLength;

    private static readonly Crc16Ccitt Crc = new();

    public Packet(Address destination, Address source, PacketId packetId, PacketType type, Subcommand subcommand, PacketData data)
    {
        Destination = destination;
        Source = source;
        PacketId = packetId;
        Type = type;
        Subcommand = subcommand;
        // A null payload becomes PacketData.Empty, so GetBytes can always serialize Data.
        Data = data ?? PacketData.Empty;
    }

    public Address Destination { get; }
    public Address Source { get; }
    public PacketId PacketId { get; }
    public PacketType Type { get; }
    public Subcommand Subcommand { get; }
    public PacketData Data { get; }

    public byte[] GetBytes()
    {
        var data = Data.GetBytes();
        var length = MinLength + data.Length;
        // Byte 0 holds the total length, so a packet can have at most 255 - 9 = 246 data bytes;
        // 247 data bytes would make 256 and throw here.
        if (length > byte.MaxValue)
            throw new ArgumentException($"A GNP packet holds at most {byte.MaxValue - MinLength} bytes of data, not {data.Length}.");

        var bytes = new byte[length];
        bytes[0] = (byte)length;
        bytes[1] = (byte)Destination;
        bytes[2] = (byte)Source;
        bytes[3] = PacketId.Value;
        bytes[4] = (byte)Type;
        bytes[5] = (byte)Subcommand.Command.Id;
        bytes[6] = Subcommand.Id;
        Array.Copy(data, 0, bytes, HeaderLength, data.Length);
        // The checksum covers the header and data, bytes 0 to length - 3, and fills the last two
        // bytes.
        Array.Copy(Crc.ComputeChecksumBytes(bytes.Take(length - CrcLength).ToArray()), 0, bytes, length - CrcLength, CrcLength);
        return bytes;
    }

    /// <summary>Decodes one whole packet; null when the length or the CRC doesn't hold.</summary>
    internal static Packet Parse(byte[] bytes)
    {
        // A buffer that is too short, or whose first byte disagrees with its size, is not exactly
        // one packet; PacketAssembler relies on this null to skip a byte and resynchronize.
        if (bytes.Length < MinLength || bytes[0] != bytes.Length)
            return null;

        var crc = Crc.ComputeChecksumBytes(bytes.Take(bytes.Length - CrcLength).ToArray());
        // The computed checksum must equal the trailing two bytes, compared in order.
        if (!crc.SequenceEqual(bytes.Skip(bytes.Length - CrcLength)))
            return null;

        return new Packet(
            Address.Get(bytes[1]),
            Address.Get(bytes[2]),
            new PacketId(bytes[3]),
            (PacketType)bytes[4],
            Subcommand.Get(bytes[5], bytes[6]),
            new Raw(bytes.Skip(HeaderLength).Take(bytes.Length - MinLength).ToArray()));
    }

    public override string ToString() =>
        $"{Type} {Subcommand} #{PacketId} {Source} -> {Destination} [{Data}]";
}
