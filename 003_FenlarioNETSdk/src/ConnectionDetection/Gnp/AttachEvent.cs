/*
 * GNP attach-event payload that announces a device type and address. FromPc announces the PC
 * itself.
 */
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GnProtocol;

namespace Fenlario.NET.Sdk.ConnectionDetection.Gnp
{
    internal class AttachEvent : PacketData
    {
        public static readonly AttachEvent FromPc = new(DeviceType.Pc,Address.Pc);

        public AttachEvent(DeviceType deviceType, Address address)
        {
            DeviceType = deviceType;
            Address    = address;
        }

        public DeviceType DeviceType { get; }
        public Address Address { get; }
        /// <summary>
        /// The wire format is two bytes: the device type, then the address id, each cast to byte.
        /// </summary>
        protected override byte[] Serialize() => [(byte) DeviceType,(byte)Address.Id];
    }
}
