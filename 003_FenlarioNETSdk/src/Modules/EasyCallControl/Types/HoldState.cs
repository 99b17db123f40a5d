/*
 * Hold state of the current call, with a separate value for when no calls are ongoing.
 */
namespace Fenlario.NET.Sdk.Modules.EasyCallControl.Types
{
    public enum HoldState
    {
        OnHold,
        NotOnHold,
        NoOngoingCalls
    }
}
