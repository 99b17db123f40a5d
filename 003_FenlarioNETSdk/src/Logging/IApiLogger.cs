/*
 * Sink that receives each log event passed to Write.
 */
using Fenlario.NET.Sdk.Core;

namespace Fenlario.NET.Sdk.Logging
{
    public interface IApiLogger
    {
        void Write(LogEvent logEvent);
    }
}
