using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.GnProtocol.DataTypes;
using Fenlario.NET.Sdk.GNP;

namespace Fenlario.NET.Sdk.ConnectionDetection
{
    internal class SerialNumberReader : ISerialNumberReader
    {
        // A TV on base version 1.17.0 will crash if the SDK tries to read an extended serial number.
        // To circumvent this bug, we only try to read an 
        // extended serial number from this list of products, instead of from all connected devices.
        private static readonly IReadOnlyList<Address> ConnectableChildGnpAddresses =
        [
            Address.Headset1,
            Address.Headset2
        ];

        public async Task<IReadOnlyList<string>> ReadSerialNumbers(IGnpCommunicationChannel gnpChannel, Address address)
        {
            IReadOnlyList<string> serialNumbers = [];
           
            try
            {
                serialNumbers = await ReadConnectableSerialNumbers(gnpChannel, address);
            }
            catch (NackException)
            {
                // Ignore
            }
            catch (FeatureNotSupportedException)
            {
            }

            if (serialNumbers.Count == 0)
            {
                serialNumbers = await ReadSingleSerialNumber(gnpChannel, address);
            }

            return serialNumbers;
        }

        private static async Task<IReadOnlyList<string>> ReadSingleSerialNumber(IGnpCommunicationChannel gnpChannel, Address address)
        {
            PacketData response = await gnpChannel
                .Read(address, IdentSubcommand.SerialNumber);

            return [Utf8String.From(response).Value];
        }

        private static async Task<IReadOnlyList<string>> ReadConnectableSerialNumbers(IGnpCommunicationChannel gnpChannel, Address primaryAddress)
        {
            // Read the serial numbers from all relevant endpoints
            var connectableDevicesToCheck = new[] { primaryAddress }.Concat(ConnectableChildGnpAddresses).Distinct();

            var serialNumbers = new List<string>();
            foreach (Address gnpAddress in connectableDevicesToCheck)
            {
                try
                {
                    PacketData response = await gnpChannel
                       .Read(primaryAddress, IdentSubcommand.ExtSn, new Raw([(byte)gnpAddress.Id]));

                    var serialNumberData = Utf8String.From(response);
                    serialNumbers.Add(serialNumberData.Value);
                }
                catch (NackException e) when (e.Nack == NackSubcommand.IllegalParam)
                {
                    // If the headset1 does not exist, the target will return IllegalParam. We Ignore it so we can read the serial numbers for the rest of the devices
                }
            }

            return serialNumbers;
        }
    }
}
