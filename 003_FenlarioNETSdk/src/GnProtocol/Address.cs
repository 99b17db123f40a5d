namespace Fenlario.NET.Sdk.GnProtocol;

/// <summary>
/// A one-byte GNP endpoint: the PC, a base or dongle, a cradle or a headset behind one of them.
/// </summary>
public sealed class Address : Enumeration
{
    public static readonly Address Pc = new(0x01, nameof(Pc));
    public static readonly Address Mobile = new(0x02, nameof(Mobile));
    public static readonly Address Base = new(0x03, nameof(Base));
    public static readonly Address Cradle = new(0x04, nameof(Cradle));
    public static readonly Address Headset1 = new(0x05, nameof(Headset1));
    public static readonly Address Headset2 = new(0x06, nameof(Headset2));
    public static readonly Address HeadsetViaUsb = new(0x07, nameof(HeadsetViaUsb));
    public static readonly Address HeadsetViaCradle = new(0x08, nameof(HeadsetViaCradle));

    private static readonly Dictionary<int, Address> Known = GetDeclared<Address>().ToDictionary(a => a.Id);

    private Address(int id, string name) : base(id, name)
    {
    }

    public static IEnumerable<Address> GetAll() => Known.Values;

    /// <summary>The named address with this id, or an unnamed one for any other byte.</summary>
    public static Address Get(int id) =>
        Known.TryGetValue(id, out var address) ? address : new Address((byte)id, $"0x{id:X2}");

    public static explicit operator byte(Address address) => (byte)address.Id;
}
