namespace Fenlario.NET.Sdk.GnProtocol;

/// <summary>
/// The payload of a packet. Request payloads subclass it; received payloads arrive as <see cref="DataTypes.Raw"/>.
/// </summary>
public abstract class PacketData
{
    public static PacketData Empty { get; } = new DataTypes.Raw(Array.Empty<byte>());

    protected abstract byte[] Serialize();

    internal byte[] GetBytes() => Serialize() ?? Array.Empty<byte>();

    public byte this[int index] => GetBytes()[index];

    public int Length => GetBytes().Length;

    public override string ToString() => BitConverter.ToString(GetBytes());
}
