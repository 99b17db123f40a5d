/*
 * Streams of power mode changes, and separate streams of suspends and resumes.
 */
using System.Reactive;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

namespace Fenlario.NET.Sdk.ConnectionDetection;

internal interface IPowerModeChangeDetector
{
    IObservable<PowerMode> WhenPowerModeChanged { get; }
    IObservable<Unit> WhenIsSuspended { get; }
    IObservable<Unit> WhenIsResumed { get; }
}
