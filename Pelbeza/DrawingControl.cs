/*
 * Wraps the Win32 WM_SETREDRAW message so a control can stop repainting during bulk changes, then
 * resume and repaint.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;

namespace Pelbeza

{

    public static class DrawingControl

    {
        private const int WM_SETREDRAW = 11;

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd,
            int wMsg, bool wParam, int lParam);
        public static void SuspendDrawing(Control parent)
        {
            SendMessage(parent.Handle, WM_SETREDRAW, false, 0);
        }

        public static void ResumeDrawing(Control parent)
        {
            SendMessage(parent.Handle, WM_SETREDRAW, true, 0);
            // Needed because turning redraw back on does not by itself repaint what changed while
            // it was off.
            parent.Refresh();
        }
    }

}
