/*
 * Defines the SDK exception for initialization failures. Each public constructor chains into the
 * three-argument one, which tags the error as ErrorType.InitError, and the protected constructor
 * supports serialization.
 */
using System.Runtime.Serialization;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Core;

[Serializable]
public class InitException : FenlarioException
{
    public InitException()
        : this(null)
    {
    }

    public InitException(string message)
        : this(message, null)
    {
    }

    public InitException(string message, Exception innerException)
        : base(message, innerException, ErrorType.InitError)
    {
    }

    protected InitException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
