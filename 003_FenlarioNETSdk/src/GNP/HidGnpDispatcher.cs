/*
 * Sends GNP packets over a HID output report, splitting each serialized packet into report-sized
 * segments. Like the message dispatcher, it takes the GNP lock before any non-event packet and
 * releases it after sending.
 */
using System;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.GNP.Types;

namespace Fenlario.NET.Sdk.GNP 
{

    internal class HidGnpDispatcher : PacketDispatcherBase {

        private readonly string transportId;
        private readonly IHidChannel hidChannel;
        private readonly HidUsage report;
        private readonly IGnpLock gnpLock;

        public HidGnpDispatcher(string transportId, IHidChannel hidChannel, HidUsage report, IGnpLock gnpLock, IPacketListener listener) : base(listener) {

            // The report must be the GNP Data usage, which lets DoSend write to the fixed usage
            // constants instead of the report's own fields.
            if (report.UsagePage != (int)GnUsagePage.GnProtocol || report.Usage != (int)GnUsage.Data) {
                throw new ArgumentException("Invalid HID report for GNP communication.", nameof(report));
            }


            this.transportId = transportId;
            this.hidChannel = hidChannel;
            this.report = report;
            this.gnpLock = gnpLock;
        }

        protected override Task DoSend(Packet packet) {
            byte[] data = packet.GetBytes();

            var index = 0;
            // Because the check comes after the body, an empty packet still sends one zero-length
            // segment.
            do {
                // Segments hold at most ReportSize bytes, and the last one is shorter rather than
                // padded here: 20 bytes with ReportSize 8 go out as 8, 8 and 4.
                var segmentSize = Math.Min(data.Length - index, report.ReportSize);

                var segment = new byte[segmentSize];
                Array.Copy(data, index, segment, 0, segmentSize);
                index += segmentSize;

                hidChannel.Output((int)GnUsagePage.GnProtocol, (int)GnUsage.Data, segment);

            } while (index < data.Length);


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
