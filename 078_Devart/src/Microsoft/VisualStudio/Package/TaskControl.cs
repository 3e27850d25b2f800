using System;
using System.Windows.Forms;

namespace Microsoft.VisualStudio.Package {

    /// <summary>
    /// This class is a hidden window which lives on the main UI thread.  It is used
    /// by LanguageTask to periodically process tasks on the main thread.
    /// </summary>
    internal class TaskControl : UserControl {
        const int WM_USER = 0x400;
        /// <summary>
        /// Private message id above WM_USER, so it cannot clash with system messages.
        /// </summary>
        const int WM_RUNTASKS = WM_USER + 100;
        LanguageService svc;
        IntPtr hwnd;
        bool posted;
        public TaskControl(LanguageService svc) {
            this.svc = svc;
            // Reading Handle creates the window now, on the constructing thread, so posted
            // messages are handled on that thread.
            hwnd = Handle;
        }
        protected override void Dispose(bool disposing) {
            svc = null;
            base.Dispose(disposing);
        }
        /// <summary>
        /// Coalesces requests: at most one WM_RUNTASKS is queued at a time.
        /// </summary>
        public void PostRunTasks() {
            if (!posted) {
                posted = true;
                NativeMethods.PostMessage(hwnd, WM_RUNTASKS, IntPtr.Zero, IntPtr.Zero);
            }
        }
        protected override void WndProc(ref Message m) {
            // The flag is cleared before RunTasks so RunTasks can post again. After Dispose svc is
            // null and the message is ignored.
            if (m.Msg == WM_RUNTASKS && svc != null) {
                posted = false;
                svc.RunTasks();
            }
            base.WndProc(ref m);
        }
    }

}
