using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace TorvaNo
{
    /// <summary>The TorvaNo entry in the ChatGPT desktop app's TOML config.</summary>
    internal static class Toml
    {
        private const string Table = "mcp_servers.torvano";
        private static readonly Regex Header = new Regex(@"^\s*\[\[?([^\[\]]+)\]\]?\s*(#.*)?$");

        public static string[] Block(string command, string serverPath, string settingsFile, string approval, bool enabled)
        {
            return new[]
            {
                "[" + Table + "]",
                "command = " + Quote(command),
                "args = [" + Quote(serverPath) + "]",
                "env = { TORVANO_SETTINGS = " + Quote(settingsFile) + " }",
                "approval = " + Quote(approval),
                "enabled = " + (enabled ? "true" : "false")
            };
        }

        /// <summary>The config without the entry's table and its sub-tables, trailing whitespace
        /// trimmed; all other lines, their line endings included, are kept as they were.</summary>
        public static string Strip(string text)
        {
            var kept = new List<string>();
            bool inEntry = false;
            foreach (string line in text.Split('\n'))
            {
                Match m = Header.Match(line.TrimEnd('\r'));
                if (m.Success)
                {
                    string name = m.Groups[1].Value.Replace(" ", "");
                    inEntry = name == Table || name.StartsWith(Table + ".", StringComparison.Ordinal);
                }
                if (!inEntry) kept.Add(line);
            }
            return string.Join("\n", kept).TrimEnd();
        }

        /// <summary>Copies the file beside itself under a name not yet taken; null when there is no file.</summary>
        public static string Backup(string path)
        {
            if (!File.Exists(path)) return null;
            string stem = path + "." + DateTime.Now.ToString("yyyyMMdd-HHmmss");
            string copy = stem + ".bak";
            for (int i = 2; File.Exists(copy); i++) copy = stem + "-" + i + ".bak";
            File.Copy(path, copy);
            return copy;
        }

        private static string Quote(string value)
        {
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
