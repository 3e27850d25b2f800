/*
 * Base form for pop-up windows that appear without taking focus and without a taskbar button.
 * ShowWindow places the window and sets a flag that lets it stay visible. Once HideWindow clears
 * that flag, any position change on a still-visible window hides it again. Subclasses can handle
 * messages through WndProcInternal and restyle themselves through SetupVisualStyle, which runs on
 * load and whenever the visual style service reports a change.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Devart.Common;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
    internal abstract class ZalbeLiaBaseWindow : Form, ILayoutWindow
    {
        private const int WM_WINDOWPOSCHANGED = 0x0047;
        private const int WM_CHANGEUISTATE = 0x0127;

        private WindowShowMode showMode;
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                // Assigning here replaces every style bit the base form computed instead of adding
                // to them.
                createParams.Style = unchecked((int)0x40000000);
                createParams.ExStyle &= ~0x40000; // no WS_EX_APPWINDOW
                createParams.ExStyle |= 0x8000000; // has WS_EX_NOACTIVATE
                // The creation coordinates come from Location, so the native window appears where
                // ShowWindow placed it.
                createParams.X = Location.X;
                createParams.Y = Location.Y;

                return createParams;
            }
        }

        protected sealed override void WndProc(ref Message m)
        {
            // This message is answered as handled and never reaches subclasses or the base form.
            if (m.Msg == WM_CHANGEUISTATE)
            {
                m.Result = (IntPtr)(1);
                return;
            }
            // A subclass returns true to claim a message, which skips default processing.
            if (!WndProcInternal(ref m))
            {
                base.WndProc(ref m);
            }
        }

        protected virtual bool WndProcInternal(ref Message m)
        {
            // While forceShowWindow is false, any position change of a visible window hides it.
            // ShowWindow sets the flag before Show so that its own positioning does not hide the
            // window.
            if (m.Msg == WM_WINDOWPOSCHANGED && !forceShowWindow)
            {
                // The window counts as visible if either the managed Visible flag or the native
                // window state says so.
                if (Visible || UnsafeNativeMethods.IsWindowVisible(Handle) != 0)
                {
                    HideWindow();
                }
            }
            return false;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            IVisualStyleService visualStyle = ServiceManager.TryGetService<IVisualStyleService>();
            SetupVisualStyle(visualStyle);

            // Without the service, the style is still applied once with null, but no change
            // subscription is made.
            if (visualStyle != null)
            {
                visualStyle.StyleChanged += new EventHandler(OnStyleChanged);
            }
        }

        private void OnStyleChanged(object sender, EventArgs e)
        {
            SetupVisualStyle(ServiceManager.VisualStyle);
        }

        protected virtual void SetupVisualStyle(IVisualStyleService visualStyle)
        {
        }

        public WindowShowMode ShowMode
        {
            get { return showMode; }
            set { showMode = value; }
        }

        public virtual int HorizontalOffset
        {
            get { return 0; }
        }

        public void ShowWindow(IWin32Window owner, Point location)
        {
            Tracer.WriteInfoLine("call Window.ShowWindow(...) IsVisible={0}, {1}", Visible, GetHashCode());
            Location = location;
            // An already visible window is only moved; Show is not called again.
            if (!Visible)
            {
                forceShowWindow = true;
                Show(owner);
            }
        }

        public void HideWindow()
        {
            this.Hide();
            // From here on, any later position change on the window hides it again.
            forceShowWindow = false;
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Unsubscribing with a new delegate for the same method removes the handler added in
            // OnLoad.
            IVisualStyleService visualStyle = ServiceManager.TryGetService<IVisualStyleService>();
            if (visualStyle != null)
            {
                visualStyle.StyleChanged -= new EventHandler(OnStyleChanged);
            }
        }

        #region ILayoutWindow Members
        /// <summary>
        /// True from ShowWindow until HideWindow; read by WndProcInternal.
        /// </summary>
        bool forceShowWindow;

        /// <summary>
        /// These explicit ILayoutWindow members pass straight through to the form's own events and
        /// properties.
        /// </summary>
        event System.EventHandler ILayoutWindow.Shown
        {
            add { Shown += value; }
            remove { Shown -= value; }
        }

        event System.EventHandler ILayoutWindow.Resize
        {
            add { this.Resize += value; }
            remove { this.Resize -= value; }
        }

        bool ILayoutWindow.Visible
        {
            get { return this.Visible; }
        }

        bool ILayoutWindow.TopMost
        {
            get { return TopMost; }
            set { TopMost = value; }
        }

        System.Drawing.Point ILayoutWindow.Location
        {
            get { return Location; }
            set { Location = value; }
        }

        System.Drawing.Size ILayoutWindow.Size
        {
            get { return Size; }
            set { Size = value; }
        }

        #endregion
    }
}
