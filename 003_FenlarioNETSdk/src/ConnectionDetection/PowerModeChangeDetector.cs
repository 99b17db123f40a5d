/*
 * Exposes power-mode changes from device-connector events as three streams. One carries every
 * change. The other two carry only suspend and only resume, each as a Unit signal. No buffering is
 * added here, so a subscriber sees only the events the underlying transport stream delivers after
 * it subscribes.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using Fenlario.NET.Sdk.ToolsAndHelpers;
using PowerMode = Fenlario.NET.Sdk.DeviceConnector.Protocol.Events.PowerMode;

namespace Fenlario.NET.Sdk.ConnectionDetection
{
    internal class PowerModeChangeDetector : IPowerModeChangeDetector
    {
        public PowerModeChangeDetector(ITransport transport)
        {
            // Every subscription to any of the three properties subscribes to
            // transport.DeviceConnectorEvents through this chain.
            WhenPowerModeChanged = transport.DeviceConnectorEvents
               .OfType<EventPowerModeChange>()
               .Select(x => x.PowerMode);

            // The typed PowerMode value is dropped, since the property type only needs the fact
            // that a suspend happened.
            WhenIsSuspended = WhenPowerModeChanged
               .Where(x => x == PowerMode.Suspend)
               .Noop();

            WhenIsResumed = WhenPowerModeChanged
               .Where(x => x == PowerMode.Resume)
               .Noop();
        }

        public IObservable<PowerMode> WhenPowerModeChanged { get; }
        public IObservable<Unit> WhenIsSuspended { get; }
        public IObservable<Unit> WhenIsResumed { get; }
    }
}
