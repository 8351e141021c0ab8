/*
 * Runs the built executable in a child process against a fresh home folder for each test, then
 * checks its exit code, its output and the files it leaves. The cases cover a dry run, refused
 * command lines, a headless uninstall of a hand-built install, an uninstall of a config without
 * the entry, and two installs followed by an uninstall. The default locations the tests expect lie
 * under home: .config, .local/share and .mono/registry.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TorvaNo.Tests
{
    public class CommandLineTests
    {
        /// <summary>
        /// A config with another table and CRLF endings; its content must come through install and
        /// uninstall unchanged.
        /// </summary>
        private const string Other = "[model]\r\nname = \"x\"\r\n\r\n[mcp_servers.other]\r\ncommand = \"y\"";

        [Fact]
        public void DryRunPrintsTheSettingsAndTheEntryAndWritesNothing()
        {
            string home = Exe.NewHome(), output;
            // Exit code 0 together with the empty home checked below shows that a dry run prints
            // but creates nothing.
            Assert.Equal(0, Exe.Run(home, out output, "--cli --dry-run " + Exe.Install));
            Assert.StartsWith("Dry run: nothing written.", output);
            // The expected path is the Unix form built from HOME.
            Assert.Contains("Settings file: " + home + "/.config/TorvaNo MCP/torvano.env", output);
            Assert.Contains("WORKDAY_CLIENT_ID=abc", output);
            Assert.Contains("Config file: " + home + "/.codex/config.toml", output);
            Assert.Contains("[mcp_servers.torvano]", output);
            Assert.Empty(Directory.GetFileSystemEntries(home));
        }

        /// <summary>
        /// Each case pairs a command line with an exit code and a fragment of the error: a missing
        /// value exits with 2, and an invalid or incomplete install exits with 1.
        /// </summary>
        [Theory]
        [InlineData("--cli --port", 2, "Error: --port needs a value.")]
        [InlineData("--cli --port abc " + Exe.Install, 1, "Error: --port must be a number")]
        [InlineData("--cli --secret s3 --auth-url https://a.example --token-url https://t.example", 1, "Error: --client-id is required.")]
        [InlineData("--cli " + Exe.Install, 1, "then add --accept-terms to confirm")]
        public void MistakesOnTheLineAreRefused(string line, int exitCode, string message)
        {
            string home = Exe.NewHome(), output;
            Assert.Equal(exitCode, Exe.Run(home, out output, line));
            Assert.Contains(message, output);
            // No case may create anything in home, so each refusal happens before any write.
            Assert.Empty(Directory.GetFileSystemEntries(home));
        }

        [Theory]
        [InlineData("--uninstall --quiet", false)]
        [InlineData("--uninstall --cli", false)]
        [InlineData("--uninstall --quiet --keep-files", true)]
        public void HeadlessUninstallRemovesWhatTheInstallMade(string mode, bool keepFiles)
        {
            string home = Exe.NewHome(), output;
            // A minimal install laid out by hand: an empty placeholder uninstaller, the settings
            // file, the terms file, and a config whose entry has an env sub-table.
            string dir = Path.Combine(home, "app"), settings = Path.Combine(home, "cfg", "torvano.env"), config = Path.Combine(home, "config.toml");
            Directory.CreateDirectory(dir);
            Directory.CreateDirectory(Path.GetDirectoryName(settings));
            File.WriteAllText(Path.Combine(dir, "Uninstall.exe"), "");
            File.WriteAllText(settings, "WORKDAY_CLIENT_ID=abc");
            File.WriteAllText(Path.Combine(home, "cfg", "terms-accepted.txt"), "accepted");
            File.WriteAllText(config, "[model]\r\nname = \"x\"\r\n\r\n[mcp_servers.torvano]\r\ncommand = \"node.exe\"\r\n[mcp_servers.torvano.env]\r\nA = \"1\"\r\n\r\n[mcp_servers.other]\r\ncommand = \"y\"\r\n");

            Assert.Equal(0, Exe.Run(home, out output, mode + " --install-dir " + dir + " --settings-file " + settings + " --config " + config));
            Assert.Contains("Removed the TorvaNo entry from " + config, output);
            // Both the entry table and its sub-table are removed; every other line and the CRLF
            // endings stay.
            Assert.Equal("[model]\r\nname = \"x\"\r\n\r\n[mcp_servers.other]\r\ncommand = \"y\"\r\n", File.ReadAllText(config));
            // Exactly one backup is made before the config is rewritten.
            Assert.Single(Directory.GetFiles(home, "config.toml.*.bak"));
            Assert.False(File.Exists(settings));
            // The terms file is removed too, leaving the settings folder empty.
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(settings)));
            // With --keep-files the install folder remains; otherwise it is deleted.
            Assert.Equal(keepFiles, Directory.Exists(dir));
        }

        [Fact]
        public void UninstallLeavesAConfigWithoutTheEntryUntouched()
        {
            string home = Exe.NewHome(), output, config = Path.Combine(home, "config.toml");
            File.WriteAllText(config, Other + "\r\n");
            Assert.Equal(0, Exe.Run(home, out output, "--uninstall --quiet --config " + config));
            Assert.Contains("No TorvaNo entry in " + config, output);
            // Without an entry the file is left byte for byte and no backup is made, so the config
            // is the only file in home.
            Assert.Equal(Other + "\r\n", File.ReadAllText(config));
            Assert.Single(Directory.GetFiles(home));
        }

        [Fact]
        public void InstallTwiceThenUninstall()
        {
            string home = Exe.NewHome(), output, config = Path.Combine(home, ".codex", "config.toml");
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            File.WriteAllText(config, Other + "\r\n");
            string app = Path.Combine(home, ".local", "share", "TorvaNo MCP"), settings = Path.Combine(home, ".config", "TorvaNo MCP");
            string registry = Path.Combine(home, ".mono", "registry", "CurrentUser", "software", "microsoft", "windows", "currentversion", "uninstall", "brarofen");

            Assert.Equal(0, Exe.Run(home, out output, "--cli --accept-terms " + Exe.Install));
            // The second install must replace the entry rather than add a second one, and must
            // write the new scopes.
            Assert.Equal(0, Exe.Run(home, out output, "--cli --accept-terms --scopes wd:read " + Exe.Install));
            Assert.Contains("Done. Quit the ChatGPT desktop app completely", output);
            Assert.True(File.Exists(Path.Combine(app, "server", "index.js")));
            Assert.True(File.Exists(Path.Combine(app, "Uninstall.exe")));
            Assert.Contains("WORKDAY_SCOPES=wd:read", File.ReadAllText(Path.Combine(settings, "torvano.env")));
            Assert.True(File.Exists(Path.Combine(settings, "terms-accepted.txt")));
            string text = File.ReadAllText(config);
            // The earlier content comes first, then a blank line, then the entry with CRLF
            // endings.
            Assert.StartsWith(Other + "\r\n\r\n[mcp_servers.torvano]\r\n", text);
            Assert.Single(Regex.Matches(text, @"\[mcp_servers\.torvano\]").Cast<Match>());
            Assert.Contains("--uninstall --install-dir", File.ReadAllText(Path.Combine(registry, "values.xml")));
            // Two backups, one for each install, since each rewrite first copies the existing
            // file.
            Assert.Equal(2, Directory.GetFiles(Path.GetDirectoryName(config), "*.bak").Length);

            // No paths are given, so the uninstall uses the defaults that both installs used.
            Assert.Equal(0, Exe.Run(home, out output, "--uninstall --quiet"));
            Assert.Equal(Other + "\r\n", File.ReadAllText(config));
            Assert.False(Directory.Exists(app));
            Assert.Empty(Directory.GetFiles(settings));
            // The uninstall registry key has been deleted.
            Assert.False(Directory.Exists(registry));
        }
    }
}
