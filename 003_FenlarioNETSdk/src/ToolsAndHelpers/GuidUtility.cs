using System.Security.Cryptography;
using System.Text;

namespace Fenlario.NET.Sdk.ToolsAndHelpers;

/// <summary>Name-based UUIDs (RFC 4122, version 5): the same namespace and name always give the same Guid.</summary>
internal static class GuidUtility
{
    public static readonly Guid IsoOidNamespace = new("6ba7b812-9dad-11d1-80b4-00c04fd430c8");

    public static Guid Create(Guid namespaceId, string name)
    {
        var namespaceBytes = namespaceId.ToByteArray();
        SwapByteOrder(namespaceBytes);

        byte[] hash;
        using (var sha1 = SHA1.Create())
            hash = sha1.ComputeHash(namespaceBytes.Concat(Encoding.UTF8.GetBytes(name)).ToArray());

        var guid = new byte[16];
        Array.Copy(hash, guid, 16);
        guid[6] = (byte)((guid[6] & 0x0F) | 0x50);
        guid[8] = (byte)((guid[8] & 0x3F) | 0x80);
        SwapByteOrder(guid);
        return new Guid(guid);
    }

    // Guid's byte array holds its first three fields little-endian; RFC 4122 works in network order.
    private static void SwapByteOrder(byte[] guid)
    {
        Array.Reverse(guid, 0, 4);
        Array.Reverse(guid, 4, 2);
        Array.Reverse(guid, 6, 2);
    }
}
