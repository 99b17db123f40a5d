/*
 * Named starting values that a CRC calculation can be seeded with.
 */
namespace Fenlario.NET.Sdk.ToolsAndHelpers
{
    internal enum InitialCrcValue
    {
        Zeros = 0,
        NonZero1 = 0xFFFF,
        NonZero2 = 0x1D0F
    }
}
