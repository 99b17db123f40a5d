/*
 * Switches a device to the GN telephony usage page. It uses a HID feature report when the device
 * has one and falls back to GNP otherwise. The HID path writes 1 to the control feature and
 * reports success only if reading it back gives 1. The GNP path reads the preferred softphone and
 * maps it through a table to the HID working state it implies. If that state differs from the
 * desired one, it writes the first available softphone that maps to the desired state. Either path
 * ends as an observable bool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.GNP;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.Modules.CallControl.DeviceInit.Gnp;
using Fenlario.NET.Sdk.GNP.Types;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

namespace Fenlario.NET.Sdk.Modules.CallControl.DeviceInit
{
    internal static class TelephonyUsagePageSelector
    {
        /// <summary>
        /// Maps each softphone to the HID working state the device uses with it; looking up a value
        /// not listed here throws KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<DevicePreferredSoftphone, HidWorkingState> HidStateBySoftphone = new Dictionary<DevicePreferredSoftphone, HidWorkingState>()
        {
            { DevicePreferredSoftphone.Skype, HidWorkingState.GnTelephony },
            { DevicePreferredSoftphone.Cisco, HidWorkingState.GnTelephony },
            { DevicePreferredSoftphone.Avaya, HidWorkingState.GnTelephony },
            { DevicePreferredSoftphone.Siemens, HidWorkingState.GnTelephony },
            { DevicePreferredSoftphone.Ibm, HidWorkingState.GnTelephony },
            { DevicePreferredSoftphone.Aastra, HidWorkingState.GnTelephony },
            { DevicePreferredSoftphone.Fenlario, HidWorkingState.GnTelephony },
            { DevicePreferredSoftphone.Nec, HidWorkingState.GnTelephony },
            { DevicePreferredSoftphone.Shoretel, HidWorkingState.GnTelephony },
            { DevicePreferredSoftphone.MsOc, HidWorkingState.StdTelephony },
            { DevicePreferredSoftphone.Alcatel, HidWorkingState.StdTelephony },
            { DevicePreferredSoftphone.Other, HidWorkingState.StdTelephony },
            { DevicePreferredSoftphone.Nortel, HidWorkingState.Unknown },
            { DevicePreferredSoftphone.Generic, HidWorkingState.Unknown }
        };
        
        public static IObservable<bool> SetDefaultTelephonyFeature(IHidChannel hidChannel, IDefaultGnpChannel gnpChannel)
        {
            var hidFeature = hidChannel.FindDescriptor((int)CallControlUsagePage.GnTelephony, (int)TelephonyUsage.GnTelephonyContSet, ReportType.Feature);
            if (hidFeature != null)
            {
                // Defer holds the feature write until subscription, so each subscription writes
                // and reads back again.
                return Observable.Defer(() =>
                {
                    hidChannel.SetFeatureReport(hidFeature.UsagePage, hidFeature.Usage, 1);
                    return hidChannel.GetFeatureReport(hidFeature.UsagePage, hidFeature.Usage)
                        .Select(featureVal => featureVal == 1);
                });
            }

            // GNP is used only when the HID feature descriptor is missing, and the async method
            // starts running here rather than on subscription.
            return SetHidWorkingStateViaGnp(gnpChannel, HidWorkingState.GnTelephony).ToObservable();
        }
        
        /// <summary>
        /// An error while reading the current softphone faults the task, whereas any error inside
        /// the try gives false. Example: with Alcatel preferred, the table gives StdTelephony,
        /// which differs from GnTelephony, so the available softphones are searched.
        /// </summary>
        static async Task<bool> SetHidWorkingStateViaGnp(IDefaultGnpChannel gnpChannel, HidWorkingState desiredState)
        {
            // Get current softphone
            var softphone = (await gnpChannel.Read(SoftphoneCommand.PreferredSoftphone())
                .Deserialize(PreferredSoftphone.Parse)).Value;
            // If current softphone already in desired state,  nothing to do here
            if (HidStateBySoftphone[softphone] == desiredState)
                return true;
            // Otherwise query device for softphones and try to find one that supports
            // the desired state
            try
            {
                // First throws InvalidOperationException when no available softphone maps to the
                // desired state, and the catch below turns that into false.
                var newSoftphone = await FindAvailableSoftphoneWithDesiredState(gnpChannel, desiredState);
                // And if we found one then set it as the active softphone and return
                await gnpChannel.Write(SoftphoneCommand.PreferredSoftphone(), new PreferredSoftphone(newSoftphone));
                // Success is reported once the write completes; the new value is not read back to
                // confirm it.
                return true;
            }
            catch (Exception)
            {
                // Cannot find an available softphone with the desired state
                return false;
            }
        }

        static async Task<DevicePreferredSoftphone> FindAvailableSoftphoneWithDesiredState(IDefaultGnpChannel gnpChannel,
            HidWorkingState desiredState)
        {
            var available = await gnpChannel.Read(IdentSubcommand.AvailableSoftphones)
                .Deserialize(bytes => SoftphoneCollection.Parse(bytes));
            // The first match in the device's own order wins, and an available value missing from
            // the table throws KeyNotFoundException.
            return available.First(x => HidStateBySoftphone[x] == desiredState);
        }
    }
}
