/*
 * Creates a GNP channel over a HID channel for one transport id, with a disconnect monitor.
 */
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.ConnectionDetection;

namespace Fenlario.NET.Sdk.GNP
{
    internal interface IGnpChannelFactory
    {
        IGnpCommunicationChannel CreateGnpChannel(string transportId, IHidChannel hidChannel,
            IDisconnectMonitor disconnectMonitor);
    }
}
