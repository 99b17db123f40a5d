/*
 * Requests and releases a call lock by writing an action to the transport and waiting for the
 * matching device-connector event with the same transport id. Both methods listen for the reply
 * before writing the action, so a fast reply is not missed. Taking the lock returns a replayed
 * observable of the response, while releasing awaits the confirmation with a time limit.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

namespace Fenlario.NET.Sdk.Modules.CallControl.CallLock
{
    internal class ConnectionCallLock : IConnectionCallLock
    {
        public  ConnectionCallLock(ITransport transport)
        {
            this.transport = transport;
        }
        
        public IObservable<EventResponseCallLock> TryTakeCallLock(string transportId)
        {
            var action = new ActionRequestCallLock(transportId);
            var result = transport.DeviceConnectorEvents.OfType<EventResponseCallLock>()
                .Where(x => x.TransportId == transportId)
                .Take(1)
                .Replay(1);
            // Connecting before WriteAction captures a response that arrives before the caller
            // subscribes, and Replay(1) hands that response to later subscribers.
            result.Connect();
            transport.WriteAction(action);
            return result;
        }

        public async Task ReleaseCallLock(string transportId)
        {
            var action = new ActionReleaseCallLock(transportId);

            var result = transport.DeviceConnectorEvents.OfType<EventCallLockReleased>()
                .Where(x => x.TransportId == transportId)
                .Take(1)
                .Replay(1);

            result.Connect();
            transport.WriteAction(action);

            // Without an EventCallLockReleased for this id within 3 seconds, the await throws a
            // TimeoutException.
            await result.Timeout(TimeSpan.FromSeconds(3));
        }

        readonly ITransport transport;
    }
}
