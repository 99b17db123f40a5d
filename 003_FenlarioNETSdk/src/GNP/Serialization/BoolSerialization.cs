/*
 * Converts GNP booleans to and from a single byte: 0x01 for true and 0x00 for false.
 */
namespace Fenlario.NET.Sdk.GNP.Serialization
{
    internal static class BoolSerialization
    {
        public static bool ParseBool(byte[] input)
        {
            // Only the first byte is read; any other value throws InvalidPayloadException, and an
            // empty array throws from the indexer.
            return input[0] switch
            {
                0x00 => false,
                0x01 => true,
                _ => throw new InvalidPayloadException(
                    $"Deserializing bool: expected either 0x00 or 0x01, but found: 0x{input[0]:X02}")
            };
        }

        public static byte[] SerializeBool(bool input)
            => new[] { input ? (byte)0x01 : (byte)0x00 };
    }
}
