/*
 * A device exception raised when a GNP payload cannot be parsed or serialized. The single-message
 * constructor prefixes its text with "Invalid GNP payload. ", while the two-argument constructor
 * uses the message as given.
 */
using Fenlario.NET.Sdk.Core;
using System;
using System.Runtime.Serialization;

namespace Fenlario.NET.Sdk.GNP
{
    [Serializable]
    internal class InvalidPayloadException : DeviceException
    {
        public InvalidPayloadException() : this(null)
        {
        }

        public InvalidPayloadException(string message) : this("Invalid GNP payload. " + message, null)
        {
        }

        public InvalidPayloadException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected InvalidPayloadException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
