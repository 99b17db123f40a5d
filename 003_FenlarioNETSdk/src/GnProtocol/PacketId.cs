namespace Fenlario.NET.Sdk.GnProtocol;

/// <summary>
/// Matches a reply to its request. The dispatcher gives each request its own id; until then it is unset.
/// </summary>
public readonly struct PacketId : IEquatable<PacketId>
{
    public PacketId(byte value)
    {
        Value = value;
    }

    public byte Value { get; }

    public static PacketId Unset() => new(0);

    public bool Equals(PacketId other) => other.Value == Value;
    public override bool Equals(object obj) => obj is PacketId other && Equals(other);
    public override int GetHashCode() => Value;
    public override string ToString() => Value.ToString();

    public static bool operator ==(PacketId a, PacketId b) => a.Equals(b);
    public static bool operator !=(PacketId a, PacketId b) => !a.Equals(b);
}
