using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorvaNo
{
    /// <summary>The uninstall dialogue: says what goes, and removes it as --uninstall does.</summary>
    internal sealed class UninstallForm : Form
    {
        private readonly InstallOptions o;
        internal readonly TextBox output = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
        internal readonly Button uninstall = new Button { Text = "Uninstall", AutoSize = true };

        public UninstallForm(InstallOptions o)
        {
            this.o = o;
            Text = "Uninstall TorvaNo MCP";
            ClientSize = new Size(640, 300);
            // The box says what will be removed until Uninstall shows the steps in its place.
            output.Text = string.Join(Environment.NewLine, new[]
            {
                "Uninstall removes:",
                "- the TorvaNo entry in the ChatGPT config: " + o.ConfigFile,
                "- the settings file: " + o.SettingsFile,
                "- the Apps & Features entry and the Start Menu folder: " + Shortcuts.Folder,
                "- the install folder: " + o.InstallDir,
                "",
                "Your Workday sign-in is kept."
            });
            var close = new Button { Text = "Close", AutoSize = true };
            close.Click += delegate { Close(); };
            uninstall.Click += delegate { Uninstall(); };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { close, uninstall });
            Controls.Add(output);
            Controls.Add(buttons);
        }

        private void Uninstall()
        {
            // As on the command line: the install folder can't be deleted from inside, so a temp
            // copy does the work and shows its own summary.
            if (Uninstaller.RunningFromInstallDir(o))
            {
                Uninstaller.RelaunchFromTemp(o, false, true, false);
                Close();
                return;
            }
            uninstall.Enabled = false;
            output.Clear();
            Uninstaller.Run(o, true, line => output.AppendText(line + Environment.NewLine));
            Uninstaller.ScheduleSelfDelete();
        }
    }
}
