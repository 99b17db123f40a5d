using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;

namespace Fenlario.NET.Sdk.Logging;

internal static class ApiLogger
{
    /// <summary>A logger that publishes the events at <paramref name="minLevel"/> and more severe.</summary>
    public static ILogger Create(LogLevel minLevel) => new SubjectLogger(minLevel);
}
