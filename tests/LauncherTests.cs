using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace SetupLauncher.Tests
{
    // Starts the built launcher under Mono, as a user would, with its own LOCALAPPDATA and TMP.
    public class LauncherTests : IDisposable
    {
        /// <summary>
        /// Climbs from the test output folder to the launcher's Debug build.
        /// </summary>
        private static readonly string Launcher = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../src/bin/Debug/net48/SetupLauncher.exe"));
        private readonly string _root = Directory.CreateTempSubdirectory().FullName;

        /// <summary>
        /// Expected unpack folder, under the temporary root.
        /// </summary>
        private string Target => Path.Combine(_root, "Downloaded Installations", "easymap_12_2_x86", "ede146c9-2fb6-4efb-a1dd-030bcc9de711");

        /// <summary>
        /// Read fresh on each access, after the launcher has written it.
        /// </summary>
        private string Log => File.ReadAllText(Path.Combine(_root, "ede146c9-2fb6-4efb-a1dd-030bcc9de711.log"));

        private (int ExitCode, string[] Output) Run(string localAppData, params string[] arguments)
        {
            var start = new ProcessStartInfo("mono") { WorkingDirectory = _root, RedirectStandardOutput = true };
            start.ArgumentList.Add(Launcher);
            foreach (var argument in arguments)
            {
                start.ArgumentList.Add(argument);
            }
            // Lets Mono treat Windows-style paths case-insensitively.
            start.Environment["MONO_IOMAP"] = "all";
            start.Environment["LOCALAPPDATA"] = localAppData;
            // Both names are set so either temp lookup lands in the root.
            start.Environment["TMP"] = start.Environment["TMPDIR"] = _root;

            using (var process = Process.Start(start))
            {
                // Output is read before waiting, so a full pipe cannot stall the child.
                var output = process.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }

        [Fact]
        public void LaunchUnpacksAndRunsTheInstallerWithTheArguments()
        {
            var (exitCode, output) = Run(_root, "/S", "/D=my dir", "/N=\"a b\"");

            // The quotes around a b are removed, and the fourth line is the working directory.
            Assert.Equal(new[] { "/S", "/D=my dir", "/N=a b", _root }, output[..4]);
            Assert.True(File.Exists(Path.Combine(Target, "easymap_12_2_x86.exe")));
            Assert.Equal(3, exitCode);
        }

        [Fact]
        public void FolderThatCannotBeMadeIsLoggedAndReturnsOne()
        {
            var file = Path.Combine(_root, "file");
            File.WriteAllText(file, "");

            // LOCALAPPDATA names a file, so no folder can be made inside it.
            Assert.Equal(1, Run(file, "/S").ExitCode);
            Assert.Contains("System.IO.IOException", Log);
        }

        [Fact]
        public void FileThatCannotBeUnpackedIsLoggedAndTheInstallerStillRuns()
        {
            // A folder with the config file's name blocks that file, and exit code 2 shows the
            // installer still got both arguments.
            Directory.CreateDirectory(Path.Combine(Target, "easymap_12_2_x86.exe.config"));

            Assert.Equal(2, Run(_root, "/S", "/Q").ExitCode);
            Assert.Contains("easymap_12_2_x86.exe.config", Log);
        }

        public void Dispose() => Directory.Delete(_root, true);
    }
}
