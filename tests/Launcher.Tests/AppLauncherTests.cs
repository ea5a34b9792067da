using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Launcher.Tests
{
    // The launcher holds a named mutex while it runs, so its runs stay in this one class, which
    // xunit runs one test at a time.
    public class AppLauncherTests : IDisposable
    {
        private static readonly string BuildFolder = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Each test gets a fresh folder, because xunit builds a new instance for each test, so one
        /// test's layout never reaches another.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "launcher-" + Guid.NewGuid().ToString("N"));

        public AppLauncherTests()
        {
            Directory.CreateDirectory(root);
            File.Copy(Path.Combine(BuildFolder, "Launcher.exe"), Path.Combine(root, "Launcher.exe"));
            File.Copy(Path.Combine(BuildFolder, "CommonHelper.dll"), Path.Combine(root, "CommonHelper.dll"));
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private string PutStandIn(string folder)
        {
            string dir = Path.Combine(root, folder);
            Directory.CreateDirectory(dir);
            string exe = Path.Combine(dir, "Welbeno.exe");
            File.Copy(Path.Combine(BuildFolder, "Welbeno.exe"), exe);
            return exe;
        }

        // Runs the launcher and returns what the program that it started printed.
        private string RunLauncher(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(root, "Launcher.exe"), arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            {
                // Reads all output before WaitForExit, since waiting first could block once the
                // pipe fills.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                // Trim drops the line ending that WriteLine adds, and gives an empty string when
                // nothing printed.
                return output.Trim();
            }
        }

        [Fact]
        public void StartsTheStandInInItsOwnFolder_PassingOverAFolderWithoutADot()
        {
            PutStandIn("v1");
            string exe = PutStandIn("");

            Assert.Equal("Welbeno stand-in: " + exe + " args: []", RunLauncher(""));
        }

        [Fact]
        public void StartsTheStandInInTheNewestVersionFolder()
        {
            PutStandIn("v1.2");
            PutStandIn("v1.10");
            PutStandIn("v1.9.5");
            string exe = PutStandIn("v2.0");

            Assert.Equal("Welbeno stand-in: " + exe + " args: []", RunLauncher(""));
        }

        [Fact]
        public void NoPowerHandsTheStartedProgramExplorerExe()
        {
            string exe = PutStandIn("");

            Assert.Equal("Welbeno stand-in: " + exe + " args: [explorer.exe]", RunLauncher("NoPower"));

            // The "runas" restart must hand the elevated launcher what keeps nopower. A script
            // takes the restarted launcher's place and writes down its arguments.
            string script = Path.Combine(root, "restart.sh");
            // The script writes a temporary file and then renames it, so the .args file appears
            // only when it is complete.
            File.WriteAllText(script, "#!/bin/sh\necho \"$@\" > \"$0.tmp\" && mv \"$0.tmp\" \"$0.args\"\n");
            // Without the execute bit the shebang script could not be started directly.
            Process.Start("chmod", "+x " + script).WaitForExit();
            Type.GetType("Launcher.AppLauncher, Launcher").GetMethod("StartProcess").Invoke(null, new object[] { script, true, "runas" });
            // Polls up to 100 times at 100 ms, about ten seconds, for the restarted script to
            // finish.
            for (int i = 0; i < 100 && !File.Exists(script + ".args"); i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            // Feeding the recorded arguments back must give the same result as the NoPower run
            // did.
            Assert.Equal("Welbeno stand-in: " + exe + " args: [explorer.exe]", RunLauncher(File.ReadAllText(script + ".args").Trim()));
        }

        [Fact]
        public void StartsNothingWhenNoExeIsTheProgram()
        {
            Directory.CreateDirectory(Path.Combine(root, "v3.0"));
            // v3.0 is a version folder, but it holds only another executable and no Welbeno.exe.
            File.Copy(Path.Combine(root, "Launcher.exe"), Path.Combine(root, "v3.0", "Other.exe"));

            Assert.Equal("", RunLauncher(""));
            // The launcher must also write no exception.log into its own folder.
            Assert.False(File.Exists(Path.Combine(root, "exception.log")));
        }
    }
}
