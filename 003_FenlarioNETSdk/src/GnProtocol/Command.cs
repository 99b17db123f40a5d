/*
 * GNP command groups as named one-byte values; any byte that isn't named becomes an unnamed
 * command.
 */
namespace Fenlario.NET.Sdk.GnProtocol;

/// <summary>
/// A GNP command group. Its subcommands are the operations of that group.
/// </summary>
public sealed class Command : Enumeration
{
    public static readonly Command Ident = new(0x01, nameof(Ident));
    public static readonly Command Device = new(0x02, nameof(Device));
    public static readonly Command Status = new(0x03, nameof(Status));
    public static readonly Command Log = new(0x04, nameof(Log));
    public static readonly Command HidCommunication = new(0x05, nameof(HidCommunication));
    public static readonly Command Config = new(0x06, nameof(Config));
    public static readonly Command Nack = new(0x0F, nameof(Nack));

    /// <summary>
    /// Static initializers run in textual order, so this line must stay below the named commands it
    /// collects.
    /// </summary>
    private static readonly Dictionary<int, Command> Known = GetDeclared<Command>().ToDictionary(c => c.Id);

    private Command(int id, string name) : base(id, name)
    {
    }

    /// <summary>
    /// An unknown id gets a new Command named in hex; for example, 0x2A gives "0x2A". It is never
    /// added to Known, so each call makes a fresh instance.
    /// </summary>
    public static Command Get(byte id) => Known.TryGetValue(id, out var command) ? command : new Command(id, $"0x{id:X2}");

    public Subcommand GetSubcommand(byte id) => Subcommand.Create(this, id);
}
