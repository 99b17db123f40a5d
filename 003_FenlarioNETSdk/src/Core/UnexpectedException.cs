/*
 * Defines the SDK exception for errors that fit no other category. Each public constructor chains
 * into the three-argument one, which tags the error as ErrorType.UnexpectedError, and the
 * protected constructor supports serialization.
 */
using System.Runtime.Serialization;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Core;

[Serializable]
public class UnexpectedException : FenlarioException
{
    public UnexpectedException()
        : this(null)
    {
    }

    public UnexpectedException(string message)
        : this(message, null)
    {
    }

    public UnexpectedException(string message, Exception innerException)
        : base(message, innerException, ErrorType.UnexpectedError)
    {
    }

    protected UnexpectedException(SerializationInfo serializationInfo, StreamingContext streamingContext)
        : base(serializationInfo, streamingContext)
    {
    }
}
