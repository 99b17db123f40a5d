/*
 * 0xFF00 falls in the HID vendor-defined usage page range.
 */
namespace Fenlario.NET.Sdk.GNP.Types
{
    internal enum GnUsagePage
    {
        GnProtocol = 0xFF00
    }
}
