/*
 * Implements a logger that forwards events passing a level filter into a replaying stream, so late
 * subscribers still receive the most recent entries.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.Logging;

namespace Fenlario.NET.Sdk.Core;

internal sealed class SubjectLogger : ILogger, ILogSource, IApiLogger, IDisposable
{
    private const int LogEntriesToReplay = 10;
    private readonly Subject<LogEvent> subject = new();

    private readonly IDisposable subscription;
    private readonly LogLevel minLevel;

    public SubjectLogger(LogLevel minLevel)
    {
        // The replay is connected at once, so up to ten events are buffered even before anyone
        // subscribes.
        var connectableLogEvents = subject.Replay(LogEntriesToReplay);
        subscription = connectableLogEvents.Connect();
        Events = connectableLogEvents;
        this.minLevel = minLevel;
    }

    public IObservable<LogEvent> Events { get; }

    public void Write(LogEvent logEvent)
    {
        // Levels compare by enum value, and an event whose value is greater than minLevel is
        // dropped.
        if (logEvent.Level <= minLevel)
            subject.OnNext(logEvent);
    }

    public void Dispose()
    {
        // The replay connection is released before the underlying subject is disposed.
        subscription.Dispose();
        subject.Dispose();
    }
}
