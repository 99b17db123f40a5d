/*
 * Part of the device-connector stand-in (see Program.cs): the simulated devices. Headset A is on USB; a dongle
 * on USB has headset B linked to it wirelessly; headset B also has its own USB cable, unplugged at start. Every
 * answer is computed from the request and the state kept here: GNP identification and config reads and writes
 * (what nothing answers at an address gets NACK IllegalAddr, what a device doesn't know NACK UnknownSubCmd),
 * the dongle's child attach and detach events, GNP and call locks, HID feature reports, and the LEDs the SDK
 * drives. A headset echoes its off-hook LED as hook-switch input, as a real one does.
 */
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using Fenlario.NET.Sdk.GNP.Serialization;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.GnProtocol.DataTypes;
using HidUsage = Fenlario.NET.Sdk.DeviceConnector.Protocol.Events.HidUsage;

namespace DeviceConnectorStandIn;

/// <summary>A device's GNP endpoint: what it says about itself, and what its LEDs and hook show.</summary>
internal sealed class Endpoint
{
    public string Name = "", Serial = "", Version = "";
    public int Pid;
    public DeviceType Type;
    public byte Variant;
    public bool AnswersExtSn = true;
    public byte PreferredSoftphone;
    public byte[] AvailableSoftphones = [];
    public bool OffHook;
    public readonly Dictionary<string, int> Leds = new() { ["offHook"] = 0, ["ring"] = 0, ["ringer"] = 0, ["mute"] = 0, ["hold"] = 0 };
}

/// <summary>A USB connection to a device, with its HID feature values and the holder of its call lock.</summary>
internal sealed class Transport
{
    public string Id = "";
    public Endpoint Root = new();
    public Address RootAddress = Address.HeadsetViaUsb;
    public bool Plugged, TelephonyFeature;
    public string? CallLock;
    public readonly Dictionary<(int, int), int> Features = new();
}

internal sealed class Simulation
{
    private const int VendorId = 0x0B0E;
    private static readonly Subcommand PreferredSoftphone = Fenlario.NET.Sdk.GnProtocol.Command.Config.GetSubcommand(0x22);

    private readonly object gate = new();
    private readonly Action<EventBase> send;
    private readonly Endpoint headsetA, headsetB, dongle;
    private readonly Dictionary<string, Transport> transports;
    private bool linkUp = true;
    private Address? lastGnpSource;

    public Simulation(Action<EventBase> send)
    {
        this.send = send;
        headsetA = new Endpoint { Name = "Fenlario Sim Headset A", Serial = "SIMA0001", Version = "1.10.2", Pid = 0x0A01, Type = DeviceType.Headset, Variant = 0x11, AvailableSoftphones = [0, 10] };
        headsetB = new Endpoint { Name = "Fenlario Sim Headset B", Serial = "SIMB0002", Version = "2.3.0", Pid = 0x0A03, Type = DeviceType.Headset, Variant = 0x12, AvailableSoftphones = [0, 10, 7] };
        dongle = new Endpoint { Name = "Fenlario Sim Dongle", Serial = "SIMD0003", Version = "3.0.1", Pid = 0x0A02, Type = DeviceType.Dongle, Variant = 0x21, AnswersExtSn = false };
        transports = new Dictionary<string, Transport>
        {
            ["a"] = new() { Id = "usb-a", Root = headsetA, Plugged = true, TelephonyFeature = true },
            ["dongle"] = new() { Id = "usb-dongle", Root = dongle, RootAddress = Address.Base, Plugged = true },
            ["b"] = new() { Id = "usb-b", Root = headsetB }
        };
    }

    public void Start()
    {
        lock (gate)
        {
            send(new EventReady { Version = "2.1.0", Features = new ProtocolFeatureRegistry { Gnp = new object() } });
            Log("Info", "Device connector stand-in started");
            foreach (var transport in transports.Values.Where(t => t.Plugged))
                send(Attach(transport));
            send(new EventDeviceScanComplete());
        }
    }

    public void Log(string level, string message)
    {
        lock (gate)
            send(new EventLog { Level = level, Message = message });
    }

