/*
 * Wraps one preferred-softphone value as GNP packet data, stored on the wire as a single byte.
 */
using Fenlario.NET.Sdk.GNP.Types;
using Fenlario.NET.Sdk.GnProtocol;

namespace Fenlario.NET.Sdk.Modules.CallControl.DeviceInit.Gnp
{
    internal class PreferredSoftphone : PacketData
    {
        public PreferredSoftphone(DevicePreferredSoftphone value)
        {
            Value = value;
        }

        public static PreferredSoftphone Parse(byte[] data)
        { 
            // Only the first byte is read and any extra bytes are ignored; an empty array throws,
            // and the cast does not check that the byte is a defined member.
            return new PreferredSoftphone((DevicePreferredSoftphone)data[0]);
        }

        public DevicePreferredSoftphone Value { get; }
        protected override byte[] Serialize() => new[] {(byte) Value};
    }
}
