using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{

    /// <summary>
    /// Interpreted as a standalone or docked window.
    /// </summary>
    public enum WindowShowMode
    {
        /// <summary> Will show a standalone window. </summary>
        Popup,
        /// <summary> Will show a docked window. </summary>
        Dockable,
        // What the popups of the completion ask of the layout, read as bits (ShowMode & TopMost).
        Manual = 2,
        TopMost = 4,
        Overlapping = 8,
        ChildSizeByParent = 16,
        WithKeyboard = 32,
        NonFocusable = 64,
        ExactPositionShrink = 128
    }

    /// <summary>
    /// A window that can be shown either as a popup near the caret or as a docked window.
    /// </summary>
    public interface ILayoutWindow
    {
        void ShowWindow(IWin32Window owner, Point location);
        bool Visible { get; }
        void HideWindow();

        WindowShowMode ShowMode { get; set; }

        int HorizontalOffset { get; }

        bool AutoSize { get; }

        event EventHandler Shown;
        event EventHandler Resize;

        bool TopMost { get; set; }
        Point Location { get; set; }
        Size Size { get; set; }
    }

    /// <summary>
    /// Base for popup windows that show without taking focus from the editor and hide themselves
    /// when moved by anything other than ShowWindow.
    /// </summary>
    internal abstract class ZalbeLiaWindow : Form, ILayoutWindow
    {
        #region Constants

        private const int WS_CHILD = 0x40000000;
        private const int WS_EX_APPWINDOW = 0x00040000;
        private const int WS_EX_NOACTIVATE = 0x08000000;
        private const int WM_WINDOWPOSCHANGED = 0x0047;
        private const int WM_CHANGEUISTATE = 0x0127;

        #endregion

        #region Fields

        private bool _isLocationChanging;
        private readonly Lazy<ZalbeLiaWindowAccessibleObject> _accessibilityObjectWrapper;
        private readonly IIocContainer m_container;
        private WindowShowMode m_windowShowMode = WindowShowMode.Popup;

        #endregion

        #region Constructor

        protected ZalbeLiaWindow(IIocContainer container)
        {
            m_container = container;
            _accessibilityObjectWrapper = new Lazy<ZalbeLiaWindowAccessibleObject>(GetZalbeLiaWindowAccessibleObject);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the value indicating whether the control is visible.
        /// </summary>
        public bool IsVisible()
        {
            // Visible can lag behind the native window state, so the native visibility is also
            // checked once a handle exists.
            return Visible || (IsHandleCreated && UnsafeNativeMethods.IsWindowVisible(Handle) != 0);
        }

        protected IIocContainer GetIocContainer()
        {
            return m_container;
        }

        #endregion

        #region Override Methods

        /// <summary> Overrides CreateParams
        /// </summary>
        /// <returns>
        /// A CreateParams that contains the required creation parameters when the handle to the control is created.
        /// </returns>
        protected override CreateParams CreateParams
        {
            get
            {
                var cParams = base.CreateParams;

                // Replacing the whole style with WS_CHILD drops every other window style bit the
                // base form asked for.
                // Mono puts a child window that has no parent under its hidden foster window: there it is a popup
                // (as ZalbeLiaLayoutWindow).
                cParams.Style = Type.GetType("Mono.Runtime") == null ? WS_CHILD : unchecked((int)0x80000000);
                // Removing WS_EX_APPWINDOW keeps the popup off the taskbar, and WS_EX_NOACTIVATE
                // keeps focus and the caret in the editor when the window is shown or clicked.
                cParams.ExStyle &= ~WS_EX_APPWINDOW;
                cParams.ExStyle |= WS_EX_NOACTIVATE;

                // The handle is created at the current Location, so the window does not first
                // appear at a default position.
                cParams.X = Location.X;
                cParams.Y = Location.Y;
                return cParams;
            }
        }

        protected sealed override void WndProc(ref Message m)
        {
            try
            {
                // Reporting WM_CHANGEUISTATE as handled keeps focus cues and keyboard accelerators
                // from being toggled on this window.
                if (m.Msg == WM_CHANGEUISTATE)
                {
                    m.Result = new IntPtr(1);
                }
                else if (!WndProcInternal(ref m))
                {
                    base.WndProc(ref m);
                }
            }
            catch
            {
            }
        }

        protected virtual bool WndProcInternal(ref Message m)
        {
            // Any position change of a visible window that did not come through ShowWindow hides
            // it.
            if (m.Msg == WM_WINDOWPOSCHANGED && !_isLocationChanging && IsVisible())
            {
                // _isLocationChanging is set by ShowWindow and cleared only by HideWindow.
                HideWindow();
            }

            return false;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // setup theme text, optionally:
            var vsStyleService = ServiceManager.TryGetService<IVisualStyleService>();

            // Called even when the style service is missing, so overrides must accept null.
            SetupVisualStyle(vsStyleService);

            if (vsStyleService != null)
            {
                vsStyleService.StyleChanged += VsStyleService_StyleChanged;
            }
        }

        private void VsStyleService_StyleChanged(object sender, EventArgs e)
        {
            SetupVisualStyle(ServiceManager.VisualStyle);
        }

        protected virtual void SetupVisualStyle(IVisualStyleService vsStyleService) { }

        protected virtual ZalbeLiaWindowAccessibleObject CreateZalbeLiaWindowAccessibleObject()
        {
            return new ZalbeLiaWindowAccessibleObject(this);
        }

        #endregion
        #region ILayoutWindow Members

        public WindowShowMode ShowMode
        {
            get { return m_windowShowMode; }
            set { m_windowShowMode = value; }
        }

        /// <summary>
        /// Gets an offset in pixels that may be needed for showing a dockable window.
        /// </summary>
        public virtual int HorizontalOffset
        {
            get { return 0; }
        }

        /// <summary>
        /// Shows a window anchored at the specified location as a popup.
        /// </summary>
        /// <param name="owner">The window to be the owner of the popup window being shown.</param>
        /// <param name="location">Coordinates, which specifies the upper-left corner of the 
        /// displayed popup window.</param>
        public void ShowWindow(IWin32Window owner, Point location)
        {
            Tracer.WriteInfoLine("call Window.ShowWindow(...) IsVisible={0}, {1}", this.Visible, this.GetHashCode());

            // Location is set before Show, so the handle, created by CreateParams on first show,
            // starts at this point.
            Location = location;
            if (!Visible)
            {
                // The flag is set before Show so that the WM_WINDOWPOSCHANGED messages produced by
                // showing do not hide the window again.
                _isLocationChanging = true;

                if (AccessibilitySettings.IsInUIAutotestMode())
                {
                    // Ensure that the accessible object is created before pushing window on the screen
                    // for automation to find the window.
                    _ = _accessibilityObjectWrapper.Value;
                }

                Control editor = owner == null ? null : Control.FromChildHandle(owner.Handle);
                bool editorFocused = editor != null && editor.ContainsFocus;
                Show(owner);

                BringToFront();
                // Mono's Form focuses itself on every Show: the editor keeps the keyboard (as ZalbeLiaLayoutWindow).
                if (editorFocused && !editor.ContainsFocus)
                    editor.Focus();
            }
        }

        /// <summary>
        /// Closes showed popup window.
        /// </summary>
        public void HideWindow()
        {
            Hide();
            _isLocationChanging = false;
        }

        protected override void Dispose(bool disposing)
        {
            // The style handler is unsubscribed after base disposal; the service is looked up
            // again because no reference to it is kept.
            base.Dispose(disposing);

            var vsStyleService = ServiceManager.TryGetService<IVisualStyleService>();

            if (vsStyleService != null)
            {
                vsStyleService.StyleChanged -= VsStyleService_StyleChanged;
            }
        }

        event EventHandler ILayoutWindow.Shown
        {
            add { Shown += value; }
            remove { Shown -= value; }
        }

        event EventHandler ILayoutWindow.Resize
        {
            add { Resize += value; }
            remove { Resize -= value; }
        }

        bool ILayoutWindow.Visible
        {
            get { return Visible; } 
        }

        bool ILayoutWindow.TopMost
        {
            get { return TopMost; }
            set { TopMost = value; }
        }

        Point ILayoutWindow.Location
        {
            get { return Location; }
            set { Location = value; }
        }

        Size ILayoutWindow.Size
        {
            get { return Size; }
            set { Size = value; }
        }
        #endregion

        private ZalbeLiaWindowAccessibleObject GetZalbeLiaWindowAccessibleObject()
        {
            return CreateZalbeLiaWindowAccessibleObject();
        }
    }
}
