/*
 * Starts the SDK in manual mode with DeviceDiscovery pointed at the DeviceConnector program beside
 * the test binaries. The connector is given a free loopback endpoint for a line-based control
 * channel, and the resulting IManualApi is wrapped for tests. Control sends one command per TCP
 * connection and reads one answer line. Show and UntilShows parse that answer, and Until polls any
 * condition until Patience runs out.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;

namespace Fenlario.NET.Sdk.Tests;

/// <summary>The SDK started on the stand-in device connector, with the stand-in's control channel.</summary>
internal sealed class StandInSdk : IDisposable
{
    public static readonly TimeSpan Patience = TimeSpan.FromSeconds(15);

    private StandInSdk(IManualApi api, string controlEndpoint)
    {
        Api = api;
        ControlEndpoint = controlEndpoint;
        // Subscribing in the constructor, before Api.Start, is what lets Log hold the events of
        // startup.
        api.LogEvents.Subscribe(Log.Enqueue);
    }

    public IManualApi Api { get; }
    public string ControlEndpoint { get; }

    /// <summary>Every log event, from the SDK's initialization on.</summary>
    public ConcurrentQueue<LogEvent> Log { get; } = new();

    public static string ConnectorPath => Path.Combine(AppContext.BaseDirectory, "DeviceConnector");

    public static string FreeLoopbackEndpoint()
    {
        // Port 0 lets the OS pick a free port. The listener is stopped right away so the connector
        // can bind that port itself.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var endpoint = listener.LocalEndpoint.ToString()!;
        listener.Stop();
        return endpoint;
    }

    /// <summary>Starts the SDK on the stand-in and waits for the initial scan.</summary>
    public static async Task<StandInSdk> Start(Config? config = null)
    {
        var endpoint = FreeLoopbackEndpoint();
        var sdk = new StandInSdk(Init.InitManualSdk(UsingStandIn(config ?? new Config(), endpoint)), endpoint);
        await sdk.Api.Start();
        // Start returns only after the first InitialScanComplete, so CurrentDevices is filled by
        // the time tests call Device.
        await sdk.Api.InitialScanComplete.FirstAsync().Timeout(Patience);
        return sdk;
    }

    /// <summary>Points the configuration at the stand-in, with its control channel on this endpoint.</summary>
    public static Config UsingStandIn(Config config, string controlEndpoint)
    {
        config.DeviceDiscovery.DeviceConnectorPath = ConnectorPath;
        config.DeviceDiscovery.DeviceConnectorArguments = "--control " + controlEndpoint;
        return config;
    }

    public string Control(string command) => Control(ControlEndpoint, command);

    public static string Control(string endpoint, string command)
    {
        using var client = new TcpClient();
        client.Connect(IPEndPoint.Parse(endpoint));
        using var stream = client.GetStream();
        // AutoFlush sends the line at once. ReadLine then blocks until the answer line arrives, or
        // returns null if the connection closes first, which becomes "".
        new StreamWriter(stream) { AutoFlush = true }.WriteLine(command);
        var answer = new StreamReader(stream).ReadLine() ?? "";
        // Any answer that starts with "error" fails the calling test, with the answer as the
        // message.
        Assert.False(answer.StartsWith("error"), answer);
        return answer;
    }

    /// <summary>What the stand-in shows for a device, as key=value pairs.</summary>
    public Dictionary<string, string> Show(string device) =>
        Control("show " + device).Split(' ').Skip(1).Select(pair => pair.Split('=')).ToDictionary(pair => pair[0], pair => pair[1]);

    /// <summary>
    /// Single throws when no device, or more than one, has this serial.
    /// </summary>
    public IDevice Device(string serial) => Api.CurrentDevices.Single(device => device.SerialNumber == serial);

    public static async Task Until(Func<bool> condition)
    {
        // Polls every 20 ms, and the assertion fails the test once the deadline passes.
        var deadline = DateTime.UtcNow + Patience;
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < deadline, "Timed out waiting for a condition");
            await Task.Delay(20);
        }
    }

    /// <summary>
    /// Each poll opens a new connection and parses the answer again. Show drops the answer's first
    /// word and splits the rest on spaces and '=', so an answer such as "a ring=1 offHook=0" gives
    /// ring→1 and offHook→0. A missing key throws out of the condition.
    /// </summary>
    public Task UntilShows(string device, string key, string value) => Until(() => Show(device)[key] == value);

    public void Dispose() => Api.Dispose();
}
