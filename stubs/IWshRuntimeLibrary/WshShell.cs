/*
 * Stand-in for the Windows Script Host COM object model (IWshRuntimeLibrary), which is not on this
 * machine. It offers only what the start-at-login shortcut code calls: a shell that creates a
 * shortcut for a path, and a shortcut whose Save writes that file as plain key=value lines holding
 * the target, working folder and description.
 */
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface WshShell
    {
        /// <summary>
        /// Returns an IWshShortcut for the given file path; nothing is written until Save.
        /// </summary>
        object CreateShortcut(string PathLink);
    }

    public class WshShellClass : WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        string Description { get; set; }
        void Save();
    }

    class WshShortcut : IWshShortcut
    {
        readonly string fullName;

        public WshShortcut(string fullName)
        {
            this.fullName = fullName;
        }

        public string TargetPath { get; set; }
        public string WorkingDirectory { get; set; }
        public string Description { get; set; }

        public void Save()
        {
            File.WriteAllLines(fullName, new[]
            {
                "TargetPath=" + TargetPath,
                "WorkingDirectory=" + WorkingDirectory,
                "Description=" + Description
            });
        }
    }
}
