/*
 * Exception for a request that got no reply in time; its message names the subcommand, the
 * destination and the time-out in milliseconds.
 */
using System.Runtime.Serialization;
using Fenlario.NET.Sdk.Core;

namespace Fenlario.NET.Sdk.GnProtocol;

/// <summary>No reply to a request came within its time-out.</summary>
[Serializable]
public class ReplyTimeoutException : DeviceException
{
    public ReplyTimeoutException(Packet request, TimeSpan timeout)
        : base($"No reply to {request.Subcommand} from {request.Destination} within {timeout.TotalMilliseconds} ms")
    {
    }

    protected ReplyTimeoutException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
