/*
 * Mute state of the call, with a separate value for when no calls are ongoing.
 */
namespace Fenlario.NET.Sdk.Modules.EasyCallControl.Types
{
    public enum MuteState
    {
        Muted,
        Unmuted,
        NoOngoingCalls
    }
}
