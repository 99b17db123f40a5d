/*
 * Adapts an existing IDeviceConnector to the process-oriented interface, so an in-process
 * connector can be used like a launched one. Start, ReadEvent and WriteAction pass straight
 * through. There is no error log, so ReadErrorAsync always completes with an empty string.
 */
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Fenlario.NET.Sdk.DeviceConnection
{
    internal class DeviceConnectorWrapper : IDeviceConnectorProcess
    {
        private readonly IDeviceConnector deviceConnector;

        public DeviceConnectorWrapper(IDeviceConnector deviceConnector)
        {
            this.deviceConnector = deviceConnector;
        }

        public Task Start()
        {
            return deviceConnector.Start();
        }

        public bool HasErrorLog => false;
        public bool StdErrIsDebug => false;

        /// <summary>
        /// Dispose is forwarded only when the wrapped connector implements IDisposable; otherwise
        /// it does nothing.
        /// </summary>
        public void Dispose()
        {
            (this.deviceConnector as IDisposable)?.Dispose();
        }

        public Task<string> ReadErrorAsync()
        {
            return Task.FromResult("");
        }

        public Task<EventBase> ReadEvent(CancellationToken cancellationToken = default)
        {
            return deviceConnector.ReadEvent(cancellationToken);
        }

        public Task WriteAction(ActionBase action, CancellationToken cancellationToken = default)
        {
            return deviceConnector.WriteAction(action, cancellationToken);
        }
    }
}
