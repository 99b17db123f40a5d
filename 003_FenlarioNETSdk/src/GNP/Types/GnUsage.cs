/*
 * Usage id for GN protocol data within its usage page.
 */
namespace Fenlario.NET.Sdk.GNP.Types
{
    internal enum GnUsage
    {
        Data = 0x01
    }
}
