/*
 * Button, Consumer, LED and Telephony use standard HID usage page numbers. The Gn pages use the
 * vendor-defined range from 0xFF00 upward.
 */
namespace Fenlario.NET.Sdk.Modules.CallControl
{
    internal enum CallControlUsagePage
    {
        Button = 0x09,
        Consumer = 0x0c,
        GnConsumer = 0xFF20,
        GnExtButtons = 0xff50,
        GnLed = 0xff40,
        GnMisc = 0xff60,
        GnTelephony = 0xff30,
        Led = 0x08,
        Telephony = 0x0b
    }
}
