/*
 * Describes a window that is also a container control, with handle, disposal, visibility and
 * window-state checks, activation and dialog-character processing.
 */
using System.Windows.Forms;

namespace CommandBarInterop
{
    internal interface IFormWindow : IContainerControl, IWin32Window
    {
        bool IsHandleCreated
        {
            get;
        }
        bool IsDisposed
        {
            get;
        }
        bool Visible
        {
            get;
        }
        FormWindowState WindowState
        {
            get;
        }
        void Activate();
        bool ProcessDialogChar(char charCode);
    }
}
