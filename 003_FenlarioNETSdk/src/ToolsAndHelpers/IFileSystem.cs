/*
 * File access behind an interface: path resolution, text append and conditional delete.
 */
namespace Fenlario.NET.Sdk.ToolsAndHelpers
{
    internal interface IFileSystem
    {
        string GetPathRelativeToAssembly(string path);
        void AppendAllText(string path, string content);
        void DeleteIfExists(string path);
    }
}
