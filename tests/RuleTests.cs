/*
 * Calls Toml, InputCheck and Uninstaller directly, with no child process. The tests cover
 * stripping tables by exact name, escaping paths in the TOML block, refusing bad addresses and
 * approvals, and an uninstall that carries on past a locked config.
 */
using System;
using System.IO;
using Xunit;

namespace TorvaNo.Tests
{
    public class RuleTests
    {
        [Fact]
        public void StripKeepsTablesThatOnlyShareTheEntrysPrefix()
        {
            // torvano_old begins with the entry's name but is neither the table nor a dotted
            // sub-table, so it stays. The trailing newline is trimmed.
            string text = "[mcp_servers.torvano_old]\nx = 1\n[mcp_servers.torvano]\nenabled = true\n";
            Assert.Equal("[mcp_servers.torvano_old]\nx = 1", Toml.Strip(text));
        }

        [Fact]
        public void BlockEscapesTheBackslashesOfWindowsPaths()
        {
            string[] lines = Toml.Block("node.exe", @"C:\Users\a\server\index.js", @"C:\Users\a\torvano.env", "auto", false);
            // Each backslash is doubled inside the quoted TOML string.
            Assert.Contains(@"args = [""C:\\Users\\a\\server\\index.js""]", lines);
            Assert.Contains(@"env = { TORVANO_SETTINGS = ""C:\\Users\\a\\torvano.env"" }", lines);
            Assert.Contains("enabled = false", lines);
        }

        [Theory]
        [InlineData("ftp://wd.example/token", "prompt", "--token-url must be an absolute http or https address.")]
        [InlineData("https://wd.example/token", "always", "--approval must be prompt or auto.")]
        public void AllRefusesWhatAnInstallCantWorkWith(string tokenUrl, string approval, string message)
        {
            // Every other field is valid, so the message can only come from the field under test.
            var o = new InstallOptions { ClientId = "abc", ClientSecret = "s3", AuthUrl = "https://wd.example/auth", TokenUrl = tokenUrl, Approval = approval };
            Assert.Equal(message, Assert.Throws<ArgumentException>(() => InputCheck.All(o)).Message);
        }

        [Fact]
        public void UninstallGoesOnWhenTheConfigIsLocked()
        {
            string home = Exe.NewHome(), log = "";
            var o = new InstallOptions { InstallDir = Path.Combine(home, "app"), SettingsFile = Path.Combine(home, "torvano.env"), ConfigFile = Path.Combine(home, "config.toml") };
            Directory.CreateDirectory(o.InstallDir);
            File.WriteAllText(o.SettingsFile, "WORKDAY_CLIENT_ID=abc");
            File.WriteAllText(o.ConfigFile, "[mcp_servers.torvano]\ncommand = \"node\"\n");
            // FileShare.None keeps the uninstall from opening the config while this stream is
            // open.
            using (new FileStream(o.ConfigFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Uninstaller.Run(o, true, line => log += line + "\n");
            // The failure is only logged, and the settings file and install folder are still
            // removed.
            Assert.Contains("Could not update " + o.ConfigFile, log);
            Assert.False(File.Exists(o.SettingsFile));
            Assert.False(Directory.Exists(o.InstallDir));
        }
    }
}
