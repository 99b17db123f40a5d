/*
 * Little-endian conversions for GNP unsigned integers.
 */
using System.Buffers.Binary;

namespace Fenlario.NET.Sdk.GNP.Serialization
{
    internal static class UintSerialization
    {
        public static ushort ParseUint16(byte[] bytes)
        {
            return BinaryPrimitives.ReadUInt16LittleEndian(bytes);
        }

        /// <summary>
        /// Only the low byte is kept, so 256 serializes as 0x00.
        /// </summary>
        public static byte[] SerializeUint8(int number)
            => new[] { (byte)number };

        public static byte[] SerializeUint16(int number)
        {
            var data = new byte[2];
            // The checked cast throws OverflowException outside 0 to 65535; 0x1234 becomes [0x34,
            // 0x12].
            BinaryPrimitives.WriteUInt16LittleEndian(data, checked((ushort)number));
            return data;
        }
    }
}
