using System;
using System.IO;

namespace TorvaNo
{
    /// <summary>What an install or uninstall works on: the paths, the OAuth settings for the
    /// server and the entry's approval. The defaults are the per-user locations.</summary>
    internal sealed class InstallOptions
    {
        public string InstallDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TorvaNo MCP");
        public string SettingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TorvaNo MCP", "torvano.env");
        public string ConfigFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".codex", "config.toml");
        public string ClientId = "";
        public string ClientSecret = "";
        public string AuthUrl = "";
        public string TokenUrl = "";
        // The local port that the OAuth sign-in redirects back to.
        public int Port = 8765;
        public string Scopes = "";
        public string LicenseKey = "";
        public string Approval = "prompt";
        public bool AcceptTerms;

        // The paths below follow InstallDir and SettingsFile, so they stay right when those are
        // changed on the command line or in the dialogue.
        public string UninstallerPath { get { return Path.Combine(InstallDir, "Uninstall.exe"); } }
        public string SetupCopyPath { get { return Path.Combine(InstallDir, "Setup.exe"); } }
        public string TermsFile { get { return Path.Combine(Path.GetDirectoryName(SettingsFile), "terms-accepted.txt"); } }
        public string ServerPath { get { return Path.Combine(InstallDir, "server", "index.js"); } }
    }
}
