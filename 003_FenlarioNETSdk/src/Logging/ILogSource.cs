/*
 * Source of log events published as an observable stream.
 */
using System;
using Fenlario.NET.Sdk.Core;

namespace Fenlario.NET.Sdk.Logging
{
    public interface ILogSource
    {
        IObservable<LogEvent> Events { get; }
    }
}
