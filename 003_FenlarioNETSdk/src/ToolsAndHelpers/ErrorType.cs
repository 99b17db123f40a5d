/*
 * The enum and each of its members are marked obsolete with a message only. Code that still uses
 * them compiles with warnings rather than errors. Each member's message names the exception type
 * that replaces it.
 */
using System;

namespace Fenlario.NET.Sdk.ToolsAndHelpers
{
    /// <summary>
    /// The enum-level mark warns on any reference to ErrorType, even where no member is named.
    /// </summary>
    [Obsolete(
        "This type will be removed in future version of SDK. Please migrate error handling to utilize exception types.")]
    public enum ErrorType
    {
        [Obsolete("This type will be removed in future version of SDK. Please consider using SdkUsageException.")]
        SdkUsageError,

        [Obsolete(
            "This type will be removed in future version of SDK. Please consider using FeatureNotSupportedException.")]
        FeatureNotSupported,

        [Obsolete("This type will be removed in future version of SDK. Please consider using DeviceException.")]
        DeviceError,

        [Obsolete("This type will be removed in future version of SDK. Please consider using UnexpectedException.")]
        UnexpectedError,

        [Obsolete("This type will be removed in future version of SDK. Please consider using InitException.")]
        InitError
    }
}
