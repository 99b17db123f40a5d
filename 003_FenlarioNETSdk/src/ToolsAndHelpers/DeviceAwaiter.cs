/*
 * Resolves with the first device that matches a predicate, whether that device is already present
 * or is added later.
 */
namespace Fenlario.NET.Sdk.ToolsAndHelpers;

using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Core.Types;

/// <summary>
/// An Awaiter for Device.
/// </summary>
public class DeviceAwaiter : IDeviceAwaiter
{
    private readonly IApi api;

    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceAwaiter" /> class.
    /// </summary>
    public DeviceAwaiter(IApi api)
    {
        this.api = api;
    }

    /// <inheritdoc/>
    public async Task<IDevice> WaitFor(Func<IDevice, bool> predicate)
    {
        IObservable<IDevice> deviceAdded = this.api.DeviceAdded.FirstAsync(predicate);
        IDevice? device = this.api.CurrentDevices.FirstOrDefault(predicate);

        // A current match is returned at once. Otherwise the added-devices stream is subscribed on
        // await and waits with no timeout; it throws if the stream completes without a match.
        return device ?? await deviceAdded;
    }
}
