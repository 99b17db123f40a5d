/*
 * Exception for a device that has been disconnected; each constructor chains to the three-argument
 * one, which tags the error as ErrorType.DeviceError, and the protected constructor restores it
 * during serialization.
 */
using Fenlario.NET.Sdk.ToolsAndHelpers;
using System;
using System.Runtime.Serialization;

namespace Fenlario.NET.Sdk.Core
{
    [Serializable]
    public class DeviceDisconnectedException : FenlarioException
    {
        public DeviceDisconnectedException() :
            this("The device has been disconnected.")
        { }

        public DeviceDisconnectedException(string message) :
            this(message, null)
        { }

        public DeviceDisconnectedException(string message, Exception innerException) :
            base(message, innerException, ErrorType.DeviceError)
        { }

        protected DeviceDisconnectedException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        { }
    }
}
