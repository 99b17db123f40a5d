using Fenlario.NET.Sdk.Modules.CallControl.Signals;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Types;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl;

internal sealed class InternalState
{
    public InternalState()
    {
        OngoingCalls = 0;
        MuteState = MuteState.NoOngoingCalls;
        HoldState = HoldState.NoOngoingCalls;
        IncomingCall = IncomingCallState.NoIncoming;
        IgnoreSignals = [];
        SwapToggle = 0;
    }

    public int OngoingCalls { get; set; }
    public MuteState MuteState { get; set; }
    public HoldState HoldState { get; set; }
    public IncomingCallState IncomingCall { get; set; }
    /// <summary>
    /// Io sideeffect of commands executed, that should not be applied/sent to client.
    /// Will automatically be removed after first signal is ignored
    /// </summary>
    public (SignalType Type, bool Value)[] IgnoreSignals { get; set; }
    /// <summary>
    /// Toggled up/down to indicate swap/roll/flip request
    /// </summary>
    public int SwapToggle { get; set; }
}
