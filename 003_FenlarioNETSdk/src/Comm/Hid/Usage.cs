/*
 * A HID usage held as a value, where two usages are equal when their page and id both match.
 */
namespace Fenlario.NET.Sdk.Comm.Hid;

/// <summary>A HID usage: a usage page and a usage id within it.</summary>
public sealed class Usage : IEquatable<Usage>
{
    private Usage(int usagePage, int usageId)
    {
        UsagePage = usagePage;
        UsageId = usageId;
    }

    public int UsagePage { get; }
    public int UsageId { get; }

    /// <summary>
    /// Each call builds a new instance, and == isn't overloaded, so compare usages with Equals.
    /// </summary>
    public static Usage Get(int usagePage, int usage) => new(usagePage, usage);

    public bool Equals(Usage other) => other is not null && other.UsagePage == UsagePage && other.UsageId == UsageId;
    public override bool Equals(object obj) => Equals(obj as Usage);
    /// <summary>
    /// The page goes in the high bits; for example, page 0x000B with id 0x0020 hashes to
    /// 0x000B0020.
    /// </summary>
    public override int GetHashCode() => (UsagePage << 16) ^ UsageId;
    public override string ToString() => $"0x{UsagePage:X4}/0x{UsageId:X4}";
}
