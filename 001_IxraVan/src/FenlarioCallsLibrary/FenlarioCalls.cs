/*
 * Wraps the Fenlario SDK's Easy Call Control so a host can drive headsets through plain integer ids
 * and static callbacks. InitFenlario starts the SDK and the device listeners. Each supported headset
 * that arrives gets the next id, a cached EccState and a multi-call control built by SetupEcc. The
 * host's commands (Ringing, SetOffHook, SetHold, Mute) look up that control and cached state by
 * id, and call the SDK only when the cache differs from the request; they never change the cache
 * themselves. State changes that the SDK reports come back through SetupEcc's subscriptions, which
 * update the cache and raise translated button events to the host.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.Modules.EasyCallControl;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Types;

namespace FenlarioCallsLibrary
{
    /// <summary>
    /// Every member is static, so all device state here is shared across the process rather than
    /// held per instance.
    /// </summary>
    public class FenlarioCalls
    {
        /// <summary>
        /// Carries a headset's name and the id this class gave it to the host's device-attached
        /// callback; that id, not the serial number, is what the host passes back to the command
        /// methods.
        /// </summary>
        public class DeviceInfo
        {
            
            public DeviceInfo(string name, int id)
            {
                deviceName = name;
                deviceId = id;
            }

            public string deviceName { get; set; }
            public int deviceId { get; set; }
        }

        /// <summary>
        /// One event sent to the host: which input it stands for and an on/off flag, for example
        /// OffHook with true when a call starts and with false when the last call ends.
        /// </summary>
        public class FenlarioHidInput
        {
            public FenlarioCallsLibrary_HidInput translatedInData { get; set; }
            public bool buttonInData { get; set; }
        }

        // Class to track the current state of calls for an ECC interface
        private class EccState
        {
            /// <summary>
            /// A new device starts with mute and hold as NoOngoingCalls, so Mute and SetHold do
            /// nothing until the SDK reports a call.
            /// </summary>
            public MuteState IsMuted { get; set; }
            public HoldState IsOnHold { get; set; }
            public uint OngoingCalls { get; set; }
            public bool IsRinging { get; set; }
        }

        // Global Variable
        public delegate void FenlarioEventDeviceAttachedDelegate(object sender, DeviceInfo deviceInfo);
        /// <summary>
        /// Callback types for the static fields below; the removed callback receives only the id,
        /// because the device's entries are already gone when it fires.
        /// </summary>
        public delegate void FenlarioEventDeviceRemovedDelegate(object sender, int deviceID);
        public delegate void FenlarioEventButtonInDataTranslatedDelegate(int deviceID, FenlarioHidInput translatedInData);
        public delegate void FenlarioLogCallbackDelegate(object sender, string log_message);

        /// <summary>
        /// These are invoked directly, so the host must assign all four before calling InitFenlario;
        /// WriteLog uses fenlario_log_callback from the first step of start-up.
        /// </summary>
        public static FenlarioEventDeviceAttachedDelegate fenlario_event_device_attached_callback;
        public static FenlarioEventDeviceRemovedDelegate fenlario_event_device_removed_callback ;
        public static FenlarioEventButtonInDataTranslatedDelegate fenlario_event_button_data_translated_callback;
        public static FenlarioLogCallbackDelegate fenlario_log_callback;
  
        /// <summary>
        /// Starts at -1 so the first Interlocked.Increment yields 0; ids only count up and are
        /// never reused, so a headset that is unplugged and plugged in again gets a new id.
        /// </summary>
        private static int lastConnectedID = -1;
        private static ConcurrentDictionary<int, IDevice> connectedDevicesByID = new ConcurrentDictionary<int, IDevice>();
        /// <summary>
        /// Maps a serial number back to its id, because the DeviceRemoved event supplies only the
        /// device and its serial number is the key used to find which id to clear.
        /// </summary>
        private static ConcurrentDictionary<string, int> connectedDevicesBySN = new ConcurrentDictionary<string, int>();
        /// <summary>
        /// Per-device cache read by the command methods and written only by the SDK subscriptions
        /// in SetupEcc and the initial values set on arrival.
        /// </summary>
        private static ConcurrentDictionary<int, EccState> connectedDevicesStates = new ConcurrentDictionary<int, EccState>();

        private static IManualApi fenlarioSdk;
        
        private static EasyCallControlFactory easyCallControlFactory;
        /// <summary>
        /// Filled by SetupEcc once the control has been created, before the host is told of the
        /// device.
        /// </summary>
        private static ConcurrentDictionary<int, IMultiCallControl> easyCallControls = new ConcurrentDictionary<int, IMultiCallControl>();

        /// <summary>
        /// Returns null for an unknown id; every command then skips its action.
        /// </summary>
        private static IMultiCallControl getEasyCallControl(int deviceID)
        {
            IMultiCallControl res = null;
            easyCallControls.TryGetValue(deviceID, out res);
            return res;
        }

        /// <summary>
        /// async void, so the caller cannot await start-up; any failure, including one from Start,
        /// is only logged.
        /// </summary>
        public static async void InitFenlario(string appId)
        {
            try
            {
                fenlarioSdk = Init.InitManualSdk(new Fenlario.NET.Sdk.Core.Config(appId, "selrebex-cloud-appid", "Selrebex Cloud desktop"));
                easyCallControlFactory = new EasyCallControlFactory(fenlarioSdk);


                fenlarioSdk.LogEvents.Subscribe(log =>
                {
                    if (log.Level == LogLevel.Error)
                        WriteLog(log.ToString()); // Only log errors for statistics collection
                });

                SetupDeviceListeners();

                // Listeners are attached before Start so the handlers are in place when the SDK
                // begins reporting devices.
                await fenlarioSdk.Start();
                WriteLog("Now listening for Fenlario devices...\n");
            }
            catch (Exception e)
            {
                WriteLog(e.ToString());
            }
        }

           
        /// <summary>
        /// Tears down the stored controls one by one; because the try wraps the whole loop, the
        /// first failure stops the remaining teardowns and is logged.
        /// </summary>
        public static async void UninitFenlario()
        {
            try
            {
                foreach (KeyValuePair<int, IMultiCallControl> multiCallControl in easyCallControls)
                {
                    if(multiCallControl.Value != null)
                        await multiCallControl.Value.Teardown();
                }
            }
            catch (Exception e)
            {
                WriteLog(e.ToString());
            }
        }

        /// <summary>
        /// ringer true signals a new incoming call only if the cache says the headset is not
        /// already ringing; ringer false rejects only if it is ringing. Unknown ids, or devices
        /// whose control is not ready, are ignored.
        /// </summary>
        public static async void Ringing(int deviceId, bool ringer)
        {
            try
            {
                IMultiCallControl conn = getEasyCallControl(deviceId);
                EccState eccState;
                if(conn != null && connectedDevicesStates.TryGetValue(deviceId, out eccState))
                {
                    if (ringer && !eccState.IsRinging)
                    {
                        await conn.SignalIncomingCall();
                    }
                    else if (!ringer && eccState.IsRinging)
                    {
                        await conn.RejectIncomingCall();

                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(e.ToString());
            }
        }
        
        /// <summary>
        /// Maps the host's hook state onto call actions. Off hook while ringing accepts the
        /// incoming call and ends the current one; off hook with no calls starts a call; off hook
        /// during a call does nothing. On hook ends a call only when the cache counts at least one,
        /// so going on hook while it is only ringing does nothing and rejecting is left to
        /// Ringing(false).
        /// </summary>
        public static async void SetOffHook(int deviceID, bool offHook)
        {
            try
            {
                IMultiCallControl conn = getEasyCallControl(deviceID);
                EccState eccState;
                if (conn != null && connectedDevicesStates.TryGetValue(deviceID, out eccState))
                {
                    if (offHook)
                    {
                        if (eccState.IsRinging)
                        {
                            await conn.AcceptIncomingCall(AcceptIncomingCallBehavior.EndCurrent);
                        }
                        else if (eccState.OngoingCalls == 0)
                        {
                            await conn.StartCall();
                        }
                    }
                    else
                    {
                        if (eccState.OngoingCalls > 0)
                        {
                            await conn.EndCall();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(e.ToString());
            }
        }

        /// <summary>
        /// Acts only on a real transition: NotOnHold with hold true calls Hold, and OnHold with
        /// hold false calls Resume. While the cached state is NoOngoingCalls neither branch matches
        /// and the request is dropped.
        /// </summary>
        public static async void SetHold(int deviceID, bool hold)
        {
            try
            {
                IMultiCallControl conn = getEasyCallControl(deviceID);
                EccState eccState;
                if (conn != null && connectedDevicesStates.TryGetValue(deviceID, out eccState))
                {
                    if (eccState.IsOnHold == Fenlario.NET.Sdk.Modules.EasyCallControl.Types.HoldState.NotOnHold && hold)
                    {
                        await conn.Hold();
                    }
                    else if (eccState.IsOnHold == Fenlario.NET.Sdk.Modules.EasyCallControl.Types.HoldState.OnHold && !hold)
                    {
                        await conn.Resume();
                    }
                }

            }
            catch (Exception e)
            {
                WriteLog(e.ToString());
            }
        }

        /// <summary>
        /// Same pattern as SetHold: Muted with mute false calls Unmute and Unmuted with mute true
        /// calls Mute, while NoOngoingCalls drops the request.
        /// </summary>
        public static async void Mute(int deviceID, bool mute)
        {
            try
            {
                IMultiCallControl conn = getEasyCallControl(deviceID);
                EccState eccState;
                if (conn != null && connectedDevicesStates.TryGetValue(deviceID, out eccState))
                {
                    if (eccState.IsMuted == Fenlario.NET.Sdk.Modules.EasyCallControl.Types.MuteState.Muted && !mute)
                    {
                        await conn.Unmute();
                    }
                    else if (eccState.IsMuted == Fenlario.NET.Sdk.Modules.EasyCallControl.Types.MuteState.Unmuted && mute)
                    {
                        await conn.Mute();
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(e.ToString());
            }
        }


        /// <summary>
        /// Subscribes once to device arrival and removal; each arriving supported device also gets
        /// its own connection subscriptions inside the arrival handler.
        /// </summary>
        private static void SetupDeviceListeners()
        {
            fenlarioSdk.DeviceAdded.Subscribe(async device =>
            {
                WriteLog($"> Device attached/detected: {device.Name} (Product ID: {device.ProductId}, Serial #: {device.SerialNumber})");

                // Headsets without Easy Call Control get no id and are never announced to the
                // host; on removal they fall into the not-found branch of the removal handler.
                if (!easyCallControlFactory.SupportsEasyCallControl(device))
                {
                    WriteLog("Easy Call Control is not supported for device: " + device.Name);
                    return;
                }

                // Thread-safe increment, so each supported device gets a distinct id; for example,
                // the first two headsets get 0 and 1.
                int deviceId = Interlocked.Increment(ref lastConnectedID);
                connectedDevicesByID.TryAdd(deviceId, device);
                // If this serial number is already present, TryAdd keeps the older id, and a later
                // removal by serial number then clears only the older id's entries.
                connectedDevicesBySN.TryAdd(device.SerialNumber, deviceId);

                // The cache entry must exist before SetupEcc runs, because SetupEcc reads it for
                // this id.
                EccState CurrentEccState = new EccState
                {
                    IsMuted = MuteState.NoOngoingCalls,
                    IsOnHold = HoldState.NoOngoingCalls,
                    OngoingCalls = 0,
                    IsRinging = false
                };
                connectedDevicesStates.TryAdd(deviceId, CurrentEccState);

                WriteLog("Setting up Easy Call Control for device: " + device.Name);
                // Awaited, so the control is stored before the host hears of the device. A headset whose
                // control can't be made, or that is removed meanwhile, is logged and never announced.
                try
                {
                    await SetupEcc(device, null, deviceId);
                }
                catch (Exception e)
                {
                    WriteLog(e.ToString());
                    return;
                }
                
                // Read once here for the ConnectionRemoved handler, now that SetupEcc has stored it.
                IMultiCallControl easyCallControl = getEasyCallControl(deviceId);

                device.ConnectionAdded.Subscribe(async connection =>
                {
                    WriteLog($"Connection was added");
                });

                device.ConnectionRemoved.Subscribe(async connection =>
                {
                    WriteLog($"Connection was removed");
                    // A control whose connection reports not connected means the connection it was
                    // set up on has gone; otherwise it is bound to another connection of the same
                    // headset.
                    if (easyCallControl != null && !easyCallControl.Connection.IsConnected)
                    {
                        WriteLog($"Active connection for ECC was removed");
                        // ECC client needs to handle this 
                    }
                    else
                    {
                        WriteLog($"One of the ways the headset was connected was removed. \nECC was set up for another connection so is still active for: " + device.Name);
                    }
                });

                // Logs each connection's type and connected flag every time the SDK publishes the
                // device's connection list.
                device.ConnectionList.Subscribe(connections =>
                {
                    WriteLog($"Connections for device: " + device.Name);

                    foreach (var connection in connections)
                    {
                        WriteLog($"Connection: {connection.Type} - {connection.IsConnected}");
                    }
                });

                //Fire the device attached event after ECC has been setup
                fenlario_event_device_attached_callback(null, new DeviceInfo(device.Name, deviceId));

                // Fire initial state to the headset - this is different to the Selrebex desktop implementation which depends on ECC state changes.
                FenlarioHidInput translatedInput = new FenlarioHidInput()
                {
                    translatedInData = FenlarioCallsLibrary_HidInput.QDConnection,
                    buttonInData = true
                };
                fenlario_event_button_data_translated_callback(deviceId, translatedInput);
            });
        
            fenlarioSdk.DeviceRemoved.Subscribe(device =>
            {
                int deviceId;
                // Only devices that were given an id are found here; their id, serial, state and
                // control entries are cleared before the host is told the id.
                if (connectedDevicesBySN.TryGetValue(device.SerialNumber, out deviceId))
                {
                    IDevice d;
                    connectedDevicesByID.TryRemove(deviceId, out d);
                    int s;
                    connectedDevicesBySN.TryRemove(device.SerialNumber, out s);
                    EccState e;
                    connectedDevicesStates.TryRemove(deviceId, out e);
                    IMultiCallControl c;
                    easyCallControls.TryRemove(deviceId, out c);

                    // Only supported devices reach the host's removed callback: the ones announced
                    // through the attached callback, and any whose control could not be made.
                    fenlario_event_device_removed_callback(null, deviceId);
                }
                else
                {
                    WriteLog("Detaching not supporting Easy Call Control device: " + device.Name);
                }

                WriteLog($"< Device detached: {device.Name} (Product ID: {device.ProductId}, Serial #: {device.SerialNumber})");
            });
        }
        
        /// <summary>
        /// Creates the multi-call control, with an initial state when one is given (the only call
        /// here passes null), stores it under the device id and subscribes to its observables. Each
        /// subscription compares the reported value with the cached EccState; on a change it raises
        /// the matching host event, logs the new state and only then updates the cache.
        /// </summary>
        private static async Task SetupEcc(IDevice device, MultiInitialState initialState, int deviceID)
        {
            IMultiCallControl easyCallControl = null;
            if (initialState == null)
            {
                easyCallControl = await easyCallControlFactory.CreateMultiCallControl(device);
            }
            else
            {
                easyCallControl = await easyCallControlFactory.CreateMultiCallControl(device, initialState);
            }

            easyCallControls[deviceID] = easyCallControl;
            // Relies on the entry the arrival handler added before calling this; all the
            // subscriptions below share this one object.
            EccState CurrentEccState = connectedDevicesStates[deviceID];

            //
            // Subscribe to states changing accross the ECC - call state (ongoing calls), MuteState, HoldState, 
            //

            easyCallControl.OngoingCalls.Subscribe(ongoingCalls =>
            {
                // Example: a call starts, 1 differs from the cached 0, so the host gets OffHook
                // true; when the count falls back to 0 it gets OffHook false. A change from 1 to 2
                // sends OffHook true again.
                if((uint)ongoingCalls != CurrentEccState.OngoingCalls)
                {
                    FenlarioHidInput translatedInput = new FenlarioHidInput() { 
                        translatedInData = FenlarioCallsLibrary_HidInput.OffHook, 
                        buttonInData = ongoingCalls > 0
                    };
                    fenlario_event_button_data_translated_callback(deviceID, translatedInput);
                    WriteLog($"Ongoing calls: {ongoingCalls} - new ECC state is:\n" +
                            $"-----\n" +
                            $"Ongoing calls: {ongoingCalls} (was: {CurrentEccState.OngoingCalls})\n" +
                            $"IsMuted: {CurrentEccState.IsMuted}\n" +
                            $"IsOnHold: {CurrentEccState.IsOnHold}\n" +
                            $"IsRinging: {CurrentEccState.IsRinging}\n" +
                            $"-----");
                    // Updated after the event and the log so that the log can still show the old
                    // value as "was".
                    CurrentEccState.OngoingCalls = (uint)ongoingCalls;
                }
            });

            easyCallControl.MuteState.Subscribe(isMuted =>
            {
                if (isMuted != CurrentEccState.IsMuted)
                {
                    FenlarioHidInput translatedInput = new FenlarioHidInput() { 
                        translatedInData = FenlarioCallsLibrary_HidInput.Mute, 
                        buttonInData = isMuted == MuteState.Muted
                    };
                    // The host gets Mute with true only for Muted; Unmuted and NoOngoingCalls both
                    // send false.
                    fenlario_event_button_data_translated_callback(deviceID, translatedInput);

                    // Muting and Unmuting sets off the line busy
                    translatedInput.translatedInData = FenlarioCallsLibrary_HidInput.LineBusy;
                    translatedInput.buttonInData = CurrentEccState.OngoingCalls > 0;
                    fenlario_event_button_data_translated_callback(deviceID, translatedInput);

                    WriteLog($"Mute state: {isMuted} - new ECC state is:\n" +
                            $"-----\n" +
                            $"Ongoing calls: {CurrentEccState.OngoingCalls}\n" +
                            $"IsMuted: {isMuted} (was: {CurrentEccState.IsMuted})\n" +
                            $"IsOnHold: {CurrentEccState.IsOnHold}\n" +
                            $"IsRinging: {CurrentEccState.IsRinging}\n" +
                            $"-----");
                    // Cached last, as with the ongoing-call count.
                    CurrentEccState.IsMuted = isMuted;
                }
            });

            easyCallControl.HoldState.Subscribe(isOnHold =>
            {
                if (isOnHold != CurrentEccState.IsOnHold)
                {
                    // Flash is true only for OnHold; NotOnHold and NoOngoingCalls both send false.
                    FenlarioHidInput translatedInput = new FenlarioHidInput() { 
                        translatedInData = FenlarioCallsLibrary_HidInput.Flash, 
                        buttonInData = isOnHold == HoldState.OnHold
                    };
                    fenlario_event_button_data_translated_callback(deviceID, translatedInput);

                    WriteLog($"Hold state: {isOnHold} - new ECC state is:\n" +
                            $"-----\n" +
                            $"Ongoing calls: {CurrentEccState.OngoingCalls}\n" +
                            $"IsMuted: {CurrentEccState.IsMuted}\n" +
                            $"IsOnHold: {isOnHold} (was: {CurrentEccState.IsOnHold})\n" +
                            $"IsRinging: {CurrentEccState.IsRinging}\n" +
                            $"-----");
                    CurrentEccState.IsOnHold = isOnHold;
                }
            });

            // Ring changes raise no host event of their own; they are logged and cached, and only
            // the case below sends anything.
            easyCallControl.RingState.Subscribe(isRinging =>
            {
                if (isRinging != CurrentEccState.IsRinging)
                {
                    WriteLog($"Ring state: {isRinging} - new ECC state is:\n" +
                            $"-----\n" +
                            $"Ongoing calls: {CurrentEccState.OngoingCalls}\n" +
                            $"IsMuted: {CurrentEccState.IsMuted}\n" +
                            $"IsOnHold: {CurrentEccState.IsOnHold}\n" +
                            $"IsRinging: {isRinging} (was: {CurrentEccState.IsRinging})\n" +
                            $"-----");
                    CurrentEccState.IsRinging = isRinging;
                    // Example: the headset rings, the user rejects on the headset, ringing turns
                    // false while the cached count is still 0, so the host gets RejectCall true.
                    // If the count has already reached 1 because the call was accepted, nothing is
                    // sent.
                    if (!isRinging && CurrentEccState.OngoingCalls == 0)
                    {
                        // Reject call was seen as a Hang-Up from the headset as it was not
                        // Ringing and no calls are ongoing (so simulate the change by firing the event)
                        FenlarioHidInput translatedInput = new FenlarioHidInput() {
                            translatedInData = FenlarioCallsLibrary_HidInput.RejectCall, 
                            buttonInData = true
                        };
                        fenlario_event_button_data_translated_callback(deviceID, translatedInput);
                    }
                }
            });

            // Subscribe to swap requests (Headset button handled by ECC SDK)
            easyCallControl.SwapRequest.Subscribe(_ =>
            {
                // Swap requests are only logged; nothing reaches the host.
                WriteLog("Swap Requested.");
            });
        }

        /// <summary>
        /// Every log line goes to the host callback with a null sender.
        /// </summary>
        private static void WriteLog(string log_message)
        {
            fenlario_log_callback(null, log_message);
        }
    }
}
