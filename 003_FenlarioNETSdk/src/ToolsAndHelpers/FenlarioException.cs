/*
 * The SDK's exception type, which carries an obsolete ErrorType alongside the usual message and
 * inner exception. Every constructor ends in the three-argument one, and the public constructors
 * supply SdkUsageError there. The type is written to and read from serialization data under the
 * same "type" key.
 */
namespace Fenlario.NET.Sdk.ToolsAndHelpers;

using System;
using System.Runtime.Serialization;

/// <summary>
/// Error representation.
/// </summary>
[Serializable]
public class FenlarioException : Exception
{
    /// <summary>
    /// Gets the error type.
    /// </summary>
    [Obsolete("This property will be removed in future version of the SDK.")]
    public ErrorType Type { get; }

    [Obsolete("This constructor will be removed in future version of the SDK and is left for backward compatibility.")]
    protected FenlarioException(string message, ErrorType type)
        : this(message, null, type)
    {
    }

    public FenlarioException()
        : this(null)
    {
    }

    public FenlarioException(string message)
        : this(message, null)
    {
    }

    public FenlarioException(string message, Exception innerException)
        : this(message, innerException, ErrorType.SdkUsageError)
    {
    }

    [Obsolete("This constructor will be removed in future version of the SDK and is left for backward compatibility.")]
    protected FenlarioException(string message, Exception innerException, ErrorType type)
        : base(message, innerException)
    {
        this.Type = type;
    }

    protected FenlarioException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
        // Reads the key that GetObjectData writes; serialized data without that key throws
        // SerializationException.
        this.Type = (ErrorType)info.GetValue("type", typeof(ErrorType));
    }

    /// <inheritdoc/>
    public override string ToString()
    {
        // IsDeprecatedUsage is true only when the runtime type is exactly FenlarioException. Only
        // such instances get their Type as a prefix, for example "SdkUsageError: ..."; derived
        // types print the plain base text.
        if (this.IsDeprecatedUsage())
        {
            return $"{this.Type}: {base.ToString()}";
        }

        return base.ToString();
    }

    /// <inheritdoc/>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue("type", this.Type);
    }

    private bool IsDeprecatedUsage() => !this.GetType().IsSubclassOf(typeof(FenlarioException));
}
