/*
 * Defines the SDK exception for misuse of the API by the caller. Each public constructor chains
 * into the three-argument one, which tags the error as ErrorType.SdkUsageError, and the protected
 * constructor supports serialization.
 */
using System.Runtime.Serialization;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Core;

[Serializable]
public class SdkUsageException : FenlarioException
{
    public SdkUsageException()
        : this(null)
    {
    }

    public SdkUsageException(string message)
        : this(message, null)
    {
    }

    public SdkUsageException(string message, Exception innerException)
        : base(message, innerException, ErrorType.SdkUsageError)
    {
    }

    protected SdkUsageException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
