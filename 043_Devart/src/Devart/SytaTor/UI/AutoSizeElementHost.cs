/*
 * Makes a WPF host control size itself to the client area of its form, or to the base preferred
 * size while it has no form. After each resize it switches window redraw off and on and re-shows
 * the window in place through native calls. It paints nothing of its own, which leaves all drawing
 * to the hosted WPF content.
 */
using Devart.Common;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace Devart.SytaTor.UI
{
    internal class AutoSizeElementHost : ElementHost
    {
        private const int WM_SETREDRAW = 0x000B;
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_NOACTIVATE = 0x0010;
        private const uint SWP_SHOWWINDOW = 0x0040;

        public AutoSizeElementHost() 
        {
            AutoSize = true;
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            // Uses the base size when the host is not yet on a form, because FindForm then returns null.
            Form form = FindForm();
            return form != null ? form.ClientSize : base.GetPreferredSize(proposedSize);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Sends WM_SETREDRAW with 0 and then 1, turning redraw off and back on. SetWindowPos
            // then re-shows the window while its size, position, z-order and activation stay
            // unchanged.
            UnsafeNativeMethods.SendMessage(Handle, WM_SETREDRAW, 0, 0);
            UnsafeNativeMethods.SendMessage(Handle, WM_SETREDRAW, 1, 0);
            UnsafeNativeMethods.SetWindowPos(Handle, IntPtr.Zero, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOZORDER | SWP_NOACTIVATE | SWP_SHOWWINDOW);
        }

        /// <summary>
        /// Left empty so the host fills no background of its own.
        /// </summary>
        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e) 
        {
            // do nothing
        }

        /// <summary>
        /// Left empty so the host draws nothing over the hosted content.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) 
        {
            // do nothing
        }
    }
}
