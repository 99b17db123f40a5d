/*
 * Formats bytes as space-separated, two-digit uppercase hex for display.
 */
using System.Linq;

namespace Fenlario.NET.Sdk.ToolsAndHelpers;

/// <summary>
/// Extension methods for byte arrays.
/// </summary>
internal static class ByteExtensions
{
    /// <summary>
    /// Converts a byte array to a hex string.
    /// </summary>
    /// <param name="bytes">The byte array to convert.</param>
    /// <returns>The hex string representation of the byte array.</returns>
    public static string ToHex(this byte[] bytes)
    {
        // For {0x0A, 0xFF} this gives "0A FF", and an empty array gives an empty string.
        return string.Join(" ", bytes.Select(b => b.ToString("X2")));
    }
}
