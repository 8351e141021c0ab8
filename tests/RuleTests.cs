using System;
using Xunit;

namespace TorvaNo.Tests
{
    public class RuleTests
    {
        [Fact]
        public void StripKeepsTablesThatOnlyShareTheEntrysPrefix()
        {
            string text = "[mcp_servers.torvano_old]\nx = 1\n[mcp_servers.torvano]\nenabled = true\n";
            Assert.Equal("[mcp_servers.torvano_old]\nx = 1", Toml.Strip(text));
        }

        [Fact]
        public void BlockEscapesTheBackslashesOfWindowsPaths()
        {
            string[] lines = Toml.Block("node.exe", @"C:\Users\a\server\index.js", @"C:\Users\a\torvano.env", "auto", false);
            Assert.Contains(@"args = [""C:\\Users\\a\\server\\index.js""]", lines);
            Assert.Contains(@"env = { TORVANO_SETTINGS = ""C:\\Users\\a\\torvano.env"" }", lines);
            Assert.Contains("enabled = false", lines);
        }

        [Theory]
        [InlineData("ftp://wd.example/token", "prompt", "--token-url must be an absolute http or https address.")]
        [InlineData("https://wd.example/token", "always", "--approval must be prompt or auto.")]
        public void AllRefusesWhatAnInstallCantWorkWith(string tokenUrl, string approval, string message)
        {
            var o = new InstallOptions { ClientId = "abc", ClientSecret = "s3", AuthUrl = "https://wd.example/auth", TokenUrl = tokenUrl, Approval = approval };
            Assert.Equal(message, Assert.Throws<ArgumentException>(() => InputCheck.All(o)).Message);
        }
    }
}