    public void Handle(ActionBase action)
    {
        lock (gate)
        {
            switch (action)
            {
                case ActionRequestGnpLock request:
                    send(new EventResponseGnpLock { Token = request.Token });
                    break;
                case ActionGnpOutput output when Find(output.TransportId) is { Plugged: true } transport:
                    if (Packet.Parse(output.CommandData) is { } packet)
                        HandleGnp(transport, packet);
                    else
                        Log("Warning", "Dropped a GNP packet with a bad length or CRC");
                    break;
                case ActionHidOutput output when Find(output.Id) is { } transport:
                    SetLed(transport, output.UsagePage, output.Usage, output.Value.FirstOrDefault());
                    break;
                case ActionSetHidFeature feature when Find(feature.Id) is { } transport:
                    transport.Features[(feature.UsagePage, feature.Usage)] = feature.Value;
                    break;
                case ActionRequestHidFeature request when Find(request.Id) is { } transport:
                    send(new EventResponseHidFeature { Token = request.Token, Value = transport.Features.GetValueOrDefault((request.UsagePage, request.Usage)) });
                    break;
                case ActionRequestCallLock request when Find(request.TransportId) is { } transport:
                    var granted = transport.CallLock != "other";
                    if (granted)
                        transport.CallLock = "sdk";
                    send(new EventResponseCallLock { TransportId = transport.Id, Granted = granted });
                    break;
                case ActionReleaseCallLock release when Find(release.TransportId) is { } transport:
                    if (transport.CallLock == "sdk")
                        transport.CallLock = null;
                    send(new EventCallLockReleased { TransportId = transport.Id });
                    break;
                case ActionSetSoftphoneInfo info:
                    Log("Info", $"Softphone registered: {info.AppName} ({info.SoftphoneId})");
                    break;
                case ActionUseGnp or ActionReleaseGnpLock:
                    break;
                default:
                    Log("Warning", $"Ignored action {action.Action}");
                    break;
            }
        }
    }

    /// <summary>Carries out one control-channel command and gives its answer.</summary>
    public string Command(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        lock (gate)
        {
            var answer = (words[0], words.Length) switch
            {
                ("show", 1) => string.Join(" | ", transports.Keys.Select(Show)),
                ("show", 2) => Show(words[1]),
                ("plug", 2) => Plug(words[1], true),
                ("unplug", 2) => Plug(words[1], false),
                ("press", 3) => Press(words[1], words[2]),
                ("link", 2) when words[1] is "up" or "down" => Link(words[1] == "up"),
                ("lock", 3) when transports.ContainsKey(words[1]) && words[2] is "other" or "free" =>
                    Done(() => transports[words[1]].CallLock = words[2] == "other" ? "other" : null),
                ("softphones", > 2) when words[1] is "a" or "b" && words.Skip(2).All(n => byte.TryParse(n, out _)) => Done(() =>
                {
                    var headset = transports[words[1]].Root;
                    headset.AvailableSoftphones = words.Skip(2).Select(byte.Parse).ToArray();
                    headset.PreferredSoftphone = headset.AvailableSoftphones[0];
                }),
                ("suspend" or "resume", 1) => Done(() => send(new EventPowerModeChange { PowerMode = words[0] == "suspend" ? PowerMode.Suspend : PowerMode.Resume })),
                ("focus", 2) when words[1] is "on" or "off" => Done(() => send(new EventSoftphoneInFocus { InFocus = words[1] == "on" })),
                ("exit", 1) => Done(() => Environment.Exit(1)),
                _ => "error: unknown command"
            };
            // A command that fails is logged as an error, as the connector logs a request it can't carry out.
            if (answer.StartsWith("error"))
                Log("Error", $"Control: {line.Trim()}: {answer}");
            else
                Log("Info", "Control: " + line.Trim());
            return answer;
        }
    }

    private static string Done(Action action)
    {
        action();
        return "ok";
    }

    private Transport? Find(string id)
    {
        var transport = transports.Values.FirstOrDefault(t => t.Id == id);
        if (transport == null)
            Log("Warning", $"No transport {id}");
        return transport;
    }

    private IEnumerable<Endpoint> HeadsetsOn(Transport transport) =>
        transport.Root == dongle ? (linkUp ? [headsetB] : []) : [transport.Root];

    private Endpoint? EndpointAt(Transport transport, Address address)
    {
        if (address == transport.RootAddress)
            return transport.Root;
        return transport.Root == dongle && linkUp && address == Address.Headset1 ? headsetB : null;
    }

