/*
 * Reads the serial numbers of the device at a GNP address, over a GNP channel.
 */
using Fenlario.NET.Sdk.GNP;
using Fenlario.NET.Sdk.GnProtocol;

namespace Fenlario.NET.Sdk.ConnectionDetection;

internal interface ISerialNumberReader
{
    Task<IReadOnlyList<string>> ReadSerialNumbers(IGnpCommunicationChannel gnpChannel, Address address);
}
