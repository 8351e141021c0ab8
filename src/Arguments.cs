/*
 * Splits the command line into named values and bare flags, then layers the values over an
 * InstallOptions instance. Each of eleven known keys consumes the next element as its value, and
 * every other element becomes a flag. Lookups ignore case, and a repeated key keeps its last
 * value. Apply leaves an option untouched when its key is absent.
 */
using System;
using System.Collections.Generic;

namespace TorvaNo
{
    internal sealed class Arguments
    {
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly HashSet<string> Flags = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static Arguments Parse(string[] args)
        {
            var a = new Arguments();
            for (int i = 0; i < args.Length; i++)
            {
                string k = args[i];
                if (k == "--install-dir" || k == "--settings-file" || k == "--config" ||
                    k == "--client-id" || k == "--secret" || k == "--auth-url" || k == "--token-url" ||
                    k == "--port" || k == "--scopes" || k == "--license" || k == "--approval")
                {
                    // A value key at the end has nothing to consume, so parsing throws; Main
                    // prints the message and returns 2.
                    if (i + 1 >= args.Length) throw new ArgumentException(k + " needs a value.");
                    // For example, {"--port","8080","--cli"} gives Values["--port"]="8080" and
                    // Flags {"--cli"}, because ++i skips the consumed value.
                    a.Values[k] = args[++i];
                }
                else a.Flags.Add(k);
            }
            return a;
        }

        public bool Has(string flag) { return Flags.Contains(flag); }

        public string Get(string key, string fallback)
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : fallback;
        }

        public bool Bool(string key, bool fallback)
        {
            string v;
            if (!Values.TryGetValue(key, out v)) return fallback;
            v = v.Trim();
            // Only yes, true or 1 count as true; any other value that is present gives false, not
            // the fallback.
            return v.Equals("yes", StringComparison.OrdinalIgnoreCase)
                || v.Equals("true", StringComparison.OrdinalIgnoreCase)
                || v == "1";
        }

        public void Apply(InstallOptions o)
        {
            o.InstallDir = Paths.Expand(Get("--install-dir", o.InstallDir));
            o.SettingsFile = Paths.Expand(Get("--settings-file", o.SettingsFile));
            o.ConfigFile = Paths.Expand(Get("--config", o.ConfigFile));
            o.ClientId = Get("--client-id", o.ClientId);
            o.ClientSecret = Get("--secret", o.ClientSecret);
            o.AuthUrl = Get("--auth-url", o.AuthUrl);
            o.TokenUrl = Get("--token-url", o.TokenUrl);
            string port = Get("--port", null); if (port != null) o.Port = InputCheck.Port(port);
            o.Scopes = Get("--scopes", o.Scopes);
            o.LicenseKey = Get("--license", o.LicenseKey);
            o.Approval = Get("--approval", o.Approval);
            if (Has("--accept-terms")) o.AcceptTerms = true;
        }
    }
}
