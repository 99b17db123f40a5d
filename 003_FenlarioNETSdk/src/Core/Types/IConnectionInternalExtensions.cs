/*
 * Provides capability checks on an internal connection. GNP support means it has an
 * IGnpCommunicationChannel, and dongle attachment means its parent connection's device has type
 * Dongle.
 */
using Fenlario.NET.Sdk.GNP;

namespace Fenlario.NET.Sdk.Core.Types;

internal static class IConnectionInternalExtensions
{
    public static bool SupportsGnp(this IConnectionInternal connection)
    {
        return connection.HasChannel<IGnpCommunicationChannel>();
    }
    
    public static bool ConnectedThroughDongle(this IConnectionInternal connection)
    {
        // A missing parent connection or parent device gives false rather than throwing.
        return connection.ParentConnection?.Device?.Type == DeviceType.Dongle;
    }
}
