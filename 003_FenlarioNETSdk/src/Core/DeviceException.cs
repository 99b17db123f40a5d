/*
 * General device exception tagged ErrorType.DeviceError; the parameterless constructor passes a
 * null message, and the protected constructor supports serialization.
 */
using Fenlario.NET.Sdk.ToolsAndHelpers;
using System;
using System.Runtime.Serialization;

namespace Fenlario.NET.Sdk.Core
{
    [Serializable]
    public class DeviceException : FenlarioException
    {
        public DeviceException() :
            this(null)
        { }

        public DeviceException(string message) :
            this(message, null)
        { }

        public DeviceException(string message, Exception innerException) :
            base(message, innerException, ErrorType.DeviceError)
        { }

        protected DeviceException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        { }
    }
}
