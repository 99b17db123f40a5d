/*
 * Finds which GNP address answers on a channel. Candidate addresses are tried in order, either the
 * caller's or a built-in list. Each one gets an identity read of its device type with a 2.5-second
 * timeout. The first successful answer returns that address with its device type. If no address
 * answers, or cancellation stops the loop first, a DeviceDisconnectedException is thrown listing
 * the addresses tried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.GNP;
using Address = Fenlario.NET.Sdk.GnProtocol.Address;

namespace Fenlario.NET.Sdk.ConnectionDetection
{
    internal class GnpAddressProbe : IGnpAddressProbe
    {
        /// <summary>
        /// This timeout applies per address. With the five default candidates, a silent device
        /// takes about 12.5 seconds before the exception.
        /// </summary>
        private static readonly TimeSpan ProbeTimeout = TimeSpan.FromMilliseconds(2500);

        /// <summary>
        /// The order matters, because the first address that answers wins.
        /// </summary>
        private static readonly Address[] ProbeGnpAddresses =
        {
            Address.HeadsetViaUsb,
            Address.Base,
            Address.Cradle,
            Address.Headset1,
            Address.HeadsetViaCradle,
        };

        public async Task<(Address address, DeviceType deviceType)> GetPreferredGnpAddress(
            IGnpCommunicationChannel gnpChannel,
            IEnumerable<Address>? candidateAddresses = null,
            CancellationToken cancellationToken = default
        )
        {
            candidateAddresses ??= ProbeGnpAddresses;

            foreach (var address in candidateAddresses)
            {
                // Cancellation is checked only between addresses and does not abort a read in
                // progress. It leads to the DeviceDisconnectedException below, not an
                // OperationCanceledException.
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                try
                {
                    DeviceVariant variant = await gnpChannel
                       .Read(address, IdentSubcommand.Type, ProbeTimeout)
                       .Deserialize(DeviceVariant.Deserialize);

                    return (address, variant.Type);
                }
                catch (Exception)
                {
                    // Ignore addresses that respond with NACK or timeout
                }
            }

            // The message lists every candidate, using each address's string form, including any
            // that were skipped due to cancellation.
            throw new DeviceDisconnectedException(
                "No GNP address responded to probing. Tried: "
              + string.Join(",", candidateAddresses)
            );
        }
    }
}
