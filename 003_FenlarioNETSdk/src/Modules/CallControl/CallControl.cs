/*
 * Wraps one device connection's HID channel to drive call-control outputs (hold, mute, off-hook,
 * ring) and to expose the device's incoming call-control signals. Create picks the best
 * call-control connection and builds a call lock over the transport. Unless the direct-install
 * flag is set, it first sets the default telephony feature over GNP before constructing the
 * instance. Each public operation checks two pieces of shared state: a disconnect flag set by the
 * connection's first OnDisconnect emission, and a mirror of the call lock's held state. Output
 * commands and ReleaseCallLock require the lock to be held, while TakeCallLock requires it not to
 * be.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GNP;
using Fenlario.NET.Sdk.Modules.CallControl.CallLock;
using Fenlario.NET.Sdk.Modules.CallControl.Signals;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Modules.CallControl
{
    class CallControl : ICallControl
    {
        private readonly IHidChannel hidChannel;
        private readonly ILogger logger;
        private readonly IDeviceCallLock callLock;
        /// <summary>
        /// Mirrors callLock.LockHeld and starts false, so lock checks fail until the lock reports
        /// it is held; its Value gives the latest state synchronously to the Check methods.
        /// </summary>
        private readonly BehaviorSubject<bool> lockHeld = new BehaviorSubject<bool>(false);
        /// <summary>
        /// Set when the first disconnect notification arrives and never reset, so an instance stays
        /// unusable after its connection drops.
        /// </summary>
        private bool hasDisconnected;

        public IObservable<ICallControlSignal> DeviceSignals { get; }
        public IObservable<Unit> OnDisconnect { get; }
        public IConnection Connection { get; }


        public CallControl(
            IConnection connection,
            IHidChannel hidChannel,
            IObservable<Unit> onDisconnect,
            IDeviceCallLock callLock, 
            IObservable<bool> isSoftPhoneInFocus,
            ILogger logger
        )
        {
            this.logger = logger;
            this.callLock = callLock;
            // Subscribing the subject forwards every held/released value into lockHeld; the
            // incoming-signal pipeline built below reads the same subject.
            this.callLock.LockHeld.Subscribe(lockHeld);
            Connection = connection;
            this.hidChannel = hidChannel;
            // Incoming signals are built with the softphone focus stream and the lock state; Setup
            // produces the observable exposed as DeviceSignals.
            var incomingSignals = new CallControlIncomingSignals(hidChannel, isSoftPhoneInFocus, lockHeld, this.logger);
            DeviceSignals = incomingSignals.Setup();
            OnDisconnect = onDisconnect;
            // Only the first disconnect matters: Take(1) ends the subscription after
            // hasDisconnected is flipped to true.
            OnDisconnect.Take(1).Select(e => true).Subscribe(val => { hasDisconnected = val; });
        }
        
        /// <summary>
        /// Returns an observable rather than an instance because the non-direct path must first
        /// finish setting the telephony feature. Requires the device to have a call-control
        /// connection; CallControlFactory checks SupportsCallControl before calling this.
        /// </summary>
        internal static IObservable<ICallControl> Create(
                IDevice device,
                bool isFenlarioDirectInstalled,
                IObservable<bool> softphoneInFocus,
                ITransport transport,
                ILogger logger
            )
        {
            // FIND CONNECTIONS, THAT SUPPORT callcontrol
            var connectionToUse = DeviceInit.FindCallControlConnection.FindBestCallControlConnection(device);
            // The HID channel below is reached through the internal connection interface and is
            // shared by the output commands and the incoming-signal pipeline.
            var deviceCallLock = new DeviceCallLock(new ConnectionCallLock(transport), device, logger);
            // Get HID channel to setup usages for the device
            var hidChannel = ((IConnectionInternal)connectionToUse).HidChannel;

            // With the direct-install flag set, the instance is emitted immediately without
            // touching the telephony usage page.
            if ( isFenlarioDirectInstalled )
            {
                return Observable.Return(new CallControl(connectionToUse, hidChannel, connectionToUse.OnDisconnect,
                    deviceCallLock, softphoneInFocus, logger));
            }

            // Otherwise the default telephony feature is set via the HID and GNP channels, and an
            // instance is built from each value that setup emits.
            var gnpChannel = connectionToUse.GetChannel<IDefaultGnpChannel>();
            return DeviceInit.TelephonyUsagePageSelector.SetDefaultTelephonyFeature(hidChannel, gnpChannel)
                .Select(_ => new CallControl(connectionToUse, hidChannel, connectionToUse.OnDisconnect, deviceCallLock,
                    softphoneInFocus, logger));
        }

        /// <summary>
        /// Set on hold on the device.
        /// </summary>
        /// <param name="shouldHold">True for on hold</param>
        public void Hold(bool shouldHold)
        {
            // Disconnect is checked before the lock in every public method, so a disconnected
            // instance reports the disconnect error first.
            CheckHasDisconnected();
            CheckCallLockHeld("The hold state can only be modified when the call lock is held.");
            // The descriptor is looked up on each call, so support depends on the device's report
            // descriptors; null means the Hold LED output usage is absent.
            var holdDescriptor = hidChannel.FindDescriptor( (int)CallControlUsagePage.GnLed, (int)LedUsage.Hold, ReportType.Output);
            if ( holdDescriptor == null )
            {
                throw new FeatureNotSupportedException(
                    $"Device {Connection.Device.Name} does not support any hold functionality.");
            }

            hidChannel.Output(holdDescriptor.UsagePage, holdDescriptor.Usage, BoolToArray(shouldHold));
        }

        /// <summary>
        /// Set mute on the device.
        /// </summary>
        /// <param name="shouldMute">True for muted</param>
        public void Mute(bool shouldMute)
        {
            CheckHasDisconnected();
            CheckCallLockHeld("The mute state can only be modified when the call lock is held.");

            // The mic-mute LED usage is preferred; the plain Mute usage is tried only when it is
            // absent.
            var muteDescriptor = hidChannel.FindDescriptor( (int)CallControlUsagePage.GnLed, (int)LedUsage.MicMute, ReportType.Output);
            if ( muteDescriptor == null )
            {
                muteDescriptor = hidChannel.FindDescriptor((int)CallControlUsagePage.GnLed, (int)LedUsage.Mute, ReportType.Output);
            }

            if ( muteDescriptor == null )
            {
                throw new FeatureNotSupportedException(
                    $"Device {Connection.Device.Name} does not support any mute functionality.");
            }

            hidChannel.Output(muteDescriptor.UsagePage, muteDescriptor.Usage, BoolToArray(shouldMute));
        }

        /// <summary>
        /// Offhook or onhook the device.
        /// Usually not needed as offhook will be sendt when accepting the call, and onhook when rejecting or ending
        /// </summary>
        /// <param name="isOffHook">True for offhook, false for onhook</param>
        public void OffHook(bool isOffHook)
        {
            CheckHasDisconnected();
            CheckCallLockHeld("Calls can only be started and stopped when the call lock is held.");
            var offHookDescriptor = hidChannel.FindDescriptor( (int)CallControlUsagePage.GnLed, (int)LedUsage.OffHook, ReportType.Output);
            if ( offHookDescriptor == null )
            {
                throw new FeatureNotSupportedException(
                    $"Device {Connection.Device.Name} does not support any offHook functionality.");
            }

            hidChannel.Output(offHookDescriptor.UsagePage, offHookDescriptor.Usage, BoolToArray(isOffHook));
        }

        /// <summary>
        /// Turn on and off the device internal ringtone 
        /// </summary>
        /// <param name="shouldRing">True for ringing</param>
        public void Ring(bool shouldRing)
        {
            CheckHasDisconnected();
            CheckCallLockHeld("The ringer state can only be modified when the call lock is held.");
            var ringDescriptor = hidChannel.FindDescriptor( (int)CallControlUsagePage.GnLed, (int)LedUsage.Ring, ReportType.Output);
            // Ringing can be driven by two outputs: the LED Ring usage and the telephony Ringer
            // usage.
            var softTelephonyDescriptor = hidChannel.FindDescriptor( (int)CallControlUsagePage.GnTelephony, (int)TelephonyUsage.Ringer, ReportType.Output);
            if ( ringDescriptor == null && softTelephonyDescriptor == null )
            {
                throw new FeatureNotSupportedException(
                    $"Device {Connection.Device.Name} does not support any ring functionality.");
            }

            // When both descriptors exist, both outputs are written, telephony ringer first; the
            // exception above fires only when neither exists.
            if ( softTelephonyDescriptor != null )
            {
                hidChannel.Output(softTelephonyDescriptor.UsagePage, softTelephonyDescriptor.Usage,
                    BoolToArray(shouldRing));
            }

            if ( ringDescriptor != null )
            {
                hidChannel.Output(ringDescriptor.UsagePage, ringDescriptor.Usage,
                    BoolToArray(shouldRing));
            }
        }

        /// <summary>
        /// Releases the call lock held by this instance.
        /// </summary>
        public Task ReleaseCallLock()
        {
            CheckHasDisconnected();
            CheckCallLockHeld("Trying to release the call lock, but it is not held!");
            // The lock's own release task is returned unawaited to the caller.
            return callLock.ReleaseCallLock();
        }

        /// <summary>
        /// Takes ownership over call lock, and takes the testament (token) if no one else is holding it.
        /// </summary>
        public async Task<bool> TakeCallLock()
        {
            CheckHasDisconnected();
            CheckCallLockNotHeld("Trying to take the call lock, but it is already held!");
            // LastAsync waits for the TryTakeCallLock observable to complete and yields its final
            // value as the result.
            return await callLock.TryTakeCallLock().LastAsync();
        }

        private void CheckHasDisconnected()
        {
            if ( hasDisconnected )
            {
                throw new SdkUsageException(
                    $"CallControl cannot be performed as the connection has disconnected."
                );
            }
        }

        private void CheckCallLockNotHeld(string error)
        {
            if ( lockHeld.Value )
            {
                throw new SdkUsageException(error);
            }
        }

        private void CheckCallLockHeld(string error)
        {
            if ( !lockHeld.Value )
            {
                throw new SdkUsageException(error);
            }
        }

        /// <summary>
        /// Encodes a boolean as a one-byte HID output value: true gives {1}, false gives {0}.
        /// </summary>
        private static byte[] BoolToArray(bool state)
        {
            return new[] {(byte) (state ? 1 : 0)};
        }
    }
}
