/*
 * Signals once when the device connector reports a detach for the given transport id, and then
 * leaves IsDisconnected true.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using Fenlario.NET.Sdk.ToolsAndHelpers;
using static System.Reactive.Disposables.Disposable;
using static Fenlario.NET.Sdk.ToolsAndHelpers.RxHelpers;

namespace Fenlario.NET.Sdk.ConnectionDetection
{
    internal sealed class RootConnectionDisconnectMonitor : IDisconnectMonitor
    {
        public RootConnectionDisconnectMonitor(
            string transportId,
            ITransport transport
        )
        {
            // Ids are compared with ordinal string equality. Take(1) completes the stream after
            // the first matching detach, and Do sets IsDisconnected before any subscriber of
            // Disconnect sees the signal.
            Disconnect = transport.DeviceConnectorEvents
               .OfType<EventDetach>()
               .Where(evt => evt.Id == transportId)
               .Noop()
               .Take(1)
               .Do(_ => { IsDisconnected = true; })
               .ShareReplayHot(1);
        }

        public IObservable<Unit> Disconnect { get; }

        public bool IsDisconnected { get; private set; }
    }
}
