/*
 * Creates and removes a per-user Start Menu folder holding one shortcut that starts the
 * uninstaller with --uninstall. The shortcut is written through the WScript.Shell COM object by
 * late binding, so no interop assembly is referenced. Where that ProgID is not registered, no
 * shortcut is made and no error is raised.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace TorvaNo
{
    internal static class Shortcuts
    {
        public static string Folder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Windows\Start Menu\Programs\TorvaNo MCP"); }
        }

        public static void Create(InstallOptions o)
        {
            Directory.CreateDirectory(Folder);
            // The target is resolved when the shortcut is made, so it depends on which files exist
            // at that moment.
            string target = Uninstaller.ProgramPath(o);
            Write(Path.Combine(Folder, "Uninstall TorvaNo MCP.lnk"), target, "--uninstall", "Remove the TorvaNo MCP entry, settings and program files.");
        }

        public static void Remove()
        {
            // Deleting the whole folder also removes any other shortcuts placed in it; failures
            // are ignored so the uninstall carries on.
            try { if (Directory.Exists(Folder)) Directory.Delete(Folder, true); } catch { /* already gone */ }
        }

        private static void Write(string path, string target, string args, string description)
        {
            Type t = Type.GetTypeFromProgID("WScript.Shell");
            if (t == null) return;
            object shell = Activator.CreateInstance(t);
            object link = t.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { path });
            Type lt = link.GetType();
            lt.InvokeMember("TargetPath", BindingFlags.SetProperty, null, link, new object[] { target });
            lt.InvokeMember("Arguments", BindingFlags.SetProperty, null, link, new object[] { args });
            lt.InvokeMember("WorkingDirectory", BindingFlags.SetProperty, null, link, new object[] { Path.GetDirectoryName(target) });
            lt.InvokeMember("Description", BindingFlags.SetProperty, null, link, new object[] { description });
            // The ",0" suffix selects the first icon in the target exe.
            lt.InvokeMember("IconLocation", BindingFlags.SetProperty, null, link, new object[] { target + ",0" });
            lt.InvokeMember("Save", BindingFlags.InvokeMethod, null, link, null);
            Marshal.ReleaseComObject(link);
            Marshal.ReleaseComObject(shell);
        }
    }
}
