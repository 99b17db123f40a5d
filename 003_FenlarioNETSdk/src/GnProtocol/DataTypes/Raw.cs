namespace Fenlario.NET.Sdk.GnProtocol.DataTypes;

/// <summary>A payload given as its bytes.</summary>
public sealed class Raw : PacketData
{
    private readonly byte[] bytes;

    public Raw(byte[] bytes)
    {
        this.bytes = bytes;
    }

    protected override byte[] Serialize() => bytes;
}
