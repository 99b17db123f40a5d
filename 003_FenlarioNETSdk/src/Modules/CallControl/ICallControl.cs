using System;
using System.Reactive;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.Modules.CallControl.Signals;

namespace Fenlario.NET.Sdk.Modules.CallControl
{
    /// <summary>
    /// This interface enables the Fenlario Device integration with softphone and telephony solutions.
    /// With this interface the Fenlario call control devices can be used with an additional abstraction layer for easier integration into a UC product.
    /// </summary>
    public interface ICallControl
    {
        IConnection Connection { get; }
        IObservable<Unit> OnDisconnect { get; }
        IObservable<ICallControlSignal> DeviceSignals { get; }
        Task<bool> TakeCallLock();
        Task ReleaseCallLock();
        void OffHook(bool isOffHook);
        void Ring(bool shouldRing);
        void Mute(bool shouldMute);
        void Hold(bool shouldHold);
    }
}
