/*
 * Packet type byte, at offset 4 of a GNP packet.
 */
namespace Fenlario.NET.Sdk.GnProtocol;

public enum PacketType : byte
{
    Get = 0x01,
    Set = 0x02,
    Event = 0x03,
    Reply = 0x04,
    Nack = 0x05
}
