/*
 * Puts file-system calls behind IFileSystem and resolves relative paths against the folder of the
 * assembly that contains this code.
 */
namespace Fenlario.NET.Sdk.ToolsAndHelpers
{
    using System;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Wrapper of std io functions.
    /// </summary>
    internal class FileSystem : IFileSystem
    {
        /// <summary>
        /// Get path relative to assembly.
        /// </summary>
        /// <param name="path">Path to file.</param>
        public string GetPathRelativeToAssembly(string path)
        {
            if (Path.IsPathRooted(path))
            {
                // A rooted path is only normalized, so "/a/../b.txt" becomes "/b.txt".
                return Path.GetFullPath(path);
            }

            // Since WPF overwrites Environment.CurrentDirectory, we need to use the assembly location.
            string executeingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // For "logs/run.txt" the result is that file inside the assembly's folder, and any
            // ".." segments are collapsed by GetFullPath.
            return Path.GetFullPath(Path.Combine(executeingDirectory, path));
        }

        /// <summary>
        /// Same se File.AppendAllText.
        /// </summary>
        public void AppendAllText(string path, string contents)
        {
            // Creates the file if it is missing; otherwise appends to its end.
            File.AppendAllText(path, contents);
        }

        /// <summary>
        /// Deletes a file without throwing if file doesn't exist.
        /// </summary>
        public void DeleteIfExists(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
