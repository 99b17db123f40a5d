/*
 * Sends GNP packets as serialized bytes inside ActionGnpOutput messages over the device connector
 * transport. Before any non-event packet it takes the GNP lock for the transport, and it releases
 * the lock after the send. The lock context serves as the state passed between the hooks.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.ConnectionDetection;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.ToolsAndHelpers;
using Fenlario.NET.Sdk.Utilities;
using DevPackets = Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;

namespace Fenlario.NET.Sdk.GNP 
{
    internal class GnpMessageDispatcher : PacketDispatcherBase {
        
        private readonly string transportId;
        private readonly ITransport transport;
        private readonly IGnpLock gnpLock;

        public GnpMessageDispatcher(string transportId, ITransport transport, IPacketListener packetListener, IGnpLock gnpLock) : base(packetListener) {
            this.transportId = transportId;
            this.transport = transport;
            this.gnpLock = gnpLock;
        }

        protected override Task DoSend(Packet packet) {
            // The returned task is already complete, so the send counts as finished once
            // WriteAction returns.
            transport.WriteAction(new DevPackets.ActionGnpOutput() { TransportId = transportId, CommandData = packet.GetBytes() });

            return Task.CompletedTask;
        }

        protected override async Task<object> OnBeforeSend(Packet packet) {

            // Events skip the lock, and the null state makes OnAfterSend do nothing.
            if (packet.Type == PacketType.Event) {
                return null;
            }

            var lockContext = await gnpLock.CreateGnpLockContext(transportId);

            return lockContext;
        }

        protected override Task OnAfterSend(object state) {
            (state as IDisposable)?.Dispose();

            return Task.CompletedTask;
        }
    }
}
