/*
 * Checks install options before anything is written, throwing ArgumentException with a message
 * that names the command-line option at fault, which the callers show as the error. Port parses
 * the redirect port. All checks the options in a fixed order, so the first bad one is the one
 * reported.
 */
using System;

namespace TorvaNo
{
    /// <summary>Refuses values that an install can't work with, naming the option.</summary>
    internal static class InputCheck
    {
        public static int Port(string text)
        {
            int port;
            // Text that is not a number fails TryParse. Text such as "0" or "70000" parses but is
            // refused by the range test.
            if (!int.TryParse(text, out port) || port < 1 || port > 65535)
                throw new ArgumentException("--port must be a number from 1 to 65535.");
            return port;
        }

        public static void All(InstallOptions o)
        {
            Required(o.ClientId, "--client-id");
            Required(o.ClientSecret, "--secret");
            Url(o.AuthUrl, "--auth-url");
            Url(o.TokenUrl, "--token-url");
            // Port is already an int here, so turning it into text and back only enforces the 1 to
            // 65535 range.
            Port(o.Port.ToString());
            if (o.Approval != "prompt" && o.Approval != "auto")
                throw new ArgumentException("--approval must be prompt or auto.");
        }

        private static void Required(string value, string option)
        {
            if (string.IsNullOrWhiteSpace(value)) throw new ArgumentException(option + " is required.");
        }

        private static void Url(string value, string option)
        {
            Required(value, option);
            Uri uri;
            // A relative address such as /auth fails TryCreate. An absolute ftp address parses but
            // is refused by the scheme test.
            if (!Uri.TryCreate(value, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                throw new ArgumentException(option + " must be an absolute http or https address.");
        }
    }
}
