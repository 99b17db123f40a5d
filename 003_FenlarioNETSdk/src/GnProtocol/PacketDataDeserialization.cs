using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.GNP;

namespace Fenlario.NET.Sdk.GnProtocol;

internal static class PacketDataDeserialization
{
    /// <summary>Awaits a read and parses its payload; a payload the parser can't read gives an <see cref="InvalidPayloadException"/>.</summary>
    public static async Task<T> Deserialize<T>(this Task<PacketData> read, Func<byte[], T> parse)
    {
        var data = await read;
        try
        {
            return parse(data.GetBytes());
        }
        catch (Exception ex) when (ex is not InvalidPayloadException and (IndexOutOfRangeException or ArgumentException or FormatException or OverflowException))
        {
            throw new InvalidPayloadException(ex.Message, ex);
        }
    }

    /// <summary>As <see cref="Deserialize{T}"/>, but gives the fallback when the device refuses the read or its payload is bad.</summary>
    public static async Task<T> DeserializeOr<T>(this Task<PacketData> read, Func<byte[], T> parse, Func<T> fallback)
    {
        try
        {
            return await read.Deserialize(parse);
        }
        catch (Exception ex) when (ex is NackException or FeatureNotSupportedException or InvalidPayloadException)
        {
            return fallback();
        }
    }
}
