/*
 * Removes what an install left behind and handles the self-deletion this requires. Run takes each
 * step in turn: the config entry, the settings and terms files, the per-user Apps & Features key,
 * the Start Menu folder and, optionally, the install folder. It catches and logs each failure so
 * later steps still run. When the program itself sits in the install folder, RelaunchFromTemp
 * starts a uniquely named temp copy with the same flags and paths. That copy, once done, can call
 * ScheduleSelfDelete to remove itself after it exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace TorvaNo
{
    internal static class Uninstaller
    {
        /// <summary>The exe the Start Menu shortcut runs: the uninstaller, the setup copy, or this program.</summary>
        public static string ProgramPath(InstallOptions o)
        {
            if (File.Exists(o.UninstallerPath)) return o.UninstallerPath;
            if (File.Exists(o.SetupCopyPath)) return o.SetupCopyPath;
            return Application.ExecutablePath;
        }

        public static bool RunningFromInstallDir(InstallOptions o)
        {
            try
            {
                string exe = Path.GetFullPath(Application.ExecutablePath);
                string dir = Path.GetFullPath(o.InstallDir);
                // The trailing separator stops a sibling folder that shares the prefix from
                // matching: with C:\App, an exe in C:\App2\ would otherwise count as inside.
                if (!dir.EndsWith("\\", StringComparison.Ordinal)) dir += "\\";
                return exe.StartsWith(dir, StringComparison.OrdinalIgnoreCase);
            }
            catch { return false; }
        }

        /// <summary>The program cannot delete the folder it is running from, so it copies itself to
        /// the temp folder and lets the copy do the work.</summary>
        public static void RelaunchFromTemp(InstallOptions o, bool quiet, bool auto, bool cli)
        {
            // A fresh GUID in the name keeps repeated uninstalls from colliding with an earlier
            // copy that is still running or not yet deleted.
            string copy = Path.Combine(Path.GetTempPath(), "BraroFen-Uninstall-" + Guid.NewGuid().ToString("N") + ".exe");
            File.Copy(Application.ExecutablePath, copy, true);
            var args = new StringBuilder("--uninstall");
            if (quiet) args.Append(" --quiet");
            if (auto) args.Append(" --auto");
            if (cli) args.Append(" --cli");
            args.Append(PathArguments(o));
            // The method returns right after starting the copy and does not wait for it to finish.
            Process.Start(copy, args.ToString());
        }

        /// <summary>The three paths as arguments, for the temp copy and the Apps &amp; Features entry.</summary>
        public static string PathArguments(InstallOptions o)
        {
            return " --install-dir \"" + o.InstallDir + "\" --settings-file \"" + o.SettingsFile + "\" --config \"" + o.ConfigFile + "\"";
        }

        /// <summary>Windows does not allow deleting an .exe while it runs. A ping gives this copy time to exit first.</summary>
        public static void ScheduleSelfDelete()
        {
            try
            {
                string exe = Application.ExecutablePath;
                string temp = Path.GetFullPath(Path.GetTempPath());
                // Only a copy in the temp folder deletes itself, so an installed or downloaded exe
                // run with --uninstall stays in place.
                if (!Path.GetFullPath(exe).StartsWith(temp, StringComparison.OrdinalIgnoreCase)) return;
                // ping -n 3 waits about two seconds, which lets this process exit before del runs;
                // the & runs del whatever ping returns.
                Process.Start(new ProcessStartInfo("cmd.exe", "/c ping -n 3 127.0.0.1 >nul & del /f /q \"" + exe + "\"")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                });
            }
            catch { /* the copy stays in the temp folder */ }
        }

        public static void Run(InstallOptions o, bool deleteProgram, Action<string> log)
        {
            log("Removing the TorvaNo entry from the ChatGPT config...");
            try { RemoveConfig(o, log); }
            catch (Exception ex) { log("Could not update " + o.ConfigFile + " (" + ex.Message + ")."); }

            log("Deleting the settings file...");
            try
            {
                if (File.Exists(o.SettingsFile)) { File.Delete(o.SettingsFile); log("Deleted " + o.SettingsFile); }
            }
            catch (Exception ex) { log("Could not delete " + o.SettingsFile + " (" + ex.Message +")."); }

            try
            {
                if (File.Exists(o.TermsFile)) { File.Delete(o.TermsFile); log("Deleted " + o.TermsFile); }
            }
            catch (Exception ex) { log("Could not delete " + o.TermsFile + " (" + ex.Message +")."); }

            log("Removing the Apps & Features entry...");
            try
            {
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(
                    @"Software\Microsoft\Windows\CurrentVersion\Uninstall\BraroFen", false);
            }
            catch (Exception ex) { log("Could not remove the registry entry (" + ex.Message + ")."); }

            Shortcuts.Remove();

            if (deleteProgram)
            {
                log("Deleting " + o.InstallDir + "...");
                try
                {
                    if (Directory.Exists(o.InstallDir)) { Directory.Delete(o.InstallDir, true); log("Deleted " + o.InstallDir); }
                }
                catch (Exception ex) { log("Some files in " + o.InstallDir + " could not be deleted (" + ex.Message + "). They can be removed by hand."); }
            }

            log("Your Workday sign-in is kept. Ask the assistant to call workday_logout before uninstalling if you want it removed too.");
        }

        private static void RemoveConfig(InstallOptions o, Action<string> log)
        {
            if (!File.Exists(o.ConfigFile)) { log("No ChatGPT config at " + o.ConfigFile + "."); return; }
            string text = File.ReadAllText(o.ConfigFile);
            string stripped = Toml.Strip(text);
            // If Strip's result equals the trimmed original, no entry was found, so the file is
            // left untouched and no backup is made.
            if (stripped == text.TrimEnd()) { log("No TorvaNo entry in " + o.ConfigFile + "."); return; }
            string backup = Toml.Backup(o.ConfigFile);
            // The original line ending is kept: any CRLF in the file makes CRLF the ending
            // appended. A config left empty is written as an empty file, and no BOM is written.
            string eol = text.IndexOf("\r\n", StringComparison.Ordinal) >= 0 ? "\r\n" : "\n";
            File.WriteAllText(o.ConfigFile, stripped.Length > 0 ? stripped + eol : "", new UTF8Encoding(false));
            log("Removed the TorvaNo entry from " + o.ConfigFile + (backup == null ? "" : " (previous file kept as " + Path.GetFileName(backup) + ")"));
        }
    }
}
