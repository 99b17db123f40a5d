using Fenlario.NET.Sdk.GNP;
using System.Linq;

namespace Fenlario.NET.Sdk.Core.Types;

public static class IDeviceExtensions
{
    public static bool IsDongle(this IDevice device)
    {
        return device.Type == DeviceType.Dongle;
    }
    
    internal static bool SupportsGnp(this IDevice device)
    {
        return device.TryGetChannel<IGnpCommunicationChannel>(out _);
    }
    
    /// <summary>
    /// Convenience method for getting a specific channel type from the connections of a device.
    /// </summary>
    /// <typeparam name="T">The requested channel type.</typeparam>
    /// <returns>The requested channel or throws an UnsupportedCommunicationChannelException</returns>
    public static T GetChannel<T> (this IDevice device)
        where T : class, ICommunicationChannel
    {
        if (device.TryGetChannel<T>(out var channel))
            return channel;
        throw new UnsupportedCommunicationChannelException(typeof(T));
    }
    
    public static bool TryGetChannel<T>(this IDevice device, out T channel)
        where T : class, ICommunicationChannel
    {
        if (device is null)
            throw new ArgumentNullException(nameof(device));

        channel =
            device.CurrentConnections
                .OrderBy(c => c.ParentConnection != null)
                .SelectChannel<T>()
                .FirstOrDefault();

        return channel is not null;
    }
    
    /// <summary>
    /// Convenience method for getting the <see cref="IGnpCommunicationChannel"/> from a device object.
    /// </summary>
    /// <returns>true if the device supports GNP communication</returns>
    public static bool TryGetGnpChannel(this IDevice device, out IGnpCommunicationChannel gnpChannel)
    {
        return device.TryGetChannel(out gnpChannel);
    }
    
    public static IDefaultGnpChannel GetDefaultGnpChannel(this IDevice device)
    {
        return new DefaultDeviceGnpChannel(device);
    }
}
