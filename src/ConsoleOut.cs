using System;
using System.Runtime.InteropServices;

namespace TorvaNo
{
    internal static class ConsoleOut
    {
        [DllImport("kernel32.dll")] private static extern bool AttachConsole(int processId);
        [DllImport("kernel32.dll")] private static extern bool AllocConsole();

        /// <summary>The command-line modes run under a windowed program, so stdout has to be
        /// attached to the console that started it, or to a new one.</summary>
        public static void Attach()
        {
            // -1 attaches to the parent's console; when there is none, as from Explorer, a new
            // console is opened. Where kernel32 is missing, as under Mono, stdout is used as it is.
            try { if (!AttachConsole(-1)) AllocConsole(); } catch { }
        }

        public static void Line(string text)
        {
            Console.Out.WriteLine(text);
            // The flush makes lines appear at once, even when the process exits soon after.
            Console.Out.Flush();
        }
    }
}
