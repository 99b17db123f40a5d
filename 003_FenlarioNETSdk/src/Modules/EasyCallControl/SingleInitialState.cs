using Fenlario.NET.Sdk.Core;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl;

/// <summary>
///     Define the initial state, which will get pushed to the device at startup.<br />
///     You have three starting states to choose from: WithCallMuted, NoCalls, WithCall.<br />
///     If the given state does not match the device state, the states will be aligned to match the choice.
/// </summary>
public sealed class SingleInitialState
{
    /// <summary>
    ///     Initialize with call active state.
    /// </summary>
    public bool CallActive { get; }

    /// <summary>
    ///     Initialize with mute state.
    /// </summary>
    public bool IsMuted { get; }

    /// <param name="callActive">Whether the initial call state is that of an active call or not.</param>
    /// <param name="isMuted">Whether the initial mute state is that of muted or not.</param>
    /// <exception cref="SdkUsageException">Thrown if the value of isMuted is true, but the value of callActive is false.</exception>
    public SingleInitialState(bool callActive = false, bool isMuted = false)
    {
        CallActive = callActive;
        IsMuted = isMuted;

        if (!CallActive && IsMuted)
            throw new SdkUsageException("Invalid parameter: isMuted cannot be true if callActive is false.");
    }
}
