/*
 * Performs the install. It copies the server folder that ships beside the executable into the
 * install folder, writes the settings file and the terms-accepted file, and replaces the server's
 * table in the TOML config. It then copies the running executable in as the uninstaller and
 * registers it under the per-user uninstall registry key. Each step reports through the log
 * callback. An exception from any step but the shortcut stops the run where it is, and the earlier
 * steps stay in place.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace TorvaNo
{
    /// <summary>Sets up what Uninstaller.Run removes, reporting each step through the log.</summary>
    internal sealed class Installer
    {
        private readonly InstallOptions o;
        private readonly Action<string> log;

        public Installer(InstallOptions o, Action<string> log)
        {
            this.o = o;
            this.log = log;
        }

        public void Run()
        {
            // The server's files ship in a folder named server beside this exe.
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "server");
            // Checked first, so a missing source folder fails before anything is written.
            if (!Directory.Exists(source)) throw new DirectoryNotFoundException("The server files are missing: " + source + " not found.");
            log("Copying the server files to " + o.InstallDir + "...");
            // ServerPath's folder is InstallDir\server, so the copied files land where ServerPath
            // points.
            CopyFolder(source, Path.GetDirectoryName(o.ServerPath));

            log("Writing the settings file " + o.SettingsFile + "...");
            Directory.CreateDirectory(Path.GetDirectoryName(o.SettingsFile));
            // UTF8Encoding(false) writes no byte-order mark, so the file starts directly with the
            // first key.
            File.WriteAllText(o.SettingsFile, EnvFile.Build(o), new UTF8Encoding(false));
            // TermsFile lies in the settings file's folder, which the line above created. The
            // current time is written in the "u" pattern.
            File.WriteAllText(o.TermsFile, "Licence Agreement, Terms of use and Privacy notice accepted on " + DateTime.Now.ToString("u") + Environment.NewLine);

            log("Adding the TorvaNo entry to the ChatGPT config...");
            AddConfig();

            log("Copying the uninstaller to " + o.UninstallerPath + "...");
            // Overwrites a copy from an earlier install. The registry entry below starts this copy
            // with --uninstall.
            File.Copy(Application.ExecutablePath, o.UninstallerPath, true);

            log("Adding the Apps & Features entry...");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\BraroFen"))
            {
                key.SetValue("DisplayName", "TorvaNo MCP");
                key.SetValue("InstallLocation", o.InstallDir);
                // The arguments from Uninstaller.PathArguments follow --uninstall; the
                // command-line tests expect --install-dir among them.
                key.SetValue("UninstallString", "\"" + o.UninstallerPath + "\" --uninstall" + Uninstaller.PathArguments(o));
            }

            // A shortcut failure is only logged, so the install still finishes and reports
            // success.
            try { Shortcuts.Create(o); log("Created the Start Menu shortcut in " + Shortcuts.Folder); }
            catch (Exception ex) { log("Could not create the Start Menu shortcut (" + ex.Message + ")."); }
        }

        private void AddConfig()
        {
            // A missing config is treated as empty, so the new file holds just the block.
            string text = File.Exists(o.ConfigFile) ? File.ReadAllText(o.ConfigFile) : "";
            // An entry from an earlier install is replaced, not repeated.
            string stripped = Toml.Strip(text);
            // The backup is taken before the write below and is null when no config existed yet.
            string backup = Toml.Backup(o.ConfigFile);
            // Keeps the file's line endings: any CRLF means CRLF for the new block, otherwise LF,
            // and empty text gives LF.
            string eol = text.IndexOf("\r\n", StringComparison.Ordinal) >= 0 ? "\r\n" : "\n";
            string block = string.Join(eol, Toml.Block("node.exe", o.ServerPath, o.SettingsFile, o.Approval, true));
            Directory.CreateDirectory(Path.GetDirectoryName(o.ConfigFile));
            // Kept content, one blank line, the block, then a final line end. Content ending in
            // CRLF comes out as that content, CRLF CRLF, then the table header.
            File.WriteAllText(o.ConfigFile, (stripped.Length > 0 ? stripped + eol + eol : "") + block + eol, new UTF8Encoding(false));
            log("Added the TorvaNo entry to " + o.ConfigFile + (backup == null ? "" : " (previous file kept as " + Path.GetFileName(backup) + ")"));
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            // Recurses into each subfolder. Existing files are overwritten, and extra files
            // already in the target stay.
            foreach (string dir in Directory.GetDirectories(from)) CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }
}
