/*
 * Checks SDK startup through the manual path of StandInSdk.Start and the automatic path of
 * Init.InitSdk. It also checks that an invalid partner key is warned about but accepted, that
 * ConfigValidator refuses bad ids and names, and that a connector failure becomes FatalError in
 * two ways. The fatal paths are observed by completing a TaskCompletionSource from the FatalError
 * handler and waiting on it with Patience.
 */
using System.Reactive.Linq;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using NuGet.Versioning;

namespace Fenlario.NET.Sdk.Tests;

public class StartTests
{
    [Fact]
    public async Task ManualStartReportsReadinessAndVersions()
    {
        using var sdk = await StandInSdk.Start();

        var ready = await sdk.Api.ReadyEvents.FirstAsync().Timeout(StandInSdk.Patience);
        // The version in the first ready event and the one GetDeviceConnectorVersion returns must
        // both be 2.1.0.
        Assert.Equal("2.1.0", ready.Version);
        Assert.False(ready.FenlarioDirectInstalled);
        Assert.Equal(new SemanticVersion(2, 1, 0), await sdk.Api.GetDeviceConnectorVersion());
        var assemblyVersion = typeof(Init).Assembly.GetName().Version!;
        Assert.Equal(new SemanticVersion(assemblyVersion.Major, assemblyVersion.Minor, assemblyVersion.Build), sdk.Api.GetSdkVersion());
    }

    [Fact]
    public async Task InitSdkStartsTheSdkItself()
    {
        var api = Init.InitSdk(StandInSdk.UsingStandIn(new Config(), StandInSdk.FreeLoopbackEndpoint()));
        // The cast lets the using dispose the api when the test ends.
        using var _ = (IDisposable)api;

        // There is no Start call here; the scan must complete because InitSdk started the SDK
        // itself.
        await api.InitialScanComplete.FirstAsync().Timeout(StandInSdk.Patience);

        Assert.Contains(api.CurrentDevices, device => device.SerialNumber == "SIMA0001");
    }

    [Fact]
    public async Task InvalidPartnerKeyIsWarnedAboutAndTheSdkStillStarts()
    {
        // Only the warning is checked; the devices must still appear as if the key were valid.
        using var sdk = await StandInSdk.Start(new Config("0000-no-key", "x", "-no name"));

        Assert.Contains(sdk.Log, log => log.Level == LogLevel.Warning && log.Message.StartsWith("Invalid PartnerKey."));
        Assert.Contains(sdk.Api.CurrentDevices, device => device.SerialNumber == "SIMA0001");
    }

    [Fact]
    public void InvalidAppIdAndAppNameAreRefused()
    {
        var validator = new ConfigValidator(NullLogger.Instance);

        // Refused: an id of "x", an id containing a space, and a name starting with a dash.
        // Accepted below: dash and underscore in an id, and spaces and '&' in a name.
        Assert.Throws<InitException>(() => validator.ValidateAppId("x"));
        Assert.Throws<InitException>(() => validator.ValidateAppId("no spaces"));
        Assert.Throws<InitException>(() => validator.ValidateAppName("-starts with a dash"));
        validator.ValidateAppId("my-app_1");
        validator.ValidateAppName("My App & Co");
    }

    [Fact]
    public async Task ConnectorLogReachesLogEventsAndItsDeathIsFatal()
    {
        using var sdk = await StandInSdk.Start();
        var fatal = new TaskCompletionSource();
        // TrySetResult lets FatalError be raised more than once without throwing.
        sdk.Api.FatalError += (_, _) => fatal.TrySetResult();

        // The connector's own output reaches LogEvents at the NativeConsole layer.
        Assert.Contains(sdk.Log, log => log.Layer == StackLayer.NativeConsole && log.Message == "Device connector stand-in started");
        try
        {
            // "exit" makes the connector quit, and its death must raise FatalError.
            sdk.Control("exit");
        }
        catch (IOException)
        {
            // the connector may be gone before it answers
        }

        await fatal.Task.WaitAsync(StandInSdk.Patience);
    }

    [Fact]
    public async Task ConnectorLineWithoutTagIsFatal()
    {
        var config = new Config();
        // The shell prints "{}" and then sleeps, so the process stays alive and the fatal error
        // can only come from that untagged line.
        config.DeviceDiscovery.DeviceConnectorPath = "/bin/sh";
        config.DeviceDiscovery.DeviceConnectorArguments = "-c \"echo {}; exec sleep 30\"";
        using var api = Init.InitManualSdk(config);
        var fatal = new TaskCompletionSource();
        api.FatalError += (_, _) => fatal.TrySetResult();
        var log = new List<LogEvent>();
        api.LogEvents.Subscribe(log.Add);

        // Start is not awaited, since startup may never finish with this connector.
        _ = api.Start();

        await fatal.Task.WaitAsync(StandInSdk.Patience);
        Assert.Contains(log, entry => entry.Level == LogLevel.Error && entry.Message.StartsWith("Invalid event received from the device connector: {}"));
    }
}
