using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using FenlarioCallsLibrary;
using static FenlarioCallsLibrary.FenlarioCalls;

namespace FenlarioCallsLibrary.Tests;

[CollectionDefinition(nameof(StandInHost))]
public class StandInHostCollection : ICollectionFixture<StandInHost>
{
}

/// <summary>
/// The host's side of FenlarioCalls, started once (FenlarioCalls keeps static state): the four callbacks record what
/// they get, and fenlario.config.json beside the SDK assembly points the SDK at the stand-in device connector.
/// </summary>
public sealed class StandInHost : IDisposable
{
    public static readonly TimeSpan Patience = TimeSpan.FromSeconds(15);
    private readonly string configFile = Path.Combine(AppContext.BaseDirectory, "fenlario.config.json");

    public StandInHost()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        ControlEndpoint = listener.LocalEndpoint.ToString()!;
        listener.Stop();
        File.WriteAllText(configFile,
            $$"""{ "deviceConnector": { "path": "{{Path.Combine(AppContext.BaseDirectory, "DeviceConnector")}}", "arguments": "--control {{ControlEndpoint}}" } }""");

        fenlario_event_device_attached_callback = (_, device) =>
        {
            Attached.Enqueue(device);
            OnAttached?.Invoke(device);
        };
        fenlario_event_device_removed_callback = (_, id) => Removed.Enqueue(id);
        fenlario_event_button_data_translated_callback = (id, input) => Buttons.Enqueue((id, input.translatedInData, input.buttonInData));
        fenlario_log_callback = (_, message) => Log.Enqueue(message);

        InitFenlario("");
        Until(() => Attached.Count >= 2).Wait();
    }

    public string ControlEndpoint { get; }
    public ConcurrentQueue<DeviceInfo> Attached { get; } = new();
    public ConcurrentQueue<int> Removed { get; } = new();
    public ConcurrentQueue<(int id, FenlarioCallsLibrary_HidInput input, bool value)> Buttons { get; } = new();
    public ConcurrentQueue<string> Log { get; } = new();

    /// <summary>Called from the attached callback, as a host would react to it.</summary>
    public Action<DeviceInfo>? OnAttached { get; set; }

    /// <summary>The id the host was last given for a headset.</summary>
    public int IdOf(string name) => Attached.Last(device => device.deviceName == name).deviceId;

    public string Control(string command)
    {
        using var client = new TcpClient();
        client.Connect(IPEndPoint.Parse(ControlEndpoint));
        using var stream = client.GetStream();
        new StreamWriter(stream) { AutoFlush = true }.WriteLine(command);
        return new StreamReader(stream).ReadLine() ?? "";
    }

    public string Shows(string device, string key) =>
        Control("show " + device).Split(' ').Select(pair => pair.Split('=')).Single(pair => pair[0] == key)[1];

    public Task UntilShows(string device, string key, string value) => Until(() => Shows(device, key) == value);

    /// <summary>
    /// Waits until the button events that came after the first <paramref name="seen"/> hold these in this order. FenlarioCalls
    /// updates the state its commands read just after the callback returns, so this waits a moment more.
    /// </summary>
    public async Task UntilButtons(int seen, params (int id, FenlarioCallsLibrary_HidInput input, bool value)[] expected)
    {
        await Until(() =>
        {
            var next = 0;
            foreach (var button in Buttons.Skip(seen))
                if (next < expected.Length && button == expected[next])
                    next++;
            return next == expected.Length;
        });
        await Task.Delay(50);
    }

    public static async Task Until(Func<bool> condition)
    {
        var deadline = DateTime.UtcNow + Patience;
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < deadline, "Timed out waiting for a condition");
            await Task.Delay(20);
        }
    }

    public void Dispose() => File.Delete(configFile);
}
