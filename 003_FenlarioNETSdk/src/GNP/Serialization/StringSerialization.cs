/*
 * Reads and writes GNP strings in UTF-8, either prefixed with a one-byte length or terminated by a
 * zero byte, and enforces the payload size limits when writing.
 */
using System;
using System.Linq;
using System.Text;

namespace Fenlario.NET.Sdk.GNP.Serialization
{
    internal static class StringSerialization
    {
        public static string ParseLengthPrefixedString(byte[] data)
        {
            var expectedLength = data[0];
            var realLength = data.Length - 1;

            if (realLength < expectedLength)
            {
                throw new InvalidPayloadException($"Expected length: {expectedLength}, actual: {realLength}");
            }

            // Bytes beyond the declared length are ignored, so [3, 'a', 'b', 'c', 'd'] yields
            // "abc".
            var stringBytes = data
                .Skip(1)
                .Take(expectedLength)
                .ToArray();

            return Encoding.UTF8.GetString(stringBytes);
        }

        public static string ParseNullTerminatedString(byte[] bytes)
        {
            // Reads up to the first zero byte, or the whole array when there is none.
            var stringBytes = bytes.TakeWhile(x => x != 0x00).ToArray();
            return Encoding.UTF8.GetString(stringBytes);
        }

        public static byte[] SerializeLengthPrefixedString(string data)
        {
            var bytes = Encoding.UTF8.GetBytes(data);
            var prefixedBytes = new byte[bytes.Length + 1];

            // Including the prefix byte, the total may not exceed 56 bytes, so the text is limited
            // to 55 UTF-8 bytes; this also keeps the length within a byte before the cast below.
            if (prefixedBytes.Length > 56)
            {
                throw new InvalidPayloadException("UTF-8 representation out of bounds (56)");
            }

            prefixedBytes[0] = (byte)bytes.Length;

            if (bytes.Length > 0)
            {
                Array.Copy(bytes, 0, prefixedBytes, 1, bytes.Length);
            }

            return prefixedBytes;
        }

        public static byte[] SerializeNullTerminatedString(string data)
        {
            // An empty string becomes a single zero byte.
            if (data.Length == 0)
            {
                return new byte[1];
            }

            // The terminator is added only when missing, so input that already ends in '\0' is not
            // terminated twice.
            if (data[data.Length - 1] != '\0')
            {
                data += "\0";
            }

            var bytes = Encoding.UTF8.GetBytes(data);
            // The limit counts UTF-8 bytes including the terminator, allowing at most 56 content
            // bytes.
            if (bytes.Length > 57)
            {
                throw new InvalidPayloadException("Provided string must be less than 57 characters long");
            }

            return bytes;
        }
    }
}
