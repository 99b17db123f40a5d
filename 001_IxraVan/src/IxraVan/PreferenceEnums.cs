/*
 * Declares two enums: environments whose Description text matches their names, and a geolocation
 * permission whose default value, Unknown, comes first.
 */
using System.ComponentModel;

namespace IxraVan
{
    public enum ZenreFenEnvironment
    {
        [Description("Production")]Production,
        [Description("Dev")]Dev,
        [Description("Test")]Test,
        [Description("Staging")]Staging,
        [Description("DevBeta")]DevBeta,
        [Description("LocalDev")]LocalDev,
        [Description("LocalStaging")]LocalStaging
    };

    public enum GeolocationPermission
    {
        Unknown,
        Allowed,
        Forbidden
    }
}
