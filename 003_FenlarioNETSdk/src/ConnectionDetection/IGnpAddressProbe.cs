/*
 * Picks the GNP address to use over a channel, with that address's device type; the candidates and
 * the cancellation token are optional.
 */
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GNP;
using Fenlario.NET.Sdk.GnProtocol;

namespace Fenlario.NET.Sdk.ConnectionDetection;

internal interface IGnpAddressProbe
{
    Task<(Address address, DeviceType deviceType)> GetPreferredGnpAddress(
        IGnpCommunicationChannel gnpChannel,
        IEnumerable<Address>? candidateAddresses = null,
        CancellationToken ct = default);
}
