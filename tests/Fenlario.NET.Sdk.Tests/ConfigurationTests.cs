/*
 * Checks that fenlario.config.json, written beside the test assembly, is picked up by an SDK
 * started with a plain Config. The file chooses the device connector and its control endpoint,
 * turns on transport logging to a given file, and sets the GNP source address. The connector's own
 * report and the log lines confirm all three settings.
 */
using System.Reactive.Linq;
using Fenlario.NET.Sdk.Core;

namespace Fenlario.NET.Sdk.Tests;

[CollectionDefinition(nameof(ConfigFile), DisableParallelization = true)]
public class ConfigFile
{
}

/// <summary>fenlario.config.json beside the SDK assembly applies to every SDK started meanwhile: these run alone.</summary>
[Collection(nameof(ConfigFile))]
public class ConfigurationTests
{
    [Fact]
    public async Task ConfigFileNamesTheConnectorTheTransportLogAndTheGnpSource()
    {
        // A fresh loopback endpoint is handed to the connector as an argument, so the test can
        // query it with Control without a StandInSdk session.
        var endpoint = StandInSdk.FreeLoopbackEndpoint();
        var configFile = Path.Combine(AppContext.BaseDirectory, "fenlario.config.json");
        var transportLog = Path.Combine(Path.GetTempPath(), $"transport-{Guid.NewGuid()}.log");
        File.WriteAllText(configFile, $$"""
            {
              "deviceConnector": { "path": "{{StandInSdk.ConnectorPath}}", "arguments": "--control {{endpoint}}" },
              "transportLogging": { "enabled": true, "logPath": "{{transportLog}}" },
              "gnp": { "sourceAddress": "0x09" }
            }
            """);
        try
        {
            using var api = Init.InitManualSdk(new Config());
            await api.Start();
            await api.InitialScanComplete.FirstAsync().Timeout(StandInSdk.Patience);

            Assert.Contains(api.CurrentDevices, device => device.SerialNumber == "SIMA0001");
            Assert.EndsWith("gnpSource=0x09", StandInSdk.Control(endpoint, "show a"));
            var lines = File.ReadAllLines(transportLog);
            // In the log, " <- {" marks JSON read from the connector and " -> {" marks JSON sent
            // to it.
            Assert.Contains(lines, line => line.Contains(" <- {") && line.Contains("\"event\":\"ready\""));
            Assert.Contains(lines, line => line.Contains(" -> {") && line.Contains("\"action\":\"gnpOutput\""));
        }
        finally
        {
            // Both files are deleted even when an assertion fails, so SDKs started later do not
            // pick up this configuration.
            File.Delete(configFile);
            File.Delete(transportLog);
        }
    }
}
