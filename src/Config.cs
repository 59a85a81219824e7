/*
 * Names the installer executable and the per-user folder, holding an environment variable to
 * expand, where it is unpacked.
 */
using System.IO;

namespace SetupLauncher
{
    internal static class Config
    {
        public static string GetCmd(string path) => Path.Combine(path, Program);
        public static readonly string TempFolder = "%LOCALAPPDATA%\\Downloaded Installations\\easymap_12_2_x86\\ede146c9-2fb6-4efb-a1dd-030bcc9de711";
        public static readonly string Program = "easymap_12_2_x86.exe";
    }
}
