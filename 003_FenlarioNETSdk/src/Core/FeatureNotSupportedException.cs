/*
 * Exception for an unsupported feature, tagged ErrorType.FeatureNotSupported; constructors chain
 * to the three-argument one, and the protected one supports serialization.
 */
using Fenlario.NET.Sdk.ToolsAndHelpers;
using System;
using System.Runtime.Serialization;

namespace Fenlario.NET.Sdk.Core
{
    [Serializable]
    public class FeatureNotSupportedException : FenlarioException
    {
        public FeatureNotSupportedException() :
            this(null)
        { }

        public FeatureNotSupportedException(string message) :
            this(message, null)
        { }

        public FeatureNotSupportedException(string message, Exception innerException) :
            base(message, innerException, ErrorType.FeatureNotSupported)
        { }

        protected FeatureNotSupportedException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        { }
    }
}
