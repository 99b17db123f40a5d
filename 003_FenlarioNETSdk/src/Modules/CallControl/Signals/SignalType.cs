/*
 * Public signal kinds whose values equal the TelephonyUsage members they match. For example,
 * HookSwitch is 0x20 in both, and PhoneMute equals Mute at 0x2F. Values are not in declaration
 * order, so code must not rely on member order.
 */
namespace Fenlario.NET.Sdk.Modules.CallControl.Signals
{
    public enum SignalType
    {
        HookSwitch = 0x20,
        Flash = 0x21,
        AltHold = 0x23,
        Redial = 0x24,
        Online = 0x2A,
        SpeakerPhone = 0x2B,
        PhoneMute = 0x2F,
        Send = 0x31,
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
        /// RejectCall matches GnRejectCall at 0xfffd. UnknownSignal at 0xfffe has no TelephonyUsage
        /// counterpart, so a cast from an unmatched usage does not land on it.
        /// </summary>
        RejectCall = 0xfffd,
        UnknownSignal = 0xfffe,
        AltVolumeUp = 0xe9,
        AltVolumeDown = 0xea
    }
}
