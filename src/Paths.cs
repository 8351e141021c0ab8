using System;

namespace TorvaNo
{
    internal static class Paths
    {
        /// <summary>Expands %NAME% environment variables, as in %LOCALAPPDATA%\TorvaNo MCP.</summary>
        public static string Expand(string path)
        {
            return Environment.ExpandEnvironmentVariables(path);
        }
    }
}
