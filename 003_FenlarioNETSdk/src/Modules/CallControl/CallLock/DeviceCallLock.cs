/*
 * Takes a device's call lock by asking the connection-level lock for every distinct transport of
 * the device's current connections at once. The lock counts as held only when every transport
 * grants it. After a partial grant, it releases the transports that did grant, so a refused take
 * doesn't leave part of the lock held. LockHeld replays the latest outcome to new subscribers and
 * starts at false.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reactive.Subjects;
using Fenlario.NET.Sdk.Core.Types;

namespace Fenlario.NET.Sdk.Modules.CallControl.CallLock
{
    /// <summary>
    /// The call lock of a device: held when the device connector has granted it on every transport of the device.
    /// </summary>
    internal class DeviceCallLock : IDeviceCallLock
    {
        private readonly IConnectionCallLock connectionCallLock;
        private readonly IDevice device;
        private readonly ILogger logger;
        private readonly BehaviorSubject<bool> lockHeld = new(false);

        public DeviceCallLock(IConnectionCallLock connectionCallLock, IDevice device, ILogger logger)
        {
            this.connectionCallLock = connectionCallLock;
            this.device = device;
            this.logger = logger;
        }

        public IObservable<bool> LockHeld => lockHeld;

        public IObservable<bool> TryTakeCallLock()
        {
            // FromAsync defers the work: nothing is requested until the observable is subscribed,
            // and each subscription makes a fresh attempt.
            return Observable.FromAsync(async () =>
            {
                var transportIds = TransportIds();
                // With no current connections the list is empty and All gives true, so the lock
                // counts as taken without any request.
                var responses = await Task.WhenAll(transportIds.Select(id => connectionCallLock.TryTakeCallLock(id).ToTask()));
                var granted = responses.All(response => response.Granted);
                if (!granted)
                {
                    logger.Write($"The call lock of {device.Name} is held by another application.", LogLevel.Info);
                    foreach (var response in responses.Where(response => response.Granted))
                        await connectionCallLock.ReleaseCallLock(response.TransportId);
                }

                lockHeld.OnNext(granted);
                return granted;
            });
        }

        public async Task ReleaseCallLock()
        {
            // The transports are read again at release time, so they can differ from those present
            // when the lock was taken; each one is released whether or not it granted.
            foreach (var transportId in TransportIds())
                await connectionCallLock.ReleaseCallLock(transportId);
            lockHeld.OnNext(false);
        }

        private List<string> TransportIds() =>
            device.CurrentConnections.Select(connection => connection.Id.TransportId).Distinct().ToList();
    }
}
