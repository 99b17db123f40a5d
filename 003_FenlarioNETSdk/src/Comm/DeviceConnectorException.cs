/*
 * Exception for device-connector failures. Every public constructor chains into the two-argument
 * one, which always tags the error as ErrorType.UnexpectedError. The protected constructor
 * rebuilds an instance from serialized data.
 */
using System;
using System.Runtime.Serialization;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Comm
{
    [Serializable]
    public class DeviceConnectorException : FenlarioException
    {
        public DeviceConnectorException()
            : this(null) { }

        public DeviceConnectorException(string? message)
            : this(message, null) { }

        public DeviceConnectorException(string? message, Exception? innerException)
            : base(message, innerException, ErrorType.UnexpectedError) { }

        protected DeviceConnectorException(
            SerializationInfo info,
            StreamingContext context
        )
            : base(info, context) { }
    }
}
