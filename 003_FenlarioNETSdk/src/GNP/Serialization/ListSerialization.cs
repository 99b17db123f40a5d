/*
 * Validates the length prefix at the start of a GNP list payload against the bytes that follow it,
 * and against an optional minimum.
 */
using System;

namespace Fenlario.NET.Sdk.GNP.Serialization
{
    internal static class ListSerialization
    {
        public static void CheckLength(Byte[] bytes, byte? minimumLength = null)
        {
            byte lengthInPrefix = bytes[0];
            int realLength = bytes.Length - 1;

            // The prefix must be at least 1 and no more than the bytes after it, and extra
            // trailing bytes are allowed: [2, a, b, c] passes, while [3, a, b] fails.
            if (lengthInPrefix < 0x01 || realLength < lengthInPrefix)
            {
                throw new InvalidPayloadException($"Length in GNP payload prefix: {lengthInPrefix}, actual: {realLength}");
            }

            if (minimumLength != null && lengthInPrefix < minimumLength)
            {
                throw new InvalidPayloadException($"Expected length: {minimumLength}, actual: {realLength}");
            }
        }
    }
}
