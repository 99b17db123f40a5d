/*
 * Wraps a transport so its traffic is logged to a file. The constructor starts a fresh log and
 * subscribes to the inner event stream. Each action is logged just before it is passed on, and
 * every other member forwards to the inner transport.
 */
using System.Globalization;
using Fenlario.NET.Sdk.Configuration;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.DeviceConnector.Protocol;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Comm;

/// <summary>
/// Writes every action sent to and every event received from the device connector to the transport log,
/// a line each ("&lt;-" for events, "-&gt;" for actions), then passes them on.
/// </summary>
internal class LoggingTransport : ITransport
{
    private readonly ITransport inner;
    private readonly ILogger logger;
    private readonly IFileSystem fileSystem;
    private readonly string logPath;
    private readonly IDisposable eventLogging;
    private readonly object fileLock = new();

    public LoggingTransport(TransportLoggingConfiguration configuration, ITransport inner, ILogger logger, IFileSystem fileSystem)
    {
        this.inner = inner;
        this.logger = logger;
        this.fileSystem = fileSystem;
        logPath = fileSystem.GetPathRelativeToAssembly(configuration.LogPath);
        // Any log left by an earlier run is removed, so the file holds only this instance's
        // traffic.
        fileSystem.DeleteIfExists(logPath);
        // The empty error handler keeps an error on the event stream from being rethrown through
        // this subscription.
        eventLogging = inner.DeviceConnectorEvents.Subscribe(evt => Append("<- ", evt), _ => { });
    }

    public event EventHandler FatalError
    {
        add => inner.FatalError += value;
        remove => inner.FatalError -= value;
    }

    public IObservable<EventBase> DeviceConnectorEvents => inner.DeviceConnectorEvents;

    public Task Start() => inner.Start();

    public void WriteAction(ActionBase action)
    {
        // The action is logged before it is sent, so it shows in the log even if sending throws.
        Append("-> ", action);
        inner.WriteAction(action);
    }

    private void Append(string direction, object message)
    {
        try
        {
            var line = DateTimeOffset.Now.ToString("O", CultureInfo.InvariantCulture) + " " + direction + ProtocolSerializer.Serialize(message) + Environment.NewLine;
            // The lock keeps appends made through this instance from overlapping.
            lock (fileLock)
                fileSystem.AppendAllText(logPath, line);
        }
        catch (Exception ex)
        {
            // Any failure, in serializing or in writing, becomes a warning, so logging never stops
            // an action or an event.
            logger.Write("Could not write the transport log: " + ex.Message, LogLevel.Warning);
        }
    }

    public void Dispose()
    {
        // The subscription is dropped first, so no event is appended while the inner transport
        // shuts down.
        eventLogging.Dispose();
        inner.Dispose();
    }
}
