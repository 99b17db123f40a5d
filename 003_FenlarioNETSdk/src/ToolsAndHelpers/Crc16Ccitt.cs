/*
 * Computes a 16-bit CRC from a lookup table indexed by byte. The constructor builds the table once
 * per instance. ComputeChecksum runs each input byte through the table, starting from the chosen
 * initial value, and ComputeChecksumBytes serializes that result into two bytes.
 */
namespace Fenlario.NET.Sdk.ToolsAndHelpers;

using Fenlario.NET.Sdk.GNP.Serialization;

/// <summary>
/// CrcCCITT Algorithm for calculating crc.
/// </summary>
internal class Crc16Ccitt
{
    /// <summary>
    /// Generator polynomial, XORed in whenever the bit shifted out of the top is set.
    /// </summary>
    private const ushort poly = 4129;

    private readonly ushort[] table = new ushort[256];
    private readonly ushort initialValue;

    /// <summary>
    /// Initializes an instance of the Crc16Ccitt class for a given init value.
    /// </summary>
    /// <param name="initialValue">Used to determine the inital crc value.</param>
    public Crc16Ccitt(InitialCrcValue initialValue = InitialCrcValue.NonZero1)
    {
        this.initialValue = (ushort)initialValue;
        ushort temp, a;

        // Each entry is the CRC of byte i fed alone into a zero register. table[0] is 0. For i =
        // 1, the set bit reaches 0x8000 only on the last pass, so table[1] equals poly, 4129.
        for (int i = 0; i < table.Length; ++i)
        {
            temp = 0;
            a = (ushort)(i << 8);

            for (int j = 0; j < 8; ++j)
            {
                if (((temp ^ a) & 0x8000) != 0)
                {
                    temp = (ushort)((temp << 1) ^ poly);
                }
                else
                {
                    temp <<= 1;
                }

                a <<= 1;
            }

            table[i] = temp;
        }
    }

    /// <summary>
    /// Computes checksum as 2 byte ushort.
    /// </summary>
    /// <param name="bytes">The bytes.</param>
    /// <returns>The checksum.</returns>
    public ushort ComputeChecksum(byte[] bytes)
    {
        ushort crc = this.initialValue;

        for (int i = 0; i < bytes.Length; ++i)
        {
            // The index (crc >> 8) ^ byte always falls in 0..255, and the ushort cast drops the
            // high byte that is shifted out. An empty array returns the initial value unchanged.
            crc = (ushort)((crc << 8) ^ table[(((crc >> 8) ^ (0xff & (ushort)bytes[i])))]);
        }

        return crc;
    }

    /// <summary>
    /// Computes checksum and returns it as an array of two bytes.
    /// </summary>
    /// <param name="bytes">The bytes.</param>
    /// <returns>The checksum.</returns>
    public byte[] ComputeChecksumBytes(byte[] bytes)
    {
        var result = this.ComputeChecksum(bytes);
        return UintSerialization.SerializeUint16(result);
    }
}
