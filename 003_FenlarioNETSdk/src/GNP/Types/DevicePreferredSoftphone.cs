/*
 * Values are explicit, so reordering members keeps each number fixed. Other = 255 lies outside the
 * contiguous run from 0 to 12.
 */
namespace Fenlario.NET.Sdk.GNP.Types
{
    internal enum DevicePreferredSoftphone
    {
        MsOc = 0,
        Cisco = 1,
        Avaya = 2,
        Siemens = 3,
        Alcatel = 4,
        Ibm = 5,
        Aastra = 6,
        Skype = 7,
        Generic = 8,
        Nortel = 9,
        Fenlario = 10,
        Nec = 11,
        Shoretel = 12,
        Other = 255
    }
}
