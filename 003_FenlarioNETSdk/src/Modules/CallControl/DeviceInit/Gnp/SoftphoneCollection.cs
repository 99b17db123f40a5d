/*
 * Decodes a count-prefixed list of softphone bytes; for example {2, 5, 7, 9} yields two entries, 5
 * and 7.
 */
using System.Linq;
using Fenlario.NET.Sdk.GNP.Types;

namespace Fenlario.NET.Sdk.Modules.CallControl.DeviceInit.Gnp
{
    internal static class SoftphoneCollection
    {
        public static DevicePreferredSoftphone[] Parse(byte[] data)
        {
            // If the count exceeds the bytes remaining, Take returns fewer entries without error.
            var count = data[0];
            return data.Skip(1).Take(count).Select(b => (DevicePreferredSoftphone)b).ToArray();
        }
    }
}