    private void HandleGnp(Transport transport, Packet request)
    {
        lastGnpSource = request.Source;
        var endpoint = EndpointAt(transport, request.Destination);
        if (request.Type == PacketType.Event)
        {
            // A dongle announces its linked headset when the PC announces itself to it.
            if (endpoint == dongle && request.Subcommand == DeviceSubcommand.AttachEvent)
                SendChildEvent(DeviceSubcommand.AttachEvent);
            return;
        }

        var (nack, data) = endpoint == null ? (NackSubcommand.IllegalAddr, null) : Answer(endpoint, request);
        var reply = nack == null
            ? new Packet(request.Source, request.Destination, request.PacketId, PacketType.Reply, request.Subcommand, new Raw(data!))
            : new Packet(request.Source, request.Destination, request.PacketId, PacketType.Nack, nack, PacketData.Empty);
        send(new EventGnpInput { TransportId = transport.Id, CommandData = reply.GetBytes() });
    }

    private (NackSubcommand? nack, byte[]? data) Answer(Endpoint endpoint, Packet request)
    {
        var subcommand = request.Subcommand;
        if (request.Type == PacketType.Get)
        {
            if (subcommand == IdentSubcommand.Type)
                return (null, [2, (byte)endpoint.Type, endpoint.Variant]);
            if (subcommand == IdentSubcommand.SerialNumber)
                return (null, StringSerialization.SerializeLengthPrefixedString(endpoint.Serial));
            if (subcommand == IdentSubcommand.ExtSn && endpoint.AnswersExtSn)
                return request.Data.Length == 1 && request.Data[0] == (byte)request.Destination
                    ? (null, StringSerialization.SerializeLengthPrefixedString(endpoint.Serial))
                    : (NackSubcommand.IllegalParam, null);
            if (subcommand == IdentSubcommand.Pid)
                return (null, UintSerialization.SerializeUint16(endpoint.Pid));
            if (subcommand == IdentSubcommand.DeviceName)
                return (null, StringSerialization.SerializeNullTerminatedString(endpoint.Name));
            if (subcommand == IdentSubcommand.Version)
                return (null, StringSerialization.SerializeLengthPrefixedString(endpoint.Version));
            if (subcommand == IdentSubcommand.AvailableSoftphones && endpoint.Type != DeviceType.Dongle)
                return (null, [(byte)endpoint.AvailableSoftphones.Length, .. endpoint.AvailableSoftphones]);
            if (subcommand == PreferredSoftphone && endpoint.Type != DeviceType.Dongle)
                return (null, [endpoint.PreferredSoftphone]);
        }
        else if (request.Type == PacketType.Set && subcommand == PreferredSoftphone && endpoint.Type != DeviceType.Dongle)
        {
            if (request.Data.Length != 1 || !endpoint.AvailableSoftphones.Contains(request.Data[0]))
                return (NackSubcommand.IllegalParam, null);
            endpoint.PreferredSoftphone = request.Data[0];
            return (null, []);
        }

        return (subcommand.Command == Fenlario.NET.Sdk.GnProtocol.Command.Ident || subcommand.Command == Fenlario.NET.Sdk.GnProtocol.Command.Config
            ? NackSubcommand.UnknownSubCmd
            : NackSubcommand.UnknownCmd, null);
    }

    private void SendChildEvent(DeviceSubcommand subcommand)
    {
        if (!transports["dongle"].Plugged)
            return;
        var packet = new Packet(Address.Pc, Address.Base, PacketId.Unset(), PacketType.Event, subcommand,
            new Raw([(byte)DeviceType.Headset, (byte)Address.Headset1]));
        send(new EventGnpInput { TransportId = transports["dongle"].Id, CommandData = packet.GetBytes() });
    }

    private void SetLed(Transport transport, int usagePage, int usage, byte value)
    {
        var led = (usagePage, usage) switch
        {
            (0xFF40, 0x17) => "offHook",
            (0xFF40, 0x18) => "ring",
            (0xFF40, 0x21) or (0xFF40, 0x09) => "mute",
            (0xFF40, 0x20) => "hold",
            (0xFF30, 0x9E) => "ringer",
            _ => null
        };
        if (led == null)
            return;

        foreach (var headset in HeadsetsOn(transport))
        {
            var changed = headset.Leds[led] != value;
            headset.Leds[led] = value;
            if (led == "offHook" && changed)
            {
                headset.OffHook = value != 0;
                SendInput(headset, 0x20, value);
            }
        }
    }

    private void SendInput(Endpoint headset, int usage, byte value)
    {
        foreach (var transport in transports.Values.Where(t => t.Plugged && HeadsetsOn(t).Contains(headset)))
            send(new EventHidInput { Id = transport.Id, UsagePage = 0xFF30, Usage = usage, Value = [value] });
    }

