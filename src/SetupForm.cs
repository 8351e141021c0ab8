/*
 * Shows a scrolling form whose text boxes are prefilled from the command-line options, laid out
 * top to bottom by advancing a shared y offset. Clicking Install reads the boxes back into fresh
 * InstallOptions, validates them and requires the accept box to be ticked. It then runs Installer
 * with a log that appends to the output box. Any exception appears there as an error line and the
 * form stays open. The dialogue tests fill these internal fields and click the buttons directly.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace TorvaNo
{
    /// <summary>The setup dialogue: the command line's install, with a field for each option.</summary>
    internal sealed class SetupForm : Form
    {
        private readonly PagePanel page = new PagePanel { Dock = DockStyle.Fill, AutoScroll = true };
        /// <summary>
        /// The next free vertical position. Field advances it by 28 for each row, and the links,
        /// check box and output box are placed relative to it.
        /// </summary>
        private int y = 12;
        internal readonly TextBox installDir, settingsFile, configFile, clientId, secret, authUrl, tokenUrl, port, scopes, license, approval;
        internal readonly CheckBox accept = new CheckBox { Text = "I accept the Licence Agreement, the Terms of use and the Privacy notice.", AutoSize = true };
        internal readonly TextBox output = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Size = new Size(560, 150) };
        internal readonly Button install = new Button { Text = "Install", AutoSize = true };

        public SetupForm(Arguments cli)
        {
            Text = "Set up TorvaNo MCP";
            ClientSize = new Size(620, 600);
            // Starts from the per-user defaults, so options the command line leaves out show those
            // values.
            var o = new InstallOptions();
            // A bad value on the command line is shown in the box; the fields keep what was read.
            try { cli.Apply(o); }
            catch (ArgumentException ex) { output.Text = "Error: " + ex.Message; }

            // The order of calls sets the row order. With y starting at 12, the eleventh row sits
            // at 292 and y ends at 320.
            installDir = Field("Install folder", o.InstallDir);
            settingsFile = Field("Settings file", o.SettingsFile);
            configFile = Field("ChatGPT config", o.ConfigFile);
            clientId = Field("Client id", o.ClientId);
            secret = Field("Client secret", o.ClientSecret);
            // Hides the secret on screen only; Text still returns the plain value for Install.
            secret.UseSystemPasswordChar = true;
            authUrl = Field("Auth URL", o.AuthUrl);
            tokenUrl = Field("Token URL", o.TokenUrl);
            port = Field("Redirect port", o.Port.ToString());
            scopes = Field("Scopes", o.Scopes);
            license = Field("Licence key", o.LicenseKey);
            approval = Field("Approval (prompt or auto)", o.Approval);

            string[] names = { "Licence Agreement", "Terms of use", "Privacy notice" };
            string[] urls = { "https://vendor.example/license.html", "https://vendor.example/terms.html", "https://vendor.example/privacy.html" };
            for (int i = 0; i < names.Length; i++)
            {
                // The links sit 160 pixels apart on one row below the fields, and each address is
                // kept in Tag for the click handler.
                var link = new LinkLabel { Text = names[i], Tag = urls[i], AutoSize = true, Location = new Point(12 + 160 * i, y + 6) };
                // Opening the address is best effort; an exception from starting the browser is
                // swallowed.
                link.LinkClicked += delegate { try { Process.Start((string)link.Tag); } catch { /* no browser */ } };
                page.Controls.Add(link);
            }
            accept.Location = new Point(12, y + 30);
            // Reflects AcceptTerms as the command line left it.
            accept.Checked = o.AcceptTerms;
            output.Location = new Point(12, y + 60);
            page.Controls.Add(accept);
            page.Controls.Add(output);

            var close = new Button { Text = "Close", AutoSize = true };
            close.Click += delegate { Close(); };
            install.Click += delegate { Install(); };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            // The right-to-left flow puts Close at the far right, with Install to its left.
            buttons.Controls.AddRange(new Control[] { close, install });
            Controls.Add(page);
            Controls.Add(buttons);
        }

        private TextBox Field(string label, string value)
        {
            page.Controls.Add(new Label { Text = label, AutoSize = true, Location = new Point(12, y + 3) });
            var box = new TextBox { Text = value, Location = new Point(180, y), Width = 392 };
            page.Controls.Add(box);
            y += 28;
            return box;
        }

        private void Install()
        {
            // Clears an earlier run's output or an error from the command line before this
            // attempt.
            output.Clear();
            Action<string> log = line => output.AppendText(line + Environment.NewLine);
            try
            {
                // Paths are expanded so entries with %NAME% variables work. Port is parsed here,
                // so bad port text throws before All runs.
                var o = new InstallOptions
                {
                    InstallDir = Paths.Expand(installDir.Text),
                    SettingsFile = Paths.Expand(settingsFile.Text),
                    ConfigFile = Paths.Expand(configFile.Text),
                    ClientId = clientId.Text,
                    ClientSecret = secret.Text,
                    AuthUrl = authUrl.Text,
                    TokenUrl = tokenUrl.Text,
                    Port = InputCheck.Port(port.Text),
                    Scopes = scopes.Text,
                    LicenseKey = license.Text,
                    Approval = approval.Text,
                    AcceptTerms = accept.Checked
                };
                InputCheck.All(o);
                // Checked after the field checks, so a missing client id is reported before
                // unticked terms.
                if (!o.AcceptTerms)
                    throw new ArgumentException("Read the Licence Agreement, the Terms of use and the Privacy notice, then tick \"I accept\" to confirm that you accept them.");
                new Installer(o, log).Run();
                // Reached only when the run did not throw.
                foreach (string line in Program.DoneLines) log(line);
            }
            catch (Exception ex) { log("Error: " + ex.Message); }
        }
    }
}
