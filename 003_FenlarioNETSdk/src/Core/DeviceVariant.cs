/*
 * Pairs a device type group with a one-byte variant identifier, with value equality on both parts;
 * Any is type Any with identifier 0xFF.
 */
using Fenlario.NET.Sdk.Core.Types;
using System;

namespace Fenlario.NET.Sdk.Core
{
    public class DeviceVariant : IEquatable<DeviceVariant>
    {
        public static DeviceVariant Any { get; } = new DeviceVariant(DeviceType.Any, 0xff);

        public DeviceType Type { get; }

        public byte Id { get; }

        public string HexForm { get; }

        public DeviceVariant(DeviceType typeGroup, byte typeIdentifier)
        {
            Type = typeGroup;
            Id = typeIdentifier;
            // Both parts print as two-digit hex, e.g. type byte 3 and id 10 give "03-0A".
            HexForm = $"{(byte)Type:X02}-{Id:X02}";
        }

        public override string ToString()
        {
            return $"[Device variant] Group: {Type} - Id: {Id:X02}";
        }

        public bool Equals(DeviceVariant other)
        {
            return other != null && other.Type == Type && other.Id == Id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DeviceVariant);
        }

        public override int GetHashCode()
        {
            var hashCode = -1324594315;
            hashCode = hashCode * -1521134295 + Type.GetHashCode();
            hashCode = hashCode * -1521134295 + Id.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Reads the type from byte 1 and the id from byte 2; byte 0 is unused, so the array needs
        /// at least three bytes.
        /// </summary>
        internal static DeviceVariant Deserialize(byte[] bytes) => new DeviceVariant((DeviceType)bytes[1], bytes[2]);
    }
}
