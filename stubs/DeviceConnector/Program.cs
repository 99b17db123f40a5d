/*
 * Stand-in for the native device connector process that the SDK starts. The real one talks to USB and
 * Bluetooth headsets, which this machine doesn't have. This one speaks the SDK's own protocol on
 * stdin/stdout, reusing the SDK's Protocol and GnProtocol types, and simulates the devices in Simulation.cs.
 * Arguments: --control <ip:port> opens the control channel (ControlChannel.cs) on that loopback endpoint.
 * Other arguments (such as --enable-classic-bt) are accepted and ignored. It ends when stdin ends.
 */
using System.Net;
using System.Text.Json;
using DeviceConnectorStandIn;
using Fenlario.NET.Sdk.DeviceConnector.Protocol;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Port;

var port = new StreamProtocolPort<ActionBase, EventBase>(Console.In, Console.Out);
var simulation = new Simulation(evt => port.Write(evt, default).GetAwaiter().GetResult());

var control = Array.IndexOf(args, "--control");
if (control >= 0 && control + 1 < args.Length)
    ControlChannel.Start(IPEndPoint.Parse(args[control + 1]), simulation);

simulation.Start();
while (true)
{
    try
    {
        simulation.Handle(await port.Read(default));
    }
    catch (OtherEndClosedStreamException)
    {
        return;
    }
    catch (Exception ex) when (ex is JsonException or MissingMessageTagException)
    {
        simulation.Log("Warning", "Unreadable action: " + ex.Message);
    }
}
