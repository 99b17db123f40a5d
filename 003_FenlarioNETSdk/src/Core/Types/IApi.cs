using System.Reactive;
using NuGet.Versioning;

namespace Fenlario.NET.Sdk.Core.Types;

/// <summary>The SDK: the device connector's readiness, the devices it finds, the log and the versions.</summary>
public interface IApi
{
    Config Config { get; }
    IObservable<EventReady> ReadyEvents { get; }
    IObservable<IDevice> DeviceAdded { get; }
    IObservable<IDevice> DeviceRemoved { get; }
    IObservable<List<IDevice>> DeviceList { get; }
    List<IDevice> CurrentDevices { get; }
    IObservable<Unit> InitialScanComplete { get; }
    IObservable<LogEvent> LogEvents { get; }
    event EventHandler FatalError;
    SemanticVersion GetSdkVersion();
    Task<SemanticVersion> GetDeviceConnectorVersion();
}
