/*
 * Telephony usage ids. The standard members share values with SignalType, while the Gn entries sit
 * at 0xfffb and above. SignalType omits GnPseudoHookSwitch, GnOutOfRange and GnTelephonyContSet,
 * so casting those values gives unnamed SignalType values.
 */
namespace Fenlario.NET.Sdk.Modules.CallControl
{
    internal enum TelephonyUsage
    {
        HookSwitch = 0x20,
        Flash = 0x21,
        Hold = 0x23,
        Redial = 0x24,
        Online = 0x2a,
        SpeakerPhone = 0x2b,
        Mute = 0x2f,
        HidSend = 0x31,
        SpeedDial = 0x50,
        VoiceMail = 0x70,
        AnswerOnOff = 0x74,
        LineBusy = 0x97,
        Ringer = 0x9e,
        PhoneKey0 = 0xb0,
        PhoneKey1 = 0xb1,
        PhoneKey2 = 0xb2,
        PhoneKey3 = 0xb3,
        PhoneKey4 = 0xb4,
        PhoneKey5 = 0xb5,
        PhoneKey6 = 0xb6,
        PhoneKey7 = 0xb7,
        PhoneKey8 = 0xb8,
        PhoneKey9 = 0xb9,
        PhoneKeyStar = 0xba,
        PhoneKeyPound = 0xbb,
        /// <summary>
        /// These high values cannot collide with the standard telephony ids listed above, all of
        /// which are 0xbb or below.
        /// </summary>
        GnPseudoHookSwitch = 0xfffb,
        GnOutOfRange = 0xfffc,
        GnRejectCall = 0xfffd,
        GnTelephonyContSet = 0xffff,
        HidAltVolumeUp = 0xe9,
        HidAltVolumeDown = 0xea
    }
}
