/*
 * Turns single-value HID input reports on the GN telephony page into call-control signals, gated
 * by softphone focus and lock state. Each report is paired with the HID value type of its input
 * descriptor. While the softphone is in focus and the lock is not held, only hook switch and
 * redial pass. While the lock is held, every report passes. The merged stream is shared hot, and
 * an error is logged and ends it.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Modules.CallControl.Signals
{
    internal class CallControlIncomingSignals
    {
        /// <summary>
        /// lockHeld is read through Value as each report arrives, so a lock change takes effect at
        /// once without resubscribing.
        /// </summary>
        public CallControlIncomingSignals(IHidChannel channel, IObservable<bool> isSoftphoneInFocus, BehaviorSubject<bool> lockHeld, ILogger logger)
        {
            hidChannel = channel;
            this.isSoftphoneInFocus = isSoftphoneInFocus;
            this.lockHeld = lockHeld;
            this.logger = logger;
        }

        public IObservable<ICallControlSignal> Setup()
        {
            return Filter()
                .ShareHot();
        }
        
        IObservable<ICallControlSignal> Filter()
        {
            var inputReports = hidChannel.Input
                .Where(report => report.UsagePage == (int)CallControlUsagePage.GnTelephony && report.Values.Length == 1)
                .SelectMany(report =>
                {
                    var descriptor = hidChannel.FindDescriptor(report.UsagePage, report.Usage, ReportType.Input);
                    return Observable.Return((report, descriptor.HidValueType));
                }).Share();

            int[] validWhenInFocus =
            {
                (int)TelephonyUsage.HookSwitch,
                (int)TelephonyUsage.Redial
            };

            var inputWhenInFocus = inputReports
                .TakeWhileObservable(isSoftphoneInFocus)
                .Where(report => validWhenInFocus.Contains(report.report.Usage)
                                 && !lockHeld.Value);

            // The two branches test opposite lock states, so a report passes at most one of them
            // unless the lock value changes between the two checks.
            var inputWhenInTeamsMode = inputReports
                .Where(report => lockHeld.Value);

            return inputWhenInFocus.Merge(inputWhenInTeamsMode)
                .Select(report => (ICallControlSignal)new CallControlSignal(report.report.Usage, report.report.Values[0] > 0,
                    report.HidValueType))
                .Catch<ICallControlSignal, Exception>(ex =>
                {
                    logger.WriteException(ex, StackLayer.NetLib);
                    return Observable.Empty<ICallControlSignal>();
                });
        }
        
        readonly IHidChannel hidChannel;
        readonly IObservable<bool> isSoftphoneInFocus;
        readonly BehaviorSubject<bool> lockHeld;
        readonly ILogger logger;
    }
}
