namespace Fenlario.NET.Sdk.GNP.Serialization
{
    internal static class GnpDeserializer
    {
        /// <summary>Device names arrive as null-terminated UTF-8.</summary>
        public static readonly Func<byte[], string> StringDeserializer = StringSerialization.ParseNullTerminatedString;
    }
}
