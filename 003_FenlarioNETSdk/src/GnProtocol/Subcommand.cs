/*
 * Represents a GNP operation as a command byte and a subcommand byte. It maps received byte pairs
 * to the named instances declared on the specific subcommand classes, and otherwise falls back to
 * the command's own unnamed subcommand. Equality and hashing use only the two ids, so a named and
 * an unnamed instance with the same bytes are equal.
 */
using System.Reflection;

namespace Fenlario.NET.Sdk.GnProtocol;

/// <summary>
/// The operation a packet carries: a command group byte and a subcommand byte within it.
/// </summary>
public class Subcommand : IEquatable<Subcommand>
{
    /// <summary>
    /// Built by reflection on the first Get and keyed by (command id, subcommand id). Every public
    /// static field of the listed classes must hold a Subcommand, and two fields with the same byte
    /// pair would make ToDictionary throw here.
    /// </summary>
    private static readonly Lazy<Dictionary<(int, int), Subcommand>> Named = new(() =>
        new[] { typeof(IdentSubcommand), typeof(DeviceSubcommand), typeof(StatusSubcommand), typeof(LogSubcommand), typeof(NackSubcommand) }
            .SelectMany(type => type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
            .Select(field => (Subcommand)field.GetValue(null))
            .ToDictionary(subcommand => (subcommand.Command.Id, (int)subcommand.Id)));

    protected Subcommand(Command command, byte id, string name)
    {
        Command = command;
        Id = id;
        // An unnamed subcommand is named from its bytes; for example, id 0x22 under a command
        // named Config gives "Config/0x22".
        Name = name ?? $"{command.Name}/0x{id:X2}";
    }

    public Command Command { get; }
    public byte Id { get; }
    public string Name { get; }

    /// <summary>The named subcommand for these bytes, or an unnamed one.</summary>
    public static Subcommand Get(byte command, byte id) =>
        Named.Value.TryGetValue((command, id), out var subcommand) ? subcommand : Command.Get(command).GetSubcommand(id);

    internal static Subcommand Create(Command command, byte id) => new(command, id, null);

    public override string ToString() => Name;

    public bool Equals(Subcommand other) => other is not null && other.Command.Id == Command.Id && other.Id == Id;
    public override bool Equals(object obj) => Equals(obj as Subcommand);
    /// <summary>
    /// The command id goes in the high byte and the subcommand id in the low byte, so pairs whose
    /// command id fits a byte hash distinctly.
    /// </summary>
    public override int GetHashCode() => (Command.Id << 8) | Id;

    public static bool operator ==(Subcommand a, Subcommand b) => a is null ? b is null : a.Equals(b);
    public static bool operator !=(Subcommand a, Subcommand b) => !(a == b);
}
