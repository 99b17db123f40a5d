/*
 * Implements a logger that discards every write and whose event stream never emits or completes.
 * It is reachable only through the shared Instance, because the constructor is private.
 */
using System.Reactive.Linq;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.Logging;

namespace Fenlario.NET.Sdk.Core;

internal sealed class NullLogger : ILogger, ILogSource, IApiLogger
{
    private NullLogger()
    {
    }

    public IObservable<LogEvent> Events => Observable.Never<LogEvent>();

    public static readonly ILogger Instance = new NullLogger();

    public void Write(LogEvent logEvent)
    {
    }
}
