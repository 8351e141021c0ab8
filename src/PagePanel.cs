using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TorvaNo
{
    /// <summary>A panel that scrolls without showing a horizontal scroll bar.</summary>
    internal sealed class PagePanel : Panel
    {
        [DllImport("user32.dll")] private static extern bool ShowScrollBar(IntPtr hWnd, int bar, bool show);

        protected override void WndProc(ref Message m)
        {
            // On every non-client size recalculation the horizontal bar is hidden again, because
            // the panel's auto-scroll would otherwise bring it back.
            if (m.Msg == 0x83 /* WM_NCCALCSIZE */ && IsHandleCreated)
            {
                try { ShowScrollBar(Handle, 0 /* SB_HORZ */, false); } catch { }
            }
            base.WndProc(ref m);
        }
    }
}
