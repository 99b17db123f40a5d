/*
 * Exception for a request the device refused with a NACK; it keeps the refusal reason and builds
 * its message from the request's subcommand, its destination and that reason.
 */
using System.Runtime.Serialization;
using Fenlario.NET.Sdk.Core;

namespace Fenlario.NET.Sdk.GnProtocol;

/// <summary>The device refused a request; <see cref="Nack"/> says why.</summary>
[Serializable]
public class NackException : DeviceException
{
    public NackException(NackSubcommand nack, Packet request)
        : base($"The device refused {request.Subcommand} to {request.Destination}: {nack}")
    {
        Nack = nack;
    }

    protected NackException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    public NackSubcommand Nack { get; }
}
