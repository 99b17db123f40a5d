/*
 * Supplies static methods that do nothing, for places where a callback is required but no action
 * is wanted.
 */
namespace Fenlario.NET.Sdk.ToolsAndHelpers;

/// <summary>
/// Provides default empty implementations of functions with different signatures to reduce the number of code points needed to guard against null.
/// Using default empty functions instead of null also has the benefit of allowing a Noop to be invoked, where null propagation wouldn't trigger any function at all.
/// Furthermore, when possible, use the provided empty constructor to dispose failure or asynchronous operations that produce no output.
/// </summary>
internal class Noop
{
    public static void Void() { }

    /// <summary>
    /// ObservableCollection passes this as its error handler, so an error from its source is
    /// dropped and its subjects are left uncompleted.
    /// </summary>
    public static void Param(object o) { }
}
