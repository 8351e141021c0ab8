/*
 * Picks one of three ways to run from the parsed command line: the uninstall dialogue, a console
 * run, or the setup dialogue. An empty command line is treated as --uninstall, and that dialogue
 * opens unless --cli, --quiet or --auto is also given. A console run attaches to a console first
 * and turns any exception into exit code 1. A console uninstall either hands off to a temporary
 * copy or removes everything itself. A console install validates the options and requires
 * --accept-terms unless --dry-run is given. It then either prints what would be written or runs
 * the installer.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace TorvaNo
{
    /// <summary>With no arguments it opens the uninstall dialogue (UninstallForm); other
    /// arguments run the setup dialogue or the command-line modes.</summary>
    internal static class Program
    {
        /// <summary>What an install prints at its end, here and in the setup dialogue.</summary>
        internal static readonly string[] DoneLines =
        {
            "",
            "Done. Quit the ChatGPT desktop app completely and reopen it, then start a new chat.",
            "Ask: call workday_auth_status, then workday_login."
        };

        [STAThread]
        private static int Main(string[] args)
        {
            if (args == null || args.Length == 0) args = new[] { "--uninstall" };

            Arguments cli;
            try { cli = Arguments.Parse(args); }
            catch (Exception ex)
            {
                ConsoleOut.Attach();
                ConsoleOut.Line("Error: " + ex.Message);
                return 2;
            }

            // These flags mark an unattended or console run, so any of them keeps the dialogue
            // from opening even when --uninstall is present.
            if (cli.Has("--uninstall") && !cli.Has("--cli") && !cli.Has("--quiet") && !cli.Has("--auto"))
            {
                var ui = new InstallOptions();
                cli.Apply(ui);
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new UninstallForm(ui));
                return 0;
            }

            if (cli.Has("--cli") || cli.Has("--uninstall"))
            {
                ConsoleOut.Attach();
                try { return RunConsole(cli); }
                catch (Exception ex)
                {
                    ConsoleOut.Line("Error: " + ex.Message);
                    // An --auto run collects its output instead of printing it, so the error is
                    // also shown in a box unless --quiet asks for silence.
                    if (cli.Has("--auto") && !cli.Has("--quiet"))
                        MessageBox.Show(ex.Message, "Uninstall failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return 1;
                }
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new SetupForm(cli));
            return 0;
        }

        private static int RunConsole(Arguments a)
        {
            var o = new InstallOptions();
            a.Apply(o);

            if (a.Has("--uninstall"))
            {
                bool deleteProgram = !a.Has("--keep-files");
                bool quiet = a.Has("--quiet");
                bool auto = a.Has("--auto");
                var summary = new StringBuilder();
                // Output goes straight to the console; only --auto without --quiet collects the
                // lines for the closing message box.
                Action<string> log = quiet || !auto ? (Action<string>)ConsoleOut.Line : line => summary.AppendLine(line);

                // A full uninstall deletes the install folder, which fails while this exe runs
                // from inside it. The work therefore passes to a temporary copy started with the
                // same flags and paths.
                if (deleteProgram && Uninstaller.RunningFromInstallDir(o))
                {
                    Uninstaller.RelaunchFromTemp(o, quiet, auto, a.Has("--cli"));
                    return 0; // the copy in %TEMP% carries on
                }

                Uninstaller.Run(o, deleteProgram, log);
                if (auto && !quiet)
                    MessageBox.Show(summary.ToString(), "Uninstall finished", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // --cli runs, a temp copy started by one included, do not schedule a self-delete.
                if (!a.Has("--cli")) Uninstaller.ScheduleSelfDelete();
                return 0;
            }

            InputCheck.All(o);
            // The terms check comes after validation, so invalid options are reported first; a dry
            // run writes nothing and skips the check.
            if (!o.AcceptTerms && !a.Has("--dry-run"))
                throw new ArgumentException("Read the Licence Agreement (https://vendor.example/license.html), the Terms of use (https://vendor.example/terms.html) and the Privacy notice (https://vendor.example/privacy.html), then add --accept-terms to confirm that you accept them.");

            if (a.Has("--dry-run"))
            {
                ConsoleOut.Line("Dry run: nothing written.");
                ConsoleOut.Line("Settings file: " + o.SettingsFile);
                ConsoleOut.Line("");
                ConsoleOut.Line(EnvFile.Build(o));
                ConsoleOut.Line("Config file: " + o.ConfigFile);
                ConsoleOut.Line("");
                ConsoleOut.Line(string.Join("\r\n", Toml.Block("node.exe", o.ServerPath, o.SettingsFile, o.Approval, true)));
                return 0;
            }

            // Installer reports progress through ConsoleOut.Line. DoneLines prints only if Run
            // returns without throwing; an exception reaches Main's catch and exit code 1.
            new Installer(o, ConsoleOut.Line).Run();
            foreach (string line in DoneLines) ConsoleOut.Line(line);
            return 0;
        }
    }
}
