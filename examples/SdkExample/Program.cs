/*
 * SDK example. Starts the SDK, which starts the stand-in device connector named in fenlario.config.json, prints
 * the log and the headsets as they are added and removed, and drives one call on the first headset: it rings, is
 * answered on the headset, muted, held, resumed and ended. The headset is answered with a hook press sent through
 * the stand-in's control channel, whose endpoint is the first argument; what the headset shows is printed after
 * each step. It then keeps listing devices until Enter.
 */
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.Modules.EasyCallControl;

if (args.Length != 1)
{
    Console.Error.WriteLine("Usage: SdkExample <control endpoint of the stand-in, as in fenlario.config.json>");
    return 2;
}

var api = Init.InitManualSdk(new Config());
api.LogEvents.Where(log => log.Level <= LogLevel.Info).Subscribe(log => Console.WriteLine($"log: {log.Level} {log.Layer}: {log.Message.Split('\n')[0]}"));
api.DeviceAdded.Subscribe(device => Console.WriteLine($"added: {device.Name}, serial {device.SerialNumber}, {device.Type}, " +
    $"vid 0x{device.VendorId:X4} pid 0x{device.ProductId:X4}, connections: {string.Join(", ", device.CurrentConnections.Select(c => c.Type))}"));
api.DeviceRemoved.Subscribe(device => Console.WriteLine($"removed: {device.Name}, serial {device.SerialNumber}"));

await api.Start();
Console.WriteLine($"SDK {api.GetSdkVersion()}, device connector {await api.GetDeviceConnectorVersion()}");
await api.InitialScanComplete.FirstAsync();

var factory = new EasyCallControlFactory(api);
var headset = api.CurrentDevices.FirstOrDefault(factory.SupportsEasyCallControl);
if (headset != null)
{
    Console.WriteLine($"call on {headset.Name}:");
    var call = await factory.CreateMultiCallControl(headset);
    call.RingState.Subscribe(ringing => Console.WriteLine($"  ringing: {ringing}"));
    call.OngoingCalls.Subscribe(calls => Console.WriteLine($"  ongoing calls: {calls}"));
    call.MuteState.Subscribe(mute => Console.WriteLine($"  mute: {mute}"));
    call.HoldState.Subscribe(hold => Console.WriteLine($"  hold: {hold}"));

    var answered = call.SignalIncomingCall(30000);
    await call.RingState.FirstAsync(ringing => ringing);
    await ShowHeadset();
    Console.WriteLine($"  pressing hook on the headset: {Control("press a hook")}");
    Console.WriteLine(await answered ? "  answered on the headset" : "  not answered");
    await ShowHeadset();
    await call.Mute();
    await ShowHeadset();
    await call.Hold();
    await ShowHeadset();
    await call.Resume();
    await call.EndCall();
    await ShowHeadset();
    await call.Teardown();
}

Console.WriteLine("Unplug and plug devices through the control channel; press Enter to quit.");
Console.ReadLine();
api.Dispose();
return 0;

async Task ShowHeadset()
{
    await Task.Delay(100); // the headset takes the change a moment after the SDK sends it
    Console.WriteLine($"  headset shows {Control("show a")}");
}

string Control(string command)
{
    using var client = new TcpClient();
    client.Connect(IPEndPoint.Parse(args[0]));
    using var stream = client.GetStream();
    new StreamWriter(stream) { AutoFlush = true }.WriteLine(command);
    return new StreamReader(stream).ReadLine() ?? "";
}
