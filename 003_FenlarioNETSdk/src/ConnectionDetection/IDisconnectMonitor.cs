/*
 * Signals a disconnect and reports whether one has happened.
 */
using System.Reactive;

namespace Fenlario.NET.Sdk.ConnectionDetection;

internal interface IDisconnectMonitor
{
    IObservable<Unit> Disconnect { get; }
    bool IsDisconnected { get; }
}
