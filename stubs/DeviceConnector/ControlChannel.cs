/*
 * Part of the device-connector stand-in (see Program.cs): the control channel, a line-based TCP server on the
 * loopback endpoint given with --control. Each line is a command for the simulated devices; each gets one line
 * back ("ok", "error: ..." or what was asked for). Commands:
 *   show [a|b|dongle]                   what a device shows (LEDs, hook, call lock), or all of them
 *   plug|unplug a|b|dongle              a: headset A's USB cable, b: headset B's own USB cable, dongle: the dongle
 *   press a|b hook|mute|flash|reject    a button on a headset (hook toggles between off-hook and on-hook)
 *   link up|down                        the dongle's wireless link to headset B
 *   lock a|b|dongle other|free          another application takes or frees the call lock of that transport
 *   softphones a|b <n> [<n>...]         the softphones a headset offers (numbers as in GNP); it prefers the first
 *   suspend | resume                    the PC's power mode
 *   focus on|off                        whether the softphone is in focus
 *   exit                                the connector dies
 */
using System.Net;
using System.Net.Sockets;

namespace DeviceConnectorStandIn;

internal static class ControlChannel
{
    public static void Start(IPEndPoint endpoint, Simulation simulation)
    {
        var listener = new TcpListener(endpoint);
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                _ = Serve(client, simulation);
            }
        });
    }

    private static async Task Serve(TcpClient client, Simulation simulation)
    {
        using (client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream);
            var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
            while (await reader.ReadLineAsync() is { } line)
            {
                if (!string.IsNullOrWhiteSpace(line))
                    await writer.WriteLineAsync(simulation.Command(line));
            }
        }
    }
}
