using System;
using System.Windows.Forms;

namespace RP
{
    /// <summary>
    /// В интерфейсе собраны методы/свойства, которые одинаковы в Panel и VSParentFrame
    /// Предназначен для работы с CommandBarsSite и XtraDock
    /// </summary>
    internal interface IExtWinControl : IContainerControl, IWin32Window
    {
        /// <summary>
        /// true, if a handle has been assigned this instance
        /// </summary>
        bool IsHandleCreated { get; }
        /// <summary>
        /// true, if instance is disposed
        /// </summary>
        bool IsDisposed { get; }
        /// <summary>
        /// true if the control is visible
        /// </summary>
        bool Visible { get; }
        /// <summary>
        /// Gets the window state on parent window
        /// </summary>
        FormWindowState WindowState { get; }
        /// <summary>
        /// Method activates the wrapped winControl
        /// </summary>
        void Activate();
        /// <summary>
        /// Method processes the dialog input char key
        /// </summary>
        bool ProcessDialogChar(Char ch);
    }
}
