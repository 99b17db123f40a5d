/*
 * One device signal: its kind, a boolean value, and whether that value is absolute or relative.
 */
namespace Fenlario.NET.Sdk.Modules.CallControl.Signals
{
    public interface ICallControlSignal
    {
        SignalType Type { get; }
        bool Value { get; }
        ValueChangeType ValueChangeType { get; }

        string ToString();
    }
}
