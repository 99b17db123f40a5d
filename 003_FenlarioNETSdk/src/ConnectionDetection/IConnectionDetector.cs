/*
 * A stream of found connections, and a signal for when the first scan ends.
 */
using System.Reactive;

namespace Fenlario.NET.Sdk.ConnectionDetection;

internal interface IConnectionDetector
{
    IObservable<IConnectionEvent> ConnectionEvents { get; }
    IObservable<Unit> InitialScanComplete { get; }
}
