using NuGet.Versioning;
using System;
using System.Linq;

namespace Fenlario.NET.Sdk.Core
{
    internal class VersionParser : IVersionParser
    {
        public NuGet.Versioning.SemanticVersion Parse(string versionString)
        {
            // The limit of 2 splits only at the first hyphen, so hyphens inside the suffix
            // survive.
            var parts = versionString.Split(new[] { '-' }, 2);
            var nugetVersionString = string.Join(".", parts[0].Split('.').Take(3));
            
            versionString = nugetVersionString;
            
            if (parts.Length > 1)
                versionString += "-"+parts[1];
            
            return NuGet.Versioning.SemanticVersion.Parse(versionString);
        }
    }
}
