/*
 * Collects a device's product id, variant and firmware version by querying the device over its
 * default GNP channel. Create reads the variant first and then the version, each as a separate
 * request. Which variant request is sent depends on whether the channel addresses a headset's
 * base. Read and parse failures propagate out of Create, except that an unsupported base-variant
 * request falls back to the standard one.
 */
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GNP;
using Fenlario.NET.Sdk.GNP.Serialization;
using Fenlario.NET.Sdk.GnProtocol;
using System;
using System.Threading.Tasks;

namespace Fenlario.NET.Sdk.DeviceModeling
{
    public class GnpDeviceModelParameters: IDeviceModelParameters
    {
        /// <summary>
        /// Device variant.
        /// </summary>
        public DeviceVariant Variant { get; }

        /// <summary>
        /// Device firmware version. 
        /// </summary>
        public Version FirmwareVersion { get; }

        /// <summary>
        /// Device ProductId.
        /// </summary>
        public int ProductId { get; }

        /// <summary>
        /// Initialized device model parameters.
        /// </summary> 
        public GnpDeviceModelParameters(int pid, DeviceVariant variant, Version firmwareVersion)
        {
            this.ProductId= pid;
            this.FirmwareVersion = firmwareVersion;
            this.Variant = variant;
        }

        internal static async Task<GnpDeviceModelParameters> Create(IDevice device)
        {
            var gnpChannel = device.GetDefaultGnpChannel();
            var variant = await ReadVariant(device, gnpChannel);
            // The version reply is a length-prefixed UTF-8 string passed to Version.Parse, so
            // "1.2.3" becomes version 1.2.3 and a non-numeric string throws.
            var version = await gnpChannel.Read(IdentSubcommand.Version)
                .Deserialize(d =>
                {
                    var ver = StringSerialization.ParseLengthPrefixedString(d);
                    return System.Version.Parse(ver);
                });

            return new GnpDeviceModelParameters(device.ProductId, variant, version);
        }

        private static async Task<DeviceVariant> ReadVariant(IDevice device, IDefaultGnpChannel gnpChannel)
        {
            // A headset reached at the base address gets the base-specific query; every other
            // device and address uses the standard Type query.
            if (IsBase(device.Type, gnpChannel.Address))
            {
                return await ReadBaseVariant(gnpChannel);
            }

            return await ReadStandardVariant(gnpChannel);
        }

        private static async Task<DeviceVariant> ReadBaseVariant(IDefaultGnpChannel gnpChannel)
        {
            try
            {
                return await ReadVariant(gnpChannel, IdentSubcommand.PrimHsType);
            }
            catch (FeatureNotSupportedException)
            {
                return await ReadStandardVariant(gnpChannel);
            }
        }

        private static Task<DeviceVariant> ReadStandardVariant(IDefaultGnpChannel gnpChannel)
        {
            return ReadVariant(gnpChannel, IdentSubcommand.Type);
        }

        private static Task<DeviceVariant> ReadVariant(IDefaultGnpChannel gnpChannel, Subcommand variantSubcommand)
        {
            return gnpChannel.Read(variantSubcommand).Deserialize(DeviceVariant.Deserialize);
        }

        /// <summary>
        /// Both conditions must hold: a headset on another address, or a non-headset on the base
        /// address, counts as standard.
        /// </summary>
        internal static bool IsBase(DeviceType deviceType, Address address)
        {
            return deviceType == DeviceType.Headset && address == Address.Base;
        }
    }
}