    private string Press(string key, string button)
    {
        var headset = key switch { "a" => headsetA, "b" => headsetB, _ => null };
        if (headset == null)
            return "error: no headset " + key;

        switch (button)
        {
            case "hook":
                headset.OffHook = !headset.OffHook;
                SendInput(headset, 0x20, (byte)(headset.OffHook ? 1 : 0));
                break;
            case "flash":
                SendInput(headset, 0x21, 1);
                break;
            case "mute":
                SendInput(headset, 0x2F, 1);
                break;
            case "reject":
                SendInput(headset, 0xFFFD, 1);
                break;
            default:
                return "error: no button " + button;
        }

        return "ok";
    }

    private string Plug(string key, bool plug)
    {
        if (!transports.TryGetValue(key, out var transport))
            return "error: no device " + key;
        if (transport.Plugged == plug)
            return $"error: {key} is already {(plug ? "plugged in" : "unplugged")}";

        transport.Plugged = plug;
        transport.CallLock = null;
        send(plug ? Attach(transport) : new EventDetach { Id = transport.Id });
        ResetUnreachableHeadsets();
        return "ok";
    }

    /// <summary>A headset that has lost its last connection is idle when it comes back: LEDs off, on-hook.</summary>
    private void ResetUnreachableHeadsets()
    {
        foreach (var headset in new[] { headsetA, headsetB }.Where(h => !transports.Values.Any(t => t.Plugged && HeadsetsOn(t).Contains(h))))
        {
            headset.OffHook = false;
            foreach (var led in headset.Leds.Keys.ToList())
                headset.Leds[led] = 0;
        }
    }

    private string Link(bool up)
    {
        if (linkUp != up)
        {
            linkUp = up;
            SendChildEvent(up ? DeviceSubcommand.AttachEvent : DeviceSubcommand.DetachEvent);
            ResetUnreachableHeadsets();
        }

        return "ok";
    }

    private string Show(string key)
    {
        if (!transports.TryGetValue(key, out var own))
            return "error: no device " + key;

        var endpoint = own.Root;
        var reaching = transports.Values.Where(t => t.Plugged && (t.Root == endpoint || HeadsetsOn(t).Contains(endpoint))).ToList();
        var callLock = string.Join(",", reaching.Select(t => t.CallLock ?? "none").Distinct());
        var state = $"{key}: serial={endpoint.Serial} connected={(reaching.Count > 0 ? 1 : 0)} callLock={(callLock == "" ? "none" : callLock)}";
        if (endpoint == dongle)
            return state + $" link={(linkUp ? "up" : "down")}";

        return state + $" hook={(endpoint.OffHook ? "off" : "on")} " +
               string.Join(" ", endpoint.Leds.Select(led => $"{led.Key}={led.Value}")) +
               $" softphone={endpoint.PreferredSoftphone} gnpSource={(lastGnpSource == null ? "none" : $"0x{lastGnpSource.Id:X2}")}";
    }

    private static EventAttach Attach(Transport transport)
    {
        var usages = new List<HidUsage>
        {
            Usage(0xFF30, 0x20, ReportType.Input),
            Usage(0xFF30, 0x21, ReportType.Input, HidValueType.Relative),
            Usage(0xFF30, 0x24, ReportType.Input, HidValueType.Relative),
            Usage(0xFF30, 0x2F, ReportType.Input, HidValueType.Relative),
            Usage(0xFF30, 0xFFFD, ReportType.Input, HidValueType.Relative),
            Usage(0xFF30, 0x9E, ReportType.Output),
            Usage(0xFF40, 0x17, ReportType.Output),
            Usage(0xFF40, 0x18, ReportType.Output),
            Usage(0xFF40, 0x20, ReportType.Output),
            Usage(0xFF40, 0x21, ReportType.Output)
        };
        if (transport.TelephonyFeature)
            usages.Add(Usage(0xFF30, 0xFFFF, ReportType.Feature));

        return new EventAttach
        {
            TransportId = transport.Id,
            Vid = VendorId,
            Pid = transport.Root.Pid,
            Name = transport.Root.Name,
            SerialNumber = transport.Root.Serial,
            Descriptor = usages,
            Connection = new ConnectionInfo { Type = Fenlario.NET.Sdk.DeviceConnector.Protocol.Events.ConnectionType.Usb },
            Features = new ProtocolFeatureRegistry { Gnp = new object() }
        };
    }

    private static HidUsage Usage(int usagePage, int usage, ReportType type, HidValueType valueType = HidValueType.Absolute) =>
        new() { UsagePage = usagePage, Usage = usage, ReportType = type, HidValueType = valueType, ReportSize = 1 };
}
