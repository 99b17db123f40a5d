/*
 * Treats a connection as GNP-capable when it exposes a channel assignable to IDefaultGnpChannel.
 */
using Fenlario.NET.Sdk.GNP;

namespace Fenlario.NET.Sdk.Core.Types;

internal static class IConnectionExtensions
{
    public static bool HasGnpSupport(this IConnection connection)
    {
        return connection.TryGetChannel<IDefaultGnpChannel>(out _);
    }
}
