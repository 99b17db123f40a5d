/*
 * Telephony mode of a device's HID interface, with Unknown = 2.
 */
namespace Fenlario.NET.Sdk.Modules.CallControl.DeviceInit
{
    internal enum HidWorkingState
    {
        StdTelephony = 0,
        GnTelephony = 1,
        Unknown = 2
    }
}
