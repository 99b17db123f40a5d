/*
 * A GNP payload holding one string, which StringSerialization writes and parses length-prefixed.
 */
using Fenlario.NET.Sdk.GNP.Serialization;

namespace Fenlario.NET.Sdk.GnProtocol.DataTypes;

/// <summary>A length-prefixed UTF-8 string payload, as serial numbers are sent.</summary>
public sealed class Utf8String : PacketData
{
    public Utf8String(string value)
    {
        Value = value;
    }

    public string Value { get; }

    /// <summary>
    /// Parses the bytes of any PacketData, so a reply payload can be read as a string.
    /// </summary>
    public static Utf8String From(PacketData data) => new(StringSerialization.ParseLengthPrefixedString(data.GetBytes()));

    protected override byte[] Serialize() => StringSerialization.SerializeLengthPrefixedString(Value);
}
