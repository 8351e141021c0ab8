using System;
using System.Diagnostics;
using System.IO;

namespace TorvaNo.Tests
{
    /// <summary>Runs the built TorvaNo.exe under Mono with HOME set to the test's own folder, so
    /// that its registry and default folders are the test's.</summary>
    internal static class Exe
    {
        public const string Install = "--client-id abc --secret s3 --auth-url https://wd.example/auth --token-url https://wd.example/token";

        public static string NewHome()
        {
            string home = Path.Combine(Path.GetTempPath(), "torvano-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            return home;
        }

        /// <summary>The line goes to the program as it is, so the paths on it must have no spaces.</summary>
        public static int Run(string home, out string output, string line)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TorvaNo.exe");
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + line)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["HOME"] = home;
            start.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            start.EnvironmentVariables.Remove("XDG_DATA_HOME");
            using (Process p = Process.Start(start))
            {
                output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }
    }
}
