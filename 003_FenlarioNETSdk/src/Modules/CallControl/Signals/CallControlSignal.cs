/*
 * Holds one immutable call-control signal, converting the raw HID usage and HID value type into
 * SDK enums.
 */
using Fenlario.NET.Sdk.Comm;

namespace Fenlario.NET.Sdk.Modules.CallControl.Signals
{
    internal class CallControlSignal : ICallControlSignal
    {
        public CallControlSignal(int signalType, bool value, HidValueType hidValueType)
        {
            this.signalType = signalType;
            Value = value;
            ValueChangeType = ConvertHidValueType(hidValueType);
            // A usage that is not a defined SignalType becomes UnknownSignal, while the raw number
            // stays in signalType.
            Type = System.Enum.IsDefined(typeof(SignalType), signalType) ? (SignalType)signalType : SignalType.UnknownSignal;
        }
        
        public SignalType Type { get; }
        public bool Value { get; }
        public ValueChangeType ValueChangeType { get; }

        static ValueChangeType ConvertHidValueType(HidValueType hidValueType)
        {
            // Matches by member name, ignoring case; when no name matches, TryParse leaves the
            // default ValueChangeType, and its return value is ignored.
            System.Enum.TryParse(hidValueType.ToString(), true, out ValueChangeType valueChangeType);
            return valueChangeType;
        }
        
        public override string ToString()
        {
            var descriptor = Type == SignalType.UnknownSignal
                ? $"Unknown signal: type: {signalType}"
                : $"Signal: type: {Type}";
            
            return $"{descriptor}, value: {Value}, valueChangeType: {ValueChangeType}";
        }
        
        /// <summary>
        /// Keeping the raw usage lets ToString print the number for unknown signals.
        /// </summary>
        readonly int signalType;
    }
}
