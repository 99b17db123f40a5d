/*
 * Declares the named subcommands of each command group as static fields on sealed subclasses.
 * Their private constructors fix the command, so every instance of a class belongs to one group.
 * Subcommand's lookup reads these fields by reflection to name the subcommands of received
 * packets. NackSubcommand can also wrap any received NACK reason, named or not, for NackException.
 */
namespace Fenlario.NET.Sdk.GnProtocol;

/// <summary>Identification reads.</summary>
public sealed class IdentSubcommand : Subcommand
{
    public static readonly IdentSubcommand Pid = new(0x01, nameof(Pid));
    public static readonly IdentSubcommand DeviceName = new(0x02, nameof(DeviceName));
    public static readonly IdentSubcommand Type = new(0x03, nameof(Type));
    public static readonly IdentSubcommand SerialNumber = new(0x04, nameof(SerialNumber));
    public static readonly IdentSubcommand ExtSn = new(0x05, nameof(ExtSn));
    public static readonly IdentSubcommand Version = new(0x06, nameof(Version));
    public static readonly IdentSubcommand PrimHsType = new(0x07, nameof(PrimHsType));
    public static readonly IdentSubcommand AvailableSoftphones = new(0x08, nameof(AvailableSoftphones));

    private IdentSubcommand(byte id, string name) : base(Command.Ident, id, name) { }
}

/// <summary>Connection of child devices to a base or dongle.</summary>
public sealed class DeviceSubcommand : Subcommand
{
    public static readonly DeviceSubcommand AttachEvent = new(0x01, nameof(AttachEvent));
    public static readonly DeviceSubcommand DetachEvent = new(0x02, nameof(DetachEvent));

    private DeviceSubcommand(byte id, string name) : base(Command.Device, id, name) { }
}

public sealed class StatusSubcommand : Subcommand
{
    public static readonly StatusSubcommand HsBattery = new(0x01, nameof(HsBattery));

    private StatusSubcommand(byte id, string name) : base(Command.Status, id, name) { }
}

public sealed class LogSubcommand : Subcommand
{
    public static readonly LogSubcommand EventBool = new(0x01, nameof(EventBool));

    private LogSubcommand(byte id, string name) : base(Command.Log, id, name) { }
}

/// <summary>
/// Declares no instances, so the named lookup holds none for this group; received HidCommunication
/// subcommands take Subcommand.Get's fallback path.
/// </summary>
public sealed class HidCommunicationSubcommand : Subcommand
{
    private HidCommunicationSubcommand(byte id, string name) : base(Command.HidCommunication, id, name) { }
}

/// <summary>The reasons a device gives when it refuses a request.</summary>
public sealed class NackSubcommand : Subcommand
{
    public static readonly NackSubcommand TransmitFailed = new(0x01, nameof(TransmitFailed));
    public static readonly NackSubcommand IllegalParam = new(0x02, nameof(IllegalParam));
    public static readonly NackSubcommand IllegalAddr = new(0x03, nameof(IllegalAddr));
    public static readonly NackSubcommand UnknownCmd = new(0x04, nameof(UnknownCmd));
    public static readonly NackSubcommand UnknownSubCmd = new(0x05, nameof(UnknownSubCmd));

    private NackSubcommand(byte id, string name) : base(Command.Nack, id, name) { }

    /// <summary>
    /// Returns the subcommand unchanged when it already resolved to a named NACK reason. Otherwise
    /// it wraps only its id under the Nack command with a null name, so the name is built from the
    /// Nack command's name and the hex id. The given subcommand's command byte is not used, and the
    /// result is equal to any Nack subcommand with the same id.
    /// </summary>
    internal static NackSubcommand From(Subcommand subcommand) =>
        subcommand as NackSubcommand ?? new NackSubcommand(subcommand.Id, null);
}
