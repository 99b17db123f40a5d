/*
 * Supplies the config subcommand used both to read and to write the preferred softphone.
 */
using Fenlario.NET.Sdk.GnProtocol;

namespace Fenlario.NET.Sdk.Modules.CallControl.DeviceInit.Gnp
{
    internal static class SoftphoneCommand
    {
        internal static Subcommand PreferredSoftphone() => Command.Config.GetSubcommand(0x22);
    }
}
