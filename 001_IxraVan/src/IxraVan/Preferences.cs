/*
 * Keeps the user's settings as properties backed by values under one registry subkey in the
 * current user's hive. The constructor loads every value once, and each property setter writes its
 * change straight back. A few read-only flags are looked up in the local machine hive before the
 * user hive, so a machine-wide value beats the user's. Service and update addresses are built from
 * the stored environment, region and region address. Sounds and start-at-login shortcuts follow
 * the stored choices, and handleExternalRequest maps the web page's command dictionaries onto
 * these same properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using System.Windows;
using System.Reactive;
using System.ComponentModel;
using System.IO;
using Microsoft.Win32;
using PC = pc_notification.Properties.Resources;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Media;
using Fenlario.NET.Sdk;

namespace IxraVan
{
    /// <summary>
    /// Only FlashTaskBar, SoundType, IsCustomSound, PlaySounds and CustomSoundDisplayName raise
    /// change notifications. The other setters persist their value without notifying, so bound
    /// views of those properties do not refresh when they change.
    /// </summary>
    public class Preferences : INotifyPropertyChanged
    {
        /// <summary>
        /// Native user32 entry points used only by sendBroadcastMessage.
        /// </summary>
        private class Win32
        {
            [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern uint RegisterWindowMessage(string lpString);

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern nint SendNotifyMessage(nint hWnd, uint Msg, nint wParam, nint lParam);

            /// <summary>
            /// Passing this handle as the target sends the message to all top-level windows.
            /// </summary>
            public static nint HWND_BROADCAST = (nint)0xFFFF; //65535
        }

        /// <summary>
        /// Every read and write in this class goes under this subkey. The user-hive helpers prefix
        /// it with the current user root, and the policy lookups also try the same subkey under the
        /// local machine hive.
        /// </summary>
        static readonly string REGISTRY_KEY = @"Software\Interactive Intelligence\Zenrefen\Directory";

        /// <summary>
        /// Value names inside REGISTRY_KEY. Integer flags store 1 for on and 0 for off, and the
        /// constructor tests for exactly 1, so any other stored number reads as off.
        /// </summary>
        static readonly string KEY_PLAYSOUNDS = "PlaySounds";
        static readonly string KEY_SHOWNOTIFICATIONS = "ShowNotifications";
        static readonly string KEY_AUTOSTART = "AutoStartOnLogin";
        static readonly string APPLICATION_NAME = "SelrebexCloud";
        static readonly string KEY_CUSTOM_SOUND_NAME = "CustomSoundName";
        static readonly string KEY_SOUND_TYPE = "SoundType";
        static readonly string KEY_FLASH_TASK_BAR = "FlashTaskBar";
        static readonly string KEY_HAS_SHOWN_HIDDEN_MESSAGE = "HiddenMsgShown";
        static readonly string KEY_REGION = "Region";
        static readonly string KEY_REGION_URL = "RegionURL";
        static readonly string KEY_DEVELOPERMODE = "DeveloperMode";
        static readonly string KEY_DISABLEUPDATES = "DisableUpdates";
        static readonly string KEY_GEOLOCATION_PERMISSION = "GeolocationPermission";
        static readonly string KEY_USE_WINHTTP_PROXY = "UseWinHTTPProxy";
        static readonly string KEY_DOWNLOAD_DIRECTORY = "DownloadDirectory";
        static readonly string KEY_DISABLE_FENLARIO = "DisableFenlario";
        static readonly string KEY_PROXY_SERVER = "ProxyServer";
        static readonly string KEY_FENLARIO_INIT_DELAY_IN_SECONDS = "FenlarioInitDelayInSeconds";
        static readonly string KEY_PROXY_PASSTHROUGH = "ProxyPassthrough";
        static readonly string KEY_RUN_AS_MEDIA_HELPER = "RunAsMediaHelper";
        static readonly string KEY_ENABLE_API_TEST_PAGE = "EnableApiTestPage";
        static readonly string KEY_DISABLE_INPUT_VOLUME_ADJUSTMENT = "DisableInputVolumeAdjustment";
        static readonly string KEY_DISABLE_GPU = "DisableGpu";
        static readonly string KEY_WEBRTC_POST_QUANTUM_KEY_AGREEMENT = "WebRtcPostQuantumKeyAgreement";
        static readonly string KEY_DISABLE_DEVELOPER_TOOLS = "DisableDeveloperTools";
        static readonly string KEY_RUNTIME_ENVIRONMENT = "RuntimeEnvironment";
        static readonly string KEY_UPDATE_ENVIRONMENT = "UpdateEnvironment";

        /// <summary>
        /// Keys the web page uses in getPreferences and setPreferences messages;
        /// handleExternalRequest translates each one to the matching property.
        /// </summary>
        static readonly string EXTERNAL_CHAT_NOTIFICATION_PLAY_SOUNDS = "notification_playSound";
        static readonly string EXTERNAL_NOTIFICATION_SOUND_NAME = "notification_soundName";
        static readonly string EXTERNAL_FLASH_TASKBAR = "notification_flashTaskbar";
        static readonly string EXTERNAL_SHOW_TOAST = "notification_showToast";
        static readonly string EXTERNAL_CHECK_FOR_UPDATES = "notification_checkForUpdates";
        static readonly string EXTERNAL_CUSTOM_SOUND_NAME = "notification_customSoundName";
        static readonly string EXTERNAL_AUTO_START_ON_LOGIN = "notification_autoStartOnLogin";
        static readonly string EXTERNAL_GEOLOCATION_PERMISSION = "permission_geolocation";
        static readonly string EXTERNAL_DOWNLOAD_DIRECTORY = "download_directory";

        /// <summary>
        /// Built lazily by makeSoundPlayer and set back to null whenever SoundType or
        /// CustomSoundName changes, so the next play rebuilds it from the new choice.
        /// </summary>
        private SoundPlayer _soundPlayer;
        /// <summary>
        /// Built once by makeIncomingCallSoundPlayer and kept for the life of this object.
        /// </summary>
        private SoundPlayer _incomingCallSoundPlayer;
        /// <summary>
        /// Remembers the last file picked in browseForCustomSound; once it is set, the dialog no
        /// longer gets a forced start folder.
        /// </summary>
        protected string lastSelectedFile;

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so a subscriber removed on another thread
            // between the null check and the call cannot cause a null dereference.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Each read falls back to the default written beside it when the value is missing. Play
        /// sounds, notifications, taskbar flashing and the WinHTTP proxy default to on; developer
        /// mode, autostart and the other user flags default to off. Values changed in the registry
        /// by other processes are only seen by a new instance.
        /// </summary>
        public Preferences()
        {
            _hasTouchScreen = false;
            
            // One touch-type device among WPF's tablet devices is enough to set HasTouchScreen,
            // and the flag is never recomputed.
            foreach (TabletDevice d in Tablet.TabletDevices)
            {
                if (d.Type == TabletDeviceType.Touch)
                {
                    _hasTouchScreen = true;
                }
            }
            
            var playSoundsVal = getRegistryInt(KEY_PLAYSOUNDS, 1);
            _playSounds = playSoundsVal == 1;
            
            var showNotVal = getRegistryInt(KEY_SHOWNOTIFICATIONS, 1);
            _showNotifications = showNotVal == 1;

            // The developer-tools policy is read first because it overrides developer mode. When
            // the policy is on, the stored user value is not even read, and developer mode stays
            // off.
            _disableDeveloperTools = readDisablePolicy(KEY_DISABLE_DEVELOPER_TOOLS);
            if (_disableDeveloperTools)
            {
                _developerMode = false;
            }
            else
            {
                var developerModeVal = getRegistryInt(KEY_DEVELOPERMODE, 0);
                _developerMode = developerModeVal == 1;
            }

            // Read the same way as the developer-tools policy: if the value is absent everywhere,
            // updates stay enabled.
            _disableUpdates = readDisablePolicy(KEY_DISABLEUPDATES);
            
            var autoStartVal = getRegistryInt(KEY_AUTOSTART, 0);
            _autoStartOnLogin = autoStartVal == 1;
            

            _customSoundName = getRegistryString(KEY_CUSTOM_SOUND_NAME, "");
            _soundType = getRegistryString(KEY_SOUND_TYPE, "Default");


            _flashTaskBar = getRegistryInt(KEY_FLASH_TASK_BAR, 1) == 1;

            _hasShownHiddenMessage = getRegistryInt(KEY_HAS_SHOWN_HIDDEN_MESSAGE, 0) == 1;

            // Region defaults to null, unlike the other strings; GetInitialURL treats null and
            // empty alike.
            _region = getRegistryString(KEY_REGION, null);
            _regionURL = getRegistryString(KEY_REGION_URL, "");

            _downloadDirectory = getRegistryString(KEY_DOWNLOAD_DIRECTORY, "");
            _proxyServer = getRegistryString(KEY_PROXY_SERVER, "");

            var asMediaHelperVal = getRegistryInt(KEY_RUN_AS_MEDIA_HELPER, 0);
            _runAsMediaHelper = asMediaHelperVal == 1;

            var defaultEnvironment = ZenreFenEnvironment.Production;

            // Environments are stored as the enum's integer value. An integer with no matching
            // member still casts, and getHostForEnvironment maps it to the production host.
            _runtimeEnvironment = (ZenreFenEnvironment)getRegistryInt(KEY_RUNTIME_ENVIRONMENT, (int)defaultEnvironment);
            _updateEnvironment = (ZenreFenEnvironment)getRegistryInt(KEY_UPDATE_ENVIRONMENT, (int)defaultEnvironment);

            var geoVal = getRegistryInt(KEY_GEOLOCATION_PERMISSION, (int)GeolocationPermission.Unknown);
            _geolocationPermission = (GeolocationPermission)geoVal;

            var useWinHTTPVal = getRegistryInt(KEY_USE_WINHTTP_PROXY, 1);
            _useWinHTTPProxy = useWinHTTPVal == 1;

            var disableFenlarioVal = getRegistryInt(KEY_DISABLE_FENLARIO, 0);
            _disableFenlario = disableFenlarioVal == 1;

            // Gives -1 when no delay is stored; this class only passes the value on through
            // FenlarioInitDelayInSeconds.
            int fenlarioInitDelayVal = getRegistryInt(KEY_FENLARIO_INIT_DELAY_IN_SECONDS, -1);
            _fenlarioInitDelayInSeconds = fenlarioInitDelayVal;

            var proxyPassthroughVal = getRegistryInt(KEY_PROXY_PASSTHROUGH, 0);
            _proxyPassthrough = proxyPassthroughVal == 1;

            var enableApiTestPage = getRegistryInt(KEY_ENABLE_API_TEST_PAGE, 0);
            _enableApiTestPage = enableApiTestPage == 1;

            // These three use the policy lookup, so a machine-wide value wins over the user's.
            // Unlike readDisablePolicy, the result is cast straight to int, so it must be stored
            // as a DWORD. When all three are absent, the GPU is disabled and post-quantum
            // agreement is on, because their defaults are 1.
            var disableInputAdj = getPromiscuousRegistryInt(KEY_DISABLE_INPUT_VOLUME_ADJUSTMENT, 0);
            _disableInputVolumeAdjustment = disableInputAdj == 1;

            var disableGpu = getPromiscuousRegistryInt(KEY_DISABLE_GPU, 1);
            _disableGpu = disableGpu == 1;

            var webRtcPq = getPromiscuousRegistryInt(KEY_WEBRTC_POST_QUANTUM_KEY_AGREEMENT, 1);
            _webRtcPostQuantumKeyAgreement = webRtcPq == 1;
        }

        static void sendBroadcastMessage(string msgName, int wParam = 0, int lParam = 0)
        {
            // RegisterWindowMessage returns the same number for the same string in every process,
            // so any window that registered this name recognises the broadcast. SendNotifyMessage
            // returns without waiting for the receivers.
            uint msg = Win32.RegisterWindowMessage(msgName); //unique value
            Win32.SendNotifyMessage(Win32.HWND_BROADCAST, msg, wParam, lParam);
        }

        private bool _autoStartOnLogin;
        /// <summary>
        /// The getter reports the stored flag, not whether a shortcut actually exists. Setting true
        /// writes the flag and creates the startup shortcut; setting false removes matching
        /// shortcuts. No change notification is raised.
        /// </summary>
        public bool AutoStartOnLogin
        {
            get { return _autoStartOnLogin; }
            set
            {
                _autoStartOnLogin = value;
                setRegistryInt(KEY_AUTOSTART, (_autoStartOnLogin ? 1 : 0));
                if (_autoStartOnLogin)
                {
                    CreateStartupFolderShortcut();
                }
                else
                {
                    DeleteStartupFolderShortcuts();
                }
            }
        }

        private bool _flashTaskBar;
        public bool FlashTaskBar
        {
            get { return _flashTaskBar; }
            set
            {
                _flashTaskBar = value;
                setRegistryInt(KEY_FLASH_TASK_BAR, (_flashTaskBar ? 1 : 0));
                OnPropertyChanged("FlashTaskBar");
            }
        }



        private string _soundType;
        /// <summary>
        /// The value should be one of the names returned for getSoundList; playNotificationSound
        /// plays nothing for any other string. IsCustomSound is notified too because it is derived
        /// from this field.
        /// </summary>
        public string SoundType
        {
            get { return _soundType; }
            set
            {

                _soundType = value;
                setRegistryString(KEY_SOUND_TYPE, _soundType);
                OnPropertyChanged("SoundType");
                OnPropertyChanged("IsCustomSound");
                
                // Drops the cached player so the next play picks up the new type. For example,
                // switching from Custom to Default makes makeSoundPlayer load the built-in chat
                // sound.
                _soundPlayer = null;
            }
        }

        /// <summary>
        /// Shows only the file name of the stored path, so a path ending in ding.wav shows
        /// "ding.wav". An empty or null path shows the resource text for no selection.
        /// </summary>
        public string CustomSoundDisplayName
        {
            get
            {
                if (String.IsNullOrEmpty(CustomSoundName)) return PC.NoSoundSelected;
                return Path.GetFileName(CustomSoundName);
            }
        }
        private bool _hasTouchScreen;
        public bool HasTouchScreen { get { return _hasTouchScreen; } }

        private string _customSoundName;
        public string CustomSoundName
        { 
            get { return _customSoundName; }
            // Setting the path persists it and clears the cached player, but does not check that
            // the file exists or is a valid sound; a bad file only shows up when
            // playNotificationSound runs.
            set
            {
                _customSoundName = value;
                setRegistryString(KEY_CUSTOM_SOUND_NAME, _customSoundName);
                OnPropertyChanged("CustomSoundDisplayName");
                _soundPlayer = null;
            }
        }

        private bool _runAsMediaHelper;
        /// <summary>
        /// Read-only. Like the other getter-only flags further down, it changes only in the
        /// registry and takes effect on the next construction.
        /// </summary>
        public bool RunAsMediaHelper { get { return _runAsMediaHelper; } }

        /// <summary>
        /// Both compare the raw string exactly. A casing difference such as "custom" counts as
        /// neither and falls to the system-sound branch, where it plays nothing.
        /// </summary>
        public bool IsDefaultSound { get { return _soundType == "Default"; } }
        public bool IsCustomSound { get { return _soundType == "Custom"; } }

        private bool _playSounds;
        public bool PlaySounds
        {
            get { return _playSounds; }
            set
            {
                _playSounds = value;
                setRegistryInt(KEY_PLAYSOUNDS, (_playSounds ? 1 : 0));
                OnPropertyChanged("PlaySounds");
            }
        }

        private bool _showNotifications;
        public bool ShowNotifications
        {
            get { return _showNotifications; }
            set
            {
                _showNotifications = value;
                setRegistryInt(KEY_SHOWNOTIFICATIONS, (_showNotifications ? 1 : 0));
            }
        }

        private bool _hasShownHiddenMessage;
        public bool HasShownHiddenMessage
        {
            get { return _hasShownHiddenMessage; }
            set
            {
                _hasShownHiddenMessage = value;
                setRegistryInt(KEY_HAS_SHOWN_HIDDEN_MESSAGE, (_hasShownHiddenMessage ? 1 : 0));
            }
        }

        /// <summary>
        /// Integer front ends for the environment properties. Each setter goes through the typed
        /// property, so it also persists, and any integer is accepted without a range check.
        /// </summary>
        public int RuntimeEnvironmentAsInt
        {
            get { return (int)_runtimeEnvironment; }
            set { RuntimeEnvironment = (ZenreFenEnvironment)value; }
        }

        public int UpdateEnvironmentAsInt
        {
            get { return (int)_updateEnvironment; }
            set { UpdateEnvironment = (ZenreFenEnvironment)value; }
        }


        private GeolocationPermission _geolocationPermission;
        /// <summary>
        /// Stored as the enum's integer value. The web page can set only Allowed or Forbidden
        /// through setPreferences.
        /// </summary>
        public GeolocationPermission AllowGeolocation
        {
            get { return _geolocationPermission; }
            set
            {
                _geolocationPermission = value;
                setRegistryInt(KEY_GEOLOCATION_PERMISSION, (int)_geolocationPermission);

            }
        }

        private ZenreFenEnvironment _runtimeEnvironment;
        public ZenreFenEnvironment RuntimeEnvironment
        {
            get { return _runtimeEnvironment; }
            set
            {
                _runtimeEnvironment = value;
                setRegistryInt(KEY_RUNTIME_ENVIRONMENT, (int)_runtimeEnvironment);
            }
        }

        private string _regionURL;
        public string RegionURL
        {
            get { return _regionURL; }
            set
            {
                _regionURL = value;
                // Null is stored as empty, so the registry never receives a null here and
                // GetInitialURL can test the value with IsNullOrEmpty.
                if (_regionURL == null) _regionURL = "";
                setRegistryString(KEY_REGION_URL, _regionURL);
            }
        }

        private string _region;
        public string Region
        {
            get { return _region; }
            set
            {
                // In production, GetInitialURL turns this code into a host segment; it can also
                // reset the region to empty.
                _region = value;
                setRegistryString(KEY_REGION, _region);
            }
        }

        
        private string _downloadDirectory;
        public string DownloadDirectory
        {
            get { return _downloadDirectory; }
            set
            {
                _downloadDirectory = value;
                setRegistryString(KEY_DOWNLOAD_DIRECTORY, _downloadDirectory);
            }
        }

        private string _proxyServer;
        public string ProxyServer
        {
            get { return _proxyServer; }
            set
            {
                _proxyServer = value;
                setRegistryString(KEY_PROXY_SERVER, _proxyServer);
            }
        }

        private ZenreFenEnvironment _updateEnvironment;
        public ZenreFenEnvironment UpdateEnvironment
        {
            get { return _updateEnvironment; }
            set
            {
                _updateEnvironment = value;
                setRegistryInt(KEY_UPDATE_ENVIRONMENT, (int)_updateEnvironment);
            }
        }

        private bool _developerMode;
        public bool DeveloperMode
        {
            get { return _developerMode; }
            set
            {
                // While the developer-tools policy is on, assignments are silently ignored:
                // nothing is stored and nothing is broadcast. Otherwise the value is stored before
                // the broadcast goes out, so receivers that read the registry see the new value.
                if (!_disableDeveloperTools)
                {
                    _developerMode = value;
                    setRegistryInt(KEY_DEVELOPERMODE, (_developerMode ? 1 : 0));
                    sendBroadcastMessage("ZenreFen Changed Developer Mode");
                }
            }
        }

        private bool _disableDeveloperTools;
        public bool DisableDeveloperTools
        {
            // Set only from policy at construction; there is no setter.
            get { return _disableDeveloperTools; }
        }

        private bool _useWinHTTPProxy;
        public bool UseWinHTTPProxy
        {
            get { return _useWinHTTPProxy; }
            set
            {
                _useWinHTTPProxy = value;
                setRegistryInt(KEY_USE_WINHTTP_PROXY, (_useWinHTTPProxy ? 1 : 0));
            }
        }

        private bool _disableFenlario;
        public bool DisableFenlario { get { return _disableFenlario; } }

        private bool _proxyPassthrough;
        public bool ProxyPassthrough { get { return _proxyPassthrough; } }

        private int _fenlarioInitDelayInSeconds;
        public int FenlarioInitDelayInSeconds { get { return _fenlarioInitDelayInSeconds; } }

        private bool _disableUpdates;
        public bool DisableUpdates { get { return _disableUpdates; } }

        private bool _enableApiTestPage;
        public bool EnableApiTestPage { get { return _enableApiTestPage; } }

        private bool _disableInputVolumeAdjustment;
        public bool DisableInputVolumeAdjustment { get { return _disableInputVolumeAdjustment; } }

        private bool _disableGpu;
        public bool DisableGpu { get { return _disableGpu; } }

        private bool _webRtcPostQuantumKeyAgreement;
        public bool WebRtcPostQuantumKeyAgreement { get { return _webRtcPostQuantumKeyAgreement; } }

        protected string getHostForEnvironment(ZenreFenEnvironment env)
        {
            string host = null;
            // Dev and DevBeta share a host. The default label sits with Production, so every
            // unlisted value, including the local environments, falls to the production host.
            switch (env)
            {
                case ZenreFenEnvironment.Dev:
                case ZenreFenEnvironment.DevBeta:
                    host = "devcloud";
                    break;
                case ZenreFenEnvironment.Staging:
                    host = "stagecloud";
                    break;
                case ZenreFenEnvironment.Test:
                    host = "testcloud";
                    break;
                default:
                case ZenreFenEnvironment.Production:
                    host = "prodcloud";
                    break;
            }
            return host;
        }

        public string GetAppcastURL()
        {
            // Uses the update environment, not the runtime one, so the two can point at different
            // hosts.
            var host = getHostForEnvironment(UpdateEnvironment);

            // The feed name depends on whether the OS is 64-bit, not on the bitness of this
            // process: a 32-bit process on 64-bit Windows still gets the x64 feed.
            string appCastFile = Environment.Is64BitOperatingSystem ? "appcast-x64.xml" : "appcast.xml";

            string appcastURL = String.Format("https://apps.{0}.example/directory-windows/{1}", host, appCastFile);
            return appcastURL;
        }

        /// <summary>
        /// Picks the start address in a fixed order. Local environments use a fixed localhost
        /// address. Production with a stored region address uses that address verbatim. Everything
        /// else is built from host, region segment and beta suffix. Finally, a non-empty DevURL
        /// value replaces whatever was chosen.
        /// </summary>
        public string GetInitialURL()
        {
            var region = Region;
            var regionurl = RegionURL;

            // A region other than global or au is kept only when a region address accompanies it.
            // Otherwise the region is cleared and the cleared value is written to the registry,
            // even when the runtime environment is not production. For example, Region "eu" with
            // no RegionURL becomes "", so the production branch below adds no region segment.
            if (!string.IsNullOrEmpty(region) && string.IsNullOrEmpty(regionurl) && region != "global" && region != "au")
            {
                Region = "";
            }

            var url = "";
            if (RuntimeEnvironment == ZenreFenEnvironment.LocalDev
                || RuntimeEnvironment == ZenreFenEnvironment.LocalStaging)
            {
                // LocalDev selects the dev path and LocalStaging the sca path, both on the same
                // local port.
                string local = (RuntimeEnvironment == ZenreFenEnvironment.LocalDev) ? "dev" : "sca";
                url = String.Format("https://localhost:4300/{0}", local);
            } else if (RuntimeEnvironment == ZenreFenEnvironment.Production && !string.IsNullOrEmpty(_regionURL))
            {
                url = _regionURL;
            } else {

                var host = getHostForEnvironment(RuntimeEnvironment);
                // Only DevBeta gets the beta suffix; Dev shares its host but not the suffix.
                var beta = (RuntimeEnvironment == ZenreFenEnvironment.DevBeta) ? "-beta" : "";
                var dot = "";
                if (RuntimeEnvironment == ZenreFenEnvironment.Production)
                {
                    //if a region is set, append it to the url.
                    if (Region != null && Region.Length > 0 && Region != "global")
                    {
                        // For example, Production with Region "au" and an empty RegionURL gives
                        // host prodcloud, a region segment of ".au" and no suffix. Region "global"
                        // or an empty region adds nothing.
                        dot = "." + Region;
                    }
                }

                url = String.Format("https://apps.{0}{1}.example/directory{2}", host, dot, beta);
            }
            // Read on every call, so an override added to the registry takes effect without
            // rebuilding this object. It wins over all the branches above, including the local
            // ones.
            string devURL = getRegistryString("DevURL", "");
            if (!String.IsNullOrEmpty(devURL))
            {
                url = devURL;
            }
            return url;
        }

        private string getRegistryString(string keyName, string defaultValue)
        {
            // Registry.GetValue returns null when the key is missing and the supplied default when
            // only the value is missing. The as-string cast also turns a non-string value into
            // null, so all three cases return defaultValue.
            var v = Microsoft.Win32.Registry.GetValue(Registry.CurrentUser?.ToString() + "\\" + REGISTRY_KEY, keyName, defaultValue) as string;
            if (v == null)
            {
                return defaultValue;
            }
            return v;
        }

        private int getRegistryInt(string keyName, int defaultValue)
        {
            // As with strings, a missing key or value yields defaultValue. A value that is present
            // is unboxed to int, so it has to be a DWORD.
            var v = Microsoft.Win32.Registry.GetValue(Registry.CurrentUser?.ToString() + "\\" + REGISTRY_KEY, keyName, defaultValue);
            if (v == null)
            {
                return defaultValue;
            }
            return (int)v;
        }


        /// <summary>
        /// The lookup order is the 64-bit view of the local machine hive, then its 32-bit view,
        /// then the user hive. The first non-null value wins, and null is returned when the name is
        /// absent everywhere.
        /// </summary>
        private object getPromiscuousRegistryValue(string keyName)
        {
            /// look first in HKLM so that if it is set via GPO we
            /// override the value in HKCU
            using var machine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            using var machine64Key = machine64?.OpenSubKey(REGISTRY_KEY);
            var v = machine64Key?.GetValue(keyName);
            if (v != null)
            {
                return v;
            }

            // The 32-bit view is checked separately because a value written through that view can
            // sit under the redirected node, which the 64-bit view does not show.
            using var machine32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            using var machine32Key = machine32?.OpenSubKey(REGISTRY_KEY);
            v = machine32Key?.GetValue(keyName);

            if (v != null)
            {
                return v;
            }

            /// Then look in HKCU
            using var userKey = Registry.CurrentUser.OpenSubKey(REGISTRY_KEY);
            return userKey?.GetValue(keyName);
        }


        private int getPromiscuousRegistryInt(string keyName, int defaultValue)
        {
            var v = getPromiscuousRegistryValue(keyName);
            if (v == null)
            {
                return defaultValue;
            }
            return (int)v;
        }

        private bool readDisablePolicy(string keyName)
        {
            // Absence in every hive means the policy is off; any value that is present is
            // interpreted by parseRegistryPolicyDisabled.
            var raw = this.getPromiscuousRegistryValue(keyName);
            if (raw == null)
            {
                return false;
            }
            return parseRegistryPolicyDisabled(raw);
        }

        /// <summary>
        /// Anything present but unreadable counts as disabled. "0" or 0 gives false; " 1 " or 1
        /// gives true; "yes" gives true because it does not parse. A QWORD arrives as long and is
        /// compared with zero. Other types go through Convert.ToInt32, and any conversion error
        /// also yields true.
        /// </summary>
        private static bool parseRegistryPolicyDisabled(object val)
        {
            try
            {
                if (val is string s)
                {
                    return int.TryParse(s.Trim(), out int n) ? n != 0 : true;
                }

                if (val is int i)
                {
                    return i != 0;
                }

                if (val is long l)
                {
                    return l != 0;
                }

                return Convert.ToInt32(val) != 0;
            }
            catch
            {
                return true;
            }
        }


        private void setRegistryString(string keyName, string value)
        {
            // SetValue creates the key path if needed, and a string argument is stored as a string
            // value.
            Microsoft.Win32.Registry.SetValue(Registry.CurrentUser?.ToString() + "\\" + REGISTRY_KEY, keyName, value);
        }

        private void setRegistryInt(string keyName, int value)
        {
            // A boxed int makes SetValue store a DWORD, which is what getRegistryInt unboxes.
            Microsoft.Win32.Registry.SetValue(Registry.CurrentUser?.ToString() + "\\" + REGISTRY_KEY, keyName, value);
        }

        void DeleteStartupFolderShortcuts()
        {
            // Only the current user's Startup folder is scanned.
            string shortcutStartupFolder = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
            DirectoryInfo dirInfo = new DirectoryInfo(shortcutStartupFolder);
            var shortcuts = dirInfo.GetFiles("*.lnk");
            var shortcutSuffix = APPLICATION_NAME + ".lnk"; // now SelrebexCloud, was ZenreFen. Delete either way.
            var shortcutPrevious = "ZenreFen.lnk";
            foreach (var shortcut in shortcuts)
            {
                // Matching is on how the full path ends, so any .lnk whose name ends in either
                // name is removed, including one with extra text in front of APPLICATION_NAME.
                if (shortcut.FullName.EndsWith(shortcutSuffix) || shortcut.FullName.EndsWith(shortcutPrevious))
                {
                    System.IO.File.Delete(shortcut.FullName);
                }
            }
        }


        void CreateStartupFolderShortcut()
        {
            // Creates a shell shortcut through the Windows Script Host COM object. It points at
            // the running executable and uses that executable's folder as the working directory.
            IWshRuntimeLibrary.WshShell wsh = new IWshRuntimeLibrary.WshShellClass();
            string startupFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup);
            // The file name is always the same, so enabling autostart again targets the same
            // shortcut file.
            string shortcutDestPath = startupFolder + "\\" + APPLICATION_NAME + ".lnk"; // now SelrebexCloud, was ZenreFen.
            IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)wsh.CreateShortcut(shortcutDestPath);
            shortcut.TargetPath = System.Windows.Forms.Application.ExecutablePath;
            shortcut.WorkingDirectory = System.Windows.Forms.Application.StartupPath;
            shortcut.Description = "Launch Selrebex Cloud";
            shortcut.Save();
        }

        protected void makeIncomingCallSoundPlayer()
        {
            if (_incomingCallSoundPlayer == null)
            {
                // The ringtone is read from a WPF pack resource, and the player keeps the stream.
                var s = System.Windows.Application.GetResourceStream(new Uri("pc-notification;component/Resources/phone-ringtone.wav", UriKind.Relative));
                var stream = s.Stream;
                _incomingCallSoundPlayer = new SoundPlayer(stream);
            }
        }

        protected void makeSoundPlayer()
        {
            if (_soundPlayer == null)
            {
                // A custom file is used only when the type is Custom and a path is set, so Custom
                // with an empty path falls back to the built-in chat sound. For the system-sound
                // types the built-in player is still built, and playNotificationSound then ignores
                // it.
                if (IsCustomSound && !string.IsNullOrEmpty(CustomSoundName))
                {
                    try
                    {
                        // If construction throws, _soundPlayer stays null and
                        // playNotificationSound skips playing.
                        _soundPlayer = new SoundPlayer(CustomSoundName);
                    }
                    catch (Exception)
                    {
                        // just have to use the default
                    }
                    //error is handeled for user in playNotificationSound
                }
                else
                {
                    var s = System.Windows.Application.GetResourceStream(new Uri("pc-notification;component/Resources/chat-msg2.wav", UriKind.Relative));
                    var stream = s.Stream;
                    _soundPlayer = new SoundPlayer(stream);
                }
            }
        }

        public void stopIncomingCallNotificationSound()
        {
            // Does nothing when no ring was ever started.
            if (_incomingCallSoundPlayer != null)
            {
                _incomingCallSoundPlayer.Stop();
            }
        }

        public void playIncomingCallNotificationSound()
        {
            // Loops until stopIncomingCallNotificationSound is called. Unlike
            // playNotificationSound, this does not check PlaySounds.
            makeIncomingCallSoundPlayer();
            _incomingCallSoundPlayer.PlayLooping();
        }

        public void playNotificationSound()
        {
            // Passes false, so a bad custom file never opens a message box here; only the page's
            // playSound command passes true.
            playNotificationSound(false);

        }

        private string CustomLabel
        {
            // Label for the Custom entry in getSoundList, also returned after browsing; it joins
            // the resource text with CustomSoundDisplayName.
            get { return PC.SoundCustom + " - " + CustomSoundDisplayName; }
        }

        /// <summary>
        /// Opens a modal file dialog on the calling thread; on cancel nothing changes.
        /// </summary>
        private void browseForCustomSound()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".wav"; // Default file extension
            dlg.Filter = PC.WindowsSoundFiles; // The resource text holds both entries with their patterns

            // Only the first browse in this object's lifetime starts in a fixed system media
            // folder; after that the dialog chooses its own start folder.
            if (lastSelectedFile == null)
            {
                dlg.InitialDirectory = @"C:\Windows\Media";
            }

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                // Open document

                string filename = dlg.FileName;
                lastSelectedFile = filename;
                // The property persists the path and drops the cached player. SoundType is not
                // changed here, so the file plays only once the type is Custom.
                CustomSoundName = lastSelectedFile;
            }
        }

        /// <summary>
        /// Returns the chosen folder, or an empty string on cancel. The choice is not stored here;
        /// the page must send it back through setPreferences.
        /// </summary>
        private String browseForFolder()
        {
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    return fbd.SelectedPath;
                }
            }
            return "";
        }

        /// <summary>
        /// Because Selrebex Cloud asks if microphone access is allowed when connecting to media,
        /// but does not surface a geolocation permission in native preferences UI.
        /// </summary>
        public bool isSpecialGeolocationOnlyRequestAndUnknown(IDictionary<string, Object> msg)
        {
            // True only for a getPreferences request that asks for exactly one key, the
            // geolocation key, while the stored permission is still Unknown. Any other command or
            // key list gives false.
            if ((msg["cmd"] as string) == "getPreferences")
            {
                object[] prefs = msg["prefs"] as object[];
                if ( prefs.Length == 1 && (prefs.First() as string) == EXTERNAL_GEOLOCATION_PERMISSION
                  && AllowGeolocation == GeolocationPermission.Unknown)
                {
                    return true;
                }
            }
            return false;
        }
        public object getGeolocationPermissionOnly()
        {
            // Same key and boolean shape as the getPreferences answer, so Unknown and Forbidden both
            // report false.
            return new Dictionary<string, object>
            {
                { EXTERNAL_GEOLOCATION_PERMISSION, AllowGeolocation == GeolocationPermission.Allowed }
            };
        }
        public object handleExternalRequest(IDictionary<string, Object> msg)
        {

            // getSoundList, getPreferences, browseForSound and browseForDownloadDirectory return a
            // result object. setPreferences, playSound and unknown commands fall through and
            // return null.
            var cmd = (msg["cmd"] as string);
            if (cmd == "getSoundList")
            {
                // These values must match the strings that playNotificationSound, IsDefaultSound
                // and IsCustomSound compare against.
                return new List<Dictionary<string, string>> {
                    new Dictionary<string, string> { { "value", "Default" }, { "label", PC.SoundDefault } },
                    new Dictionary<string, string> { { "value", "Asterisk" }, { "label", PC.SoundAsterisk } },
                    new Dictionary<string, string> { { "value", "Beep" }, { "label", PC.SoundBeep } },
                    new Dictionary<string, string> { { "value", "Exclamation" }, { "label", PC.SoundExclamation } },
                    new Dictionary<string, string> { { "value", "Hand" }, { "label", PC.SoundHand } },
                    new Dictionary<string, string> { { "value", "Question" }, { "label", PC.SoundQuestion } },
                    new Dictionary<string, string> { { "value", "Custom" }, { "label", CustomLabel } }
                };
            }
            else if (cmd == "getPreferences")
            {
                Dictionary<string, Object> result = new Dictionary<string, Object>();
                // Answers only the keys that were asked for, and unknown keys are left out rather
                // than reported. The prefs entry must be an object array of strings.
                foreach (String pref in (msg["prefs"] as object[]))
                {
                    if (pref == EXTERNAL_CHAT_NOTIFICATION_PLAY_SOUNDS)
                    {
                        result[pref] = PlaySounds;
                    }
                    else if (pref == EXTERNAL_FLASH_TASKBAR)
                    {
                        result[pref] = FlashTaskBar;
                    }
                    else if (pref == EXTERNAL_NOTIFICATION_SOUND_NAME)
                    {
                        result[pref] = SoundType;
                    }
                    else if (pref == EXTERNAL_SHOW_TOAST)
                    {
                        result[pref] = ShowNotifications;
                    }
                    else if (pref == EXTERNAL_AUTO_START_ON_LOGIN)
                    {
                        result[pref] = AutoStartOnLogin;
                    }
                    else if (pref == EXTERNAL_CHECK_FOR_UPDATES)
                    {
                        // Always true; no stored setting stands behind it.
                        result[pref] = true;
                    }
                    else if (pref == EXTERNAL_CUSTOM_SOUND_NAME)
                    {
                        result[pref] = CustomSoundName;
                    }
                    else if (pref == EXTERNAL_GEOLOCATION_PERMISSION)
                    {
                        result[pref] = AllowGeolocation == GeolocationPermission.Allowed;
                    }
                    else if (pref == EXTERNAL_DOWNLOAD_DIRECTORY)
                    {
                        result[pref] = DownloadDirectory;
                    }
                }
                return result;
            }
            else if (cmd == "setPreferences")
            {
                // Each recognised key goes through its property setter, so the value is persisted
                // and side effects run; for example, autostart creates or deletes the shortcut.
                // Values are unboxed directly, so flags must arrive as bool and text as string.
                // The custom sound path cannot be set this way.
                foreach (KeyValuePair<string, Object> pref in (msg["prefs"] as IDictionary<string, Object>))
                {
                    if (pref.Key == EXTERNAL_CHAT_NOTIFICATION_PLAY_SOUNDS)
                    {
                        PlaySounds = (bool)pref.Value;
                    }
                    else if (pref.Key == EXTERNAL_FLASH_TASKBAR)
                    {
                        FlashTaskBar = (bool)pref.Value;
                    }
                    else if (pref.Key == EXTERNAL_NOTIFICATION_SOUND_NAME)
                    {
                        SoundType = (string)pref.Value;
                    }
                    else if (pref.Key == EXTERNAL_SHOW_TOAST)
                    {
                        ShowNotifications = (bool)pref.Value;
                    }
                    else if (pref.Key == EXTERNAL_AUTO_START_ON_LOGIN)
                    {
                        AutoStartOnLogin = (bool)pref.Value;
                    }
                    else if (pref.Key == EXTERNAL_CHECK_FOR_UPDATES)
                    {
                        // no ability to set this in native code
                    }
                    else if (pref.Key == EXTERNAL_GEOLOCATION_PERMISSION)
                    {
                        // Only Allowed or Forbidden can be set from the page; Unknown cannot be
                        // restored here.
                        AllowGeolocation = (bool)pref.Value ? GeolocationPermission.Allowed : GeolocationPermission.Forbidden;
                    }
                    else if (pref.Key == EXTERNAL_DOWNLOAD_DIRECTORY)
                    {
                        DownloadDirectory = (string)pref.Value;
                    }
                }
                
            }
            else if (cmd == "browseForSound")
            {
                // Browsing sets the custom path but not the sound type. The reply carries the
                // refreshed label for the Custom entry.
                browseForCustomSound();

                return new Dictionary<string, object>{
                    { "newCustomLabel", CustomLabel } 
                };
            }
            else if (cmd == "playSound")
            {
                // Passing true makes a failed custom sound show an error box.
                playNotificationSound(true);
            }
            else if (cmd == "browseForDownloadDirectory")
            {
                
                var newDirectory = browseForFolder();
                return new Dictionary<string, object>{
                    { "newDirectory", newDirectory } 
                };
            }
            return null;
        }

        public void playNotificationSound(bool showErrorIfFails)
        {
            // Does nothing while sounds are off. Custom and Default play through the cached
            // player, and the system names map to the matching SystemSounds entry.
            if (!PlaySounds) return;

            makeSoundPlayer();

            if (IsCustomSound || IsDefaultSound)
            {
                try
                {
                    // Null here means the custom player could not be built, so nothing plays and
                    // no error is shown, even when one was requested.
                    if (_soundPlayer != null)
                    {
                        _soundPlayer.Play();
                    }
                }
                catch (Exception)
                {
                    // Errors from playing, such as a missing or invalid custom file, are swallowed
                    // unless the caller asked for feedback.
                    if (showErrorIfFails)
                    {
                        // display an error message
                        System.Windows.Forms.MessageBox.Show(PC.InvalidSoundFile);
                    }
                }
            }
            else
            {
                // Any SoundType not matched below plays nothing, and no error is shown.
                if (SoundType == "Asterisk")
                {
                    SystemSounds.Asterisk.Play();
                }
                else if (SoundType == "Beep")
                {
                    SystemSounds.Beep.Play();
                }
                else if (SoundType == "Exclamation")
                {
                    SystemSounds.Exclamation.Play();
                }
                else if (SoundType == "Hand")
                {
                    SystemSounds.Hand.Play();
                }
                else if (SoundType == "Question")
                {
                    SystemSounds.Question.Play();
                }
            }

        }
    }
}
