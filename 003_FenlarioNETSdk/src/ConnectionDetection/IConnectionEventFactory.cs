/*
 * Builds a connection event from a connection, a GNP address and a vendor id.
 */
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GnProtocol;

namespace Fenlario.NET.Sdk.ConnectionDetection;

internal interface IConnectionEventFactory
{
    Task<IConnectionEvent> CreateFrom(IConnectionInternal connection, Address address, int vendorId);
}
