/*
 * LED usage ids, used in a different page from the telephony usages despite overlapping numbers.
 */
namespace Fenlario.NET.Sdk.Modules.CallControl
{
    internal enum LedUsage
    {
        Mute = 0x09,
        OffHook = 0x17,
        Ring = 0x18,
        MessageWait = 0x19,
        Hold = 0x20,
        MicMute = 0x21,
        Online = 0x2A,
        HidOffline = 0x2B
    }
}
