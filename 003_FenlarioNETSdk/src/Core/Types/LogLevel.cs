/*
 * Implicit values run from Error = 0 to Verbose = 4, so a numeric comparison orders levels by
 * detail.
 */
namespace Fenlario.NET.Sdk.Core.Types
{
    public enum StackLayer
    {
        NativeConsole,
        NetLib
    }

    public enum LogLevel
    {
        Error,
        Warning,
        Info,
        Debug,
        Verbose
    }
}
