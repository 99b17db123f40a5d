/*
 * Picks the device connection that should carry call control. A connection qualifies when its HID
 * channel exposes at least one of the listed output descriptors and the device type is neither
 * Dongle nor Other. Connections are ordered by connection-type priority, and the first one that
 * qualifies is returned, or null if none does.
 */
using System.Collections.Generic;
using System.Linq;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.Core.Types;

namespace Fenlario.NET.Sdk.Modules.CallControl.DeviceInit
{
    internal static class FindCallControlConnection
    {
        /// <summary>
        /// Array position is the priority, so a lower index sorts first. A type not listed gets
        /// IndexOf -1 and therefore sorts ahead of Usb.
        /// </summary>
        static readonly ConnectionType[] ConnectionPriority = {
            ConnectionType.Usb,
            ConnectionType.Indirect,
            ConnectionType.Bluetooth
        };
        
        /// <summary>
        /// One matching descriptor is enough for a channel to count as call-control capable.
        /// </summary>
        static readonly (int usagePage, int usageId, ReportType reportType)[] CallControlDescriptors = {
            ((int)CallControlUsagePage.GnLed, (int)LedUsage.OffHook, ReportType.Output),
            ((int)CallControlUsagePage.GnLed, (int)LedUsage.Ring, ReportType.Output),
            ((int)CallControlUsagePage.GnTelephony, (int)TelephonyUsage.Ringer, ReportType.Output),
            ((int)CallControlUsagePage.GnLed, (int)LedUsage.MicMute, ReportType.Output),
            ((int)CallControlUsagePage.GnLed, (int)LedUsage.Mute, ReportType.Output),
            ((int)CallControlUsagePage.GnLed, (int)LedUsage.Hold, ReportType.Output)
        };
        
        static bool SupportsCallControlOverHid(IHidChannel hidChannel)
        {
            return CallControlDescriptors
                .Any(usage => hidChannel.FindDescriptor(usage.usagePage, usage.usageId, usage.reportType) != null);
        }

        public static bool IsCallControlConnection(IConnectionInternal connection, DeviceType deviceType)
        {
            return 
                SupportsCallControlOverHid(connection.HidChannel)
                && deviceType != DeviceType.Dongle
                && deviceType != DeviceType.Other;
        }

        static List<IConnection> SortConnectionsByPriority(List<IConnection> connections)
        {
            // List.Sort reorders the passed list in place and the same instance is returned. The
            // sort is not stable, so connections of equal type may change order.
            connections.Sort((first, second) =>
            {
                var firstPriority = System.Array.IndexOf(ConnectionPriority, first.Type);
                var secondPriority = System.Array.IndexOf(ConnectionPriority, second.Type);
                // The indices range only from -1 to 2, so subtraction cannot overflow; Bluetooth
                // (2) against Usb (0) gives 2, which places Usb first.
                return firstPriority - secondPriority; 
            });
            return connections;
        }
        
        public static IConnection? FindBestCallControlConnection(IDevice device)
        {
            // Each connection is cast to IConnectionInternal, so one that does not implement it
            // throws InvalidCastException, and Find returns null when nothing qualifies.
            return SortConnectionsByPriority(device.CurrentConnections).Find(connection =>
                IsCallControlConnection((IConnectionInternal)connection, device.Type));
        }
    }
}
