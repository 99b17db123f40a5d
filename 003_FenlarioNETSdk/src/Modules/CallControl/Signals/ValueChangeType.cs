/*
 * Marks a signal value as absolute state or a relative step.
 */
namespace Fenlario.NET.Sdk.Modules.CallControl.Signals
{
    public enum ValueChangeType
    {
        Absolute,
        Relative
    }
}
