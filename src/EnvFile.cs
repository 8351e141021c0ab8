/*
 * Turns the install options into the server's settings text, one KEY=value line for each setting;
 * Installer.Run writes it to the settings file.
 */
using System.Text;

namespace TorvaNo
{
    internal static class EnvFile
    {
        /// <summary>The settings file that the server reads: one KEY=value line a setting.</summary>
        public static string Build(InstallOptions o)
        {
            var text = new StringBuilder();
            text.Append("WORKDAY_CLIENT_ID=").AppendLine(o.ClientId);
            text.Append("WORKDAY_CLIENT_SECRET=").AppendLine(o.ClientSecret);
            text.Append("WORKDAY_AUTH_URL=").AppendLine(o.AuthUrl);
            text.Append("WORKDAY_TOKEN_URL=").AppendLine(o.TokenUrl);
            // Values go in as given, unquoted. The port is written as plain decimal text, for
            // example 8765 by default.
            text.Append("WORKDAY_REDIRECT_PORT=").AppendLine(o.Port.ToString());
            text.Append("WORKDAY_SCOPES=").AppendLine(o.Scopes);
            text.Append("TORVANO_LICENSE_KEY=").AppendLine(o.LicenseKey);
            return text.ToString();
        }
    }
}
