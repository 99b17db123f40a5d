/*
 * Turns a version string into a NuGet semantic version.
 */
namespace Fenlario.NET.Sdk.Core;

internal interface IVersionParser
{
    NuGet.Versioning.SemanticVersion Parse(string versionString);
}
