/*
 * Drives the setup and uninstall forms inside the test process. Each test fills fields, clicks
 * buttons through PerformClick, then checks the output box, the files, the config and the registry
 * key. Paths points every location into a fresh home folder, and after a successful setup the test
 * calls Uninstaller.Run itself to remove what was made.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace TorvaNo.Tests
{
    /// <summary>The dialogues, opened under Xvfb in this process. What the install puts in this
    /// process's registry and Start Menu folder the tests take away again.</summary>
    public class DialogueTests
    {
        private static InstallOptions Paths(string home)
        {
            // Only the three paths are set; the OAuth fields keep their empty defaults unless a
            // test sets them.
            return new InstallOptions { InstallDir = Path.Combine(home, "app"), SettingsFile = Path.Combine(home, "cfg", "torvano.env"), ConfigFile = Path.Combine(home, "config.toml") };
        }

        [Theory]
        [InlineData("abc", true)]
        [InlineData("", false)]
        public void SetupInstallsWhatTheFieldsSay(string clientId, bool installs)
        {
            InstallOptions o = Paths(Exe.NewHome());
            // The form is built from parsed arguments, so its path fields already hold the test
            // folder.
            using (var form = new SetupForm(Arguments.Parse(new[] { "--setup", "--install-dir", o.InstallDir, "--settings-file", o.SettingsFile, "--config", o.ConfigFile })))
            {
                form.Show();
                form.clientId.Text = clientId;
                form.secret.Text = "s3";
                form.authUrl.Text = "https://wd.example/auth";
                form.tokenUrl.Text = "https://wd.example/token";
                form.accept.Checked = true;
                // PerformClick raises Click synchronously, so the install has finished before the
                // asserts below.
                form.install.PerformClick();
                if (installs)
                {
                    Assert.Contains("Done.", form.output.Text);
                    Assert.Contains("WORKDAY_CLIENT_ID=abc", File.ReadAllText(o.SettingsFile));
                    // No config existed beforehand, so the file starts with the entry.
                    Assert.StartsWith("[mcp_servers.torvano]", File.ReadAllText(o.ConfigFile));
                    Uninstaller.Run(o, true, _ => { });
                }
                else
                {
                    // An empty client id fails the first check. Trim drops the line end that the
                    // log adds.
                    Assert.Equal("Error: --client-id is required.", form.output.Text.Trim());
                    Assert.False(File.Exists(o.ConfigFile) || File.Exists(o.SettingsFile) || Directory.Exists(o.InstallDir));
                }
            }
        }

        [Fact]
        public void UninstallRemovesWhatTheInstallMade()
        {
            InstallOptions o = Paths(Exe.NewHome());
            o.ClientId = "abc";
            // Calling Installer directly skips validation, so setting ClientId is enough.
            new Installer(o, _ => { }).Run();
            using (var form = new UninstallForm(o))
            {
                form.Show();
                Assert.Contains(o.ConfigFile, form.output.Text);
                form.uninstall.PerformClick();
                Assert.Contains("Your Workday sign-in is kept.", form.output.Text);
            }
            Assert.DoesNotContain("torvano", File.ReadAllText(o.ConfigFile));
            Assert.False(File.Exists(o.SettingsFile));
            Assert.False(Directory.Exists(o.InstallDir));
            // A null result from OpenSubKey shows the uninstall key was removed.
            Assert.Null(Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\BraroFen"));
        }
    }
}
