/*
 * Choice applied to the current call when a new incoming call is accepted.
 */
namespace Fenlario.NET.Sdk.Modules.EasyCallControl.Types
{
    public enum AcceptIncomingCallBehavior
    {
        HoldCurrent,
        EndCurrent
    }
}
