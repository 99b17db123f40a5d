using System.Runtime.Serialization;
using Fenlario.NET.Sdk.Core.Types;

namespace Fenlario.NET.Sdk.Core;

/// <summary>
/// This exception is thrown when a request is made to communicate with a <see cref="IDevice"/> using a channel that the device in question does not support.
/// </summary>
[Serializable]
public class UnsupportedCommunicationChannelException : SdkUsageException, ISerializable
{
    public UnsupportedCommunicationChannelException()
        : this((string)null)
    {
    }

    public UnsupportedCommunicationChannelException(string message)
        : this(message, null)
    {
    }

    public UnsupportedCommunicationChannelException(Type channelType)
        : this("Unsupported communication channel type. This connection does not support " + channelType.Name)
    {
    }

    public UnsupportedCommunicationChannelException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected UnsupportedCommunicationChannelException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
