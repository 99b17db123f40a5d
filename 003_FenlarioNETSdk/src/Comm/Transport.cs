/*
 * Bridges the SDK and the device connector process. Start launches the connector and background
 * loops: one reads its events into a Subject and one drains a queue of outgoing actions into it,
 * plus an optional stderr logger. Callers may queue actions with WriteAction at any time, but they
 * are only sent once Start has run. A read, processing or write failure is logged, raises
 * FatalError and faults the event stream, unless Dispose has already begun cancelling.
 */
using System;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.DeviceConnection;
using Fenlario.NET.Sdk.DeviceConnector.Protocol;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Comm;

internal class Transport : ITransport
{
    public event EventHandler FatalError;
    public IObservable<EventBase> DeviceConnectorEvents => events;

    private readonly ILogger logger;
    private readonly IDeviceConnectorFactory deviceConnectorFactory;
    private readonly Subject<EventBase> events = new();
    /// <summary>
    /// Unbounded queue decoupling callers from the connector's async writes; its TryWrite fails
    /// only once the writer has been completed.
    /// </summary>
    private readonly Channel<ActionBase> toDeviceConnector = Channel.CreateUnbounded<ActionBase>();
    private IDeviceConnectorProcess deviceConnector;
    private CancellationTokenSource transportCancellation;

    public Transport(ILogger logger, IDeviceConnectorFactory deviceConnectorFactory)
    {
        this.logger = logger;
        this.deviceConnectorFactory = deviceConnectorFactory;
    }

    public async Task Start()
    {
        try
        {
            this.deviceConnector = this.deviceConnectorFactory.Create();
            await this.deviceConnector.Start();
            // The token is created only after the connector has started, so a failed start leaves
            // IsStopping false and no loops running.
            this.transportCancellation = new CancellationTokenSource();
            BackgroundTaskFactory.Start(this.EmitEventsFromDeviceConnector, this.transportCancellation.Token);
            BackgroundTaskFactory.Start(this.SendActionsToDeviceConnector, this.transportCancellation.Token);
            if (this.deviceConnector.HasErrorLog)
                BackgroundTaskFactory.Start(this.StdErrLogger, this.transportCancellation.Token);
        }
        catch (FenlarioException ex)
        {
            // Only FenlarioException is logged here before being rethrown; other exceptions
            // propagate unlogged.
            this.logger.WriteException(ex, StackLayer.NetLib);
            throw;
        }
    }

    public void WriteAction(ActionBase action)
    {
        if (!toDeviceConnector.Writer.TryWrite(action))
            throw new UnexpectedException("Could not pass the '" + action.Action + "' to the device transport layer.");
    }

    /// <summary>
    /// False before Start, since no token exists yet; true once Dispose cancels.
    /// </summary>
    private bool IsStopping => this.transportCancellation is not null && transportCancellation.IsCancellationRequested;

    private async Task EmitEventsFromDeviceConnector()
    {
        while (!IsStopping)
        {
            // A null event means the read failed and was already reported, so the loop ends; a
            // processing failure ends it likewise.
            var evt = await TryReadNextEvent();
            if (evt == null)
                return;
            if (!TryProcessNextEvent(evt))
                return;
        }
    }

    private async Task<EventBase> TryReadNextEvent()
    {
        try
        {
            return await deviceConnector.ReadEvent();
        }
        catch (MissingMessageTagException ex)
        {
            OnFatalError("Invalid event received from the device connector: " + ex.JsonString);
        }
        catch (OtherEndClosedStreamException ex)
        {
            OnFatalError("The Fenlario Device Connector closed the connection", ex);
        }
        catch (Exception ex)
        {
            OnFatalError("An unexpected error caused the connection to the Fenlario Device Connector to terminate", ex);
        }

        return default;
    }

    private bool TryProcessNextEvent(EventBase evt)
    {
        try
        {
            if (evt is EventUnknown)
            {
                logger.Write("Received an unknown event type: " + evt.Event, LogLevel.Warning);
            }
            else
            {
                // Subject observers run synchronously inside OnNext, so an exception thrown by any
                // subscriber lands in the catch below and is treated as fatal.
                events.OnNext(evt);
            }

            return true;
        }
        catch (Exception ex)
        {
            OnFatalError($"An unexpected error while processing a {evt.Event} Fenlario Device Connector event cause the SDK to terminate", ex);
        }

        return false;
    }

    private void OnFatalError(string errorMessage, Exception ex = null)
    {
        // Errors caused by shutdown, such as the cancelled read in the action loop, are dropped
        // here.
        if (IsStopping)
            return;
        var error = $"{errorMessage}: {ex}";
        this.logger.Write(error, LogLevel.Error);
        this.FatalError?.Invoke(this, EventArgs.Empty);
        var exception = ex is null
            ? new DeviceConnectorException(errorMessage)
            : new DeviceConnectorException(errorMessage, ex);
        // Faulting the Subject ends every subscriber's stream; a later OnError from the other
        // loop, or OnCompleted in Dispose, has no effect on an already-stopped Subject.
        this.events.OnError(exception);
    }

    private async Task SendActionsToDeviceConnector()
    {
        try
        {
            while (!IsStopping)
            {
                // On cancellation ReadAsync throws; OnFatalError then ignores it because
                // IsStopping is true.
                var action = await this.toDeviceConnector.Reader.ReadAsync(transportCancellation.Token);
                await this.deviceConnector.WriteAction(action);
            }
        }
        catch (Exception ex)
        {
            OnFatalError("An unexpected error caused the connection to the Fenlario Device Connector to terminate", ex);
        }
    }

    private async Task StdErrLogger()
    {
        // Failures in this loop are only logged and never fault the event stream.
        var logLevel = this.deviceConnector.StdErrIsDebug ? LogLevel.Debug : LogLevel.Error;
        try
        {
            while (!IsStopping)
            {
                var stdErrLine = await this.deviceConnector.ReadErrorAsync();
                if (!string.IsNullOrEmpty(stdErrLine))
                    logger.Write(stdErrLine, logLevel, StackLayer.NativeConsole);
            }
        }
        catch (Exception ex)
        {
            logger.Write(ex.ToString(), LogLevel.Error);
        }
    }

    public void Dispose()
    {
        // Cancelling first makes IsStopping true before the connector is disposed, so errors the
        // loops hit from the closed connector are not reported as fatal.
        this.transportCancellation?.Cancel();
        this.transportCancellation?.Dispose();
        this.deviceConnector?.Dispose();
        this.events.OnCompleted();
    }
}
