/*
 * Takes and releases the device connector's GNP lock for a transport. It writes lock actions and,
 * when acquiring, waits for the matching response event. A random token pairs each request with
 * its response and identifies the holder on release. CreateGnpLockContext bundles acquire and
 * release into an IDisposable.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

namespace Fenlario.NET.Sdk.GNP 
{
    internal class GnpLock : IGnpLock {

        private readonly ITransport transport;

        public GnpLock(ITransport transport) {
            this.transport = transport;
        }

        public async Task<string> AcquireGnpLock(string transportId) {

            var token = Guid.NewGuid().ToString();
            var request = new ActionRequestGnpLock() { Id = transportId, Token = token };

            // The filtered stream is connected before the request is written, and Replay(1) keeps
            // the response. A reply that arrives before FirstAsync subscribes is therefore not
            // lost.
            var result = transport.DeviceConnectorEvents.OfType<EventResponseGnpLock>().Where(l => l.Token == token).Replay(1);

            using (result.Connect()) {
                transport.WriteAction(request);

                // No timeout applies: this waits until a response with this token arrives. If the
                // event stream completes first, FirstAsync throws InvalidOperationException.
                await result.FirstAsync();
            }

            return token;
        }

        public void ReleaseGnpLock(string transportId, string token) {
            var request = new ActionReleaseGnpLock() { Id = transportId, Token = token};
            // Release writes the action and awaits no response.
            transport.WriteAction(request);
        }

        public async Task<IDisposable> CreateGnpLockContext(string transportId) {
            var token = await AcquireGnpLock(transportId);
            return new GnpLockContext(this, transportId, token);
        }

        private sealed class GnpLockContext : IDisposable {

            private readonly GnpLock gnpLock;
            private readonly string transportId;
            private readonly string token;

            public GnpLockContext(GnpLock gnpLock, string transportId, string token) {
                this.gnpLock = gnpLock;
                this.transportId = transportId;
                this.token = token;
            }

            public void Dispose() {
                gnpLock.ReleaseGnpLock(transportId, token);
            }
        }

    }
}
