/*
 * Unpacks the embedded resources under the SetupLauncher.files. prefix into the expanded folder
 * from Config. It then runs the installer from there with the launcher's own arguments and returns
 * the installer's exit code. Errors collect in _log, which is written to the user temp directory
 * on exit only if it is not empty.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace SetupLauncher
{
    internal static class Program
    {
        /// <summary>
        /// Shared error text; it stays empty on success, so no log file is written.
        /// </summary>
        private static string _log = string.Empty;

        private static void CopyResourceFiles(string path)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // The rest of each resource name, dots included, becomes the file name in the folder.
            foreach (var resource in assembly.GetManifestResourceNames().Where(n => n.StartsWith("SetupLauncher.files.")))
            {
                var relative = resource.Replace("SetupLauncher.files.", "");

                try
                {
                    using (var resourceStream = assembly.GetManifestResourceStream(resource))
                    using (var destinationStream = File.Open(Path.Combine(path, relative), FileMode.Create, FileAccess.Write))
                    {
                        resourceStream.CopyTo(destinationStream);
                    }
                }
                catch (Exception ex)
                {
                    _log += $"{relative}\r\n{ex}\r\n";
                }
            }
        }

        private static int Execute(string path, string[] arguments)
        {
            var process = new Process();
            // The child keeps the launcher's working directory, not the extraction folder, so
            // relative arguments resolve as they would for the launcher.
            process.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
            process.StartInfo.FileName = Path.Combine(path, Config.Program);
            process.StartInfo.Arguments = GetArguments(arguments);

            if (!process.Start())
            {
                return process.ExitCode;
            }

            process.WaitForExit();
            return process.ExitCode;
        }

        private static string GetArguments(string[] arguments)
        {
            bool first = true;
            var result = new StringBuilder();
            foreach (var argument in arguments)
            {
                // GetCommandLineArgs puts the launcher's own path first, so that element is
                // dropped.
                if (first)
                {
                    first = false;
                    continue;
                }

                // For example, C:\My Files becomes "C:\My Files". Every argument, including the
                // last, is followed by a space.
                if (argument.Contains(" ") && !argument.Contains("\""))
                {
                    result.Append("\"" + argument + "\" ");
                    continue;
                }

                result.Append(argument + " ");
            }
            return result.ToString();
        }

        [STAThread]
        private static int Main()
        {
            try
            {
                var arguments = Environment.GetCommandLineArgs();

                try
                {
                    var temporaryFolder = Environment.ExpandEnvironmentVariables(Config.TempFolder);
                    Directory.CreateDirectory(temporaryFolder);

                    CopyResourceFiles(temporaryFolder);

                    return Execute(temporaryFolder, arguments);
                }
                catch (Exception ex)
                {
                    _log += $"{ex}\r\n";
                    // Any failure in setup or start gives exit code 1.
                    return 1;
                }
            }
            finally
            {
                try
                {
                    if (!string.IsNullOrEmpty(_log))
                    {
                        // The log is named after the folder path's last segment. Write errors are
                        // swallowed so they cannot replace the return value.
                        var logName = Path.GetFileName(Config.TempFolder);
                        File.WriteAllText(Path.Combine(Path.GetTempPath(), logName + ".log"), _log);
                    }
                }
                catch
                {
                }
            }
        }
    }
}
