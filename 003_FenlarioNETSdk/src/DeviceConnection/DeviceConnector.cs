/*
 * Runs the device connector as a child process and exchanges protocol events and actions with it
 * over the process's standard streams. Its standard error is exposed as a line-by-line error log.
 * Start must be called before ReadEvent, WriteAction or ReadErrorAsync, because it launches the
 * process and only then builds the stream port and captures the error reader. Dispose kills and
 * releases the process.
 */
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Port;
using Fenlario.NET.Sdk.DeviceConnector.Protocol;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.IO;


namespace Fenlario.NET.Sdk.DeviceConnection
{

    internal class DeviceConnector : IDeviceConnectorProcess
    {
        private readonly Process deviceConnectorProcess;
        /// <summary>
        /// Null until Start runs; ReadEvent and WriteAction use null-conditional access, so before
        /// Start they return null instead of a task.
        /// </summary>
        private  StreamProtocolPort<EventBase, ActionBase> port;
        private StreamReader stdErr;

        public DeviceConnector(Process deviceConnectorProcess, bool stdErrIsDebug) {
            this.deviceConnectorProcess = deviceConnectorProcess;
            this.StdErrIsDebug = stdErrIsDebug;
        }

        public Task Start() {
            // The port and error reader are created only after the process starts, because the
            // redirected streams are available only once it is running.
            deviceConnectorProcess.Start();
            port = new StreamSdkEndPort(deviceConnectorProcess);
            stdErr = deviceConnectorProcess.StandardError;

            return Task.CompletedTask;
        }
         
        public bool HasErrorLog => true;
        public bool StdErrIsDebug { get; }

        public Task<EventBase> ReadEvent(CancellationToken cancellationToken = default) {
            return port?.Read(cancellationToken);                        
        }

        public Task WriteAction(ActionBase action, CancellationToken cancellationToken = default) {
            return port?.Write(action, cancellationToken);
        }

        public async Task<string> ReadErrorAsync()
        {            
            // ReadLineAsync yields null at end of stream, and that is mapped to an empty string,
            // so callers see "" both for an empty line and after the process closes its error
            // output.
            var line = await stdErr?.ReadLineAsync();
            return line ?? String.Empty;
        }

        public void Dispose() {
            // Kill throws InvalidOperationException when the process was never started or has
            // already exited; that exception is swallowed so that the Process object is still
            // released.
            try
            {
                deviceConnectorProcess.Kill();
            }
            catch (InvalidOperationException)
            {
                // Never started, or already exited: there is nothing to kill.
            }
            deviceConnectorProcess.Dispose();            
        }
    }
}
