/*
 * Compares serial numbers ordinally and ignores case, with a matching hash. For example, "abc1"
 * and "ABC1" are treated as one key.
 */
namespace Fenlario.NET.Sdk.Core;

internal class SerialNumberComparer : IEqualityComparer<string>
{
    public bool Equals(string serial0, string serial1)
    {
        return string.Equals(serial0, serial1, StringComparison.OrdinalIgnoreCase);
    }

    public int GetHashCode(string serialNumber)
    {
        return StringComparer.OrdinalIgnoreCase.GetHashCode(serialNumber);
    }
}
