/*
 * Transport logging settings, disabled by default. Environment variables such as %TEMP% in the log
 * path are expanded both for the default path and on every assignment.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Configuration
{
    internal class TransportLoggingConfiguration
    {
        public const string DefaultLogPath = "transport.log";

        private string logPath = Environment.ExpandEnvironmentVariables(DefaultLogPath);
        public bool Enabled { get; set; } = false;

        public string LogPath 
        {
            get => logPath;
            set => logPath = Environment.ExpandEnvironmentVariables(value);
        }
    }
}
