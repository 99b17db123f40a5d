/*
 * Defines an immutable log record with a message, severity and stack layer, time-stamped at
 * construction.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Fenlario.NET.Sdk.Core.Types;

namespace Fenlario.NET.Sdk.Core;

[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public sealed class LogEvent
{
    /// <summary>
    /// Defaults make a bare message an Error from the NetLib layer.
    /// </summary>
    public LogEvent(string message,  LogLevel level = LogLevel.Error, StackLayer layer = StackLayer.NetLib)
    {
        Message = message;
        Level = level;
        Layer = layer;
        // Time is taken when the event is created, not when a logger receives it, and it carries
        // the local offset.
        Time = DateTimeOffset.Now;
    }

    public string Message { get; }
    public LogLevel Level { get; }
    public StackLayer Layer { get; }

    public DateTimeOffset Time { get; }

    public override string ToString()
    {
        // Example: Level Warning, message "x" and layer NetLib give "WARNING - x - Layer: NetLib".
        // Upper-casing follows the current culture.
        return
            $"{Level.ToString().ToUpper(CultureInfo.CurrentCulture)} - {Message} - Layer: {Layer}";
    }
}
