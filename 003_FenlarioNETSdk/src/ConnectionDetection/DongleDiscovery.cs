/*
 * Sends a GNP attach event from the PC over a connection's default GNP channel. HasChildDevice
 * also waits for an attach event to come back and reports whether one arrives within the given
 * patience. Connections without a default GNP channel are skipped silently: HasChildDevice returns
 * false and SendGnpAttachEvent does nothing.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.GNP;
using Fenlario.NET.Sdk.ToolsAndHelpers;
using static System.Reactive.Disposables.Disposable;
using static Fenlario.NET.Sdk.ConnectionDetection.RootConnectionDetector;
using static Fenlario.NET.Sdk.Core.Types.IConnectionExtensions;
using static Fenlario.NET.Sdk.GnProtocol.DeviceSubcommand;
using static Fenlario.NET.Sdk.ToolsAndHelpers.ErrorType;
using Address = Fenlario.NET.Sdk.GnProtocol.Address;

namespace Fenlario.NET.Sdk.ConnectionDetection
{
    internal static class DongleDiscovery
    {
        public static async Task<bool> HasChildDevice(
            IConnectionEvent evt,
            TimeSpan childDiscoveryPatience
        )
        {
            // Without a default GNP channel nothing is sent, and the connection is reported as
            // having no child.
            if (
                !evt.Connection.TryGetChannel(out IDefaultGnpChannel? gnpChannel)
            )
            {
                return false;
            }

            // Incoming attach events become true, and silence for the whole patience becomes
            // false. Only TimeoutException is caught, so any other stream error reaches the
            // awaiting caller. Replay(1) keeps the answer for the later FirstAsync.
            IConnectableObservable<bool> observable =
                gnpChannel.Events
                    .Where(p => p.Subcommand == AttachEvent)
                    .Timeout(childDiscoveryPatience)
                    .Select(_ => true)
                    .Catch((TimeoutException ex) => Observable.Return(false))
                    .Replay(1);

            // Connecting before SendEvent means a reply that arrives immediately after sending is
            // already being captured and replayed.
            var connectionSubscription = observable.Connect();

            gnpChannel.SendEvent(AttachEvent, Gnp.AttachEvent.FromPc);

            // This waits for either the first reply (true) or the timeout (false).
            var result = await observable.FirstAsync();

            // dispose, because we don't need further connection
            connectionSubscription.Dispose();

            return result;
        }

        public static void SendGnpAttachEvent(IConnectionEvent evt)
        {
            // This sends without waiting for any reply.
            if (evt.Connection.TryGetChannel(out IDefaultGnpChannel? gnpChannel))
            {
                gnpChannel.SendEvent(AttachEvent, Gnp.AttachEvent.FromPc);
            }
        }
    }
}
