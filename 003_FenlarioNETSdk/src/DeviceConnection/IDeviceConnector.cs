/*
 * Talks to a device connector. Start begins the session, ReadEvent returns one event per call, and
 * WriteAction sends one action. Both I/O calls take an optional cancellation token, which defaults
 * to none.
 */
using System.Threading;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

namespace Fenlario.NET.Sdk.DeviceConnection
{
    public interface IDeviceConnector
    {
        Task Start();
        Task<EventBase> ReadEvent(CancellationToken cancellationToken = default);
        Task WriteAction(ActionBase action, CancellationToken cancellationToken = default);
    }
}
