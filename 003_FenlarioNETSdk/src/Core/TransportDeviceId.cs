/*
 * Identifies a device by a transport-provided string. Equality and hashing both use the invariant
 * culture and ignore case, so they agree when the id is used as a dictionary key.
 */
using Fenlario.NET.Sdk.Core.Types;

namespace Fenlario.NET.Sdk.Core;

internal class TransportDeviceId : IDeviceId, IEquatable<TransportDeviceId>, IEquatable<IDeviceId>
{
    public TransportDeviceId(string id)
    {
        Id = id;
    }

    public string Id { get; }

    public override string ToString()
    {
        return Id;
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as TransportDeviceId);
    }

    public bool Equals(IDeviceId other)
    {
        // Only another TransportDeviceId can be equal, so any other IDeviceId implementation gives
        // false.
        return Equals(other as TransportDeviceId);
    }

    public bool Equals(TransportDeviceId other)
    {
        return other is not null && string.Equals(Id, other.Id, StringComparison.InvariantCultureIgnoreCase);
    }

    public override int GetHashCode()
    {
        // The hash uses the same comparer as Equals, so ids differing only in case hash alike.
        return StringComparer.InvariantCultureIgnoreCase.GetHashCode(Id);
    }
}
