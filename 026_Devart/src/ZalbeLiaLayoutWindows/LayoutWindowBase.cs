/*
 * Base form for windows exposed through the ILayoutWindow contract. CreateParams sets the window
 * styles and takes the creation position from Location, and WndProc consumes one message outright
 * and sends the rest through the overridable WndProcInternal before default handling. The
 * isShowing field links ShowWindow, HideWindow and WndProcInternal: ShowWindow sets it when it
 * shows the window and HideWindow clears it, and while it is clear, message 0x0047 hides a visible
 * window. Visual styling runs on load and again on every style change through the virtual
 * SetupVisualStyle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
namespace ZalbeLiaLayoutWindows
{
    abstract class LayoutWindowBase : Form, ILayoutWindow
    {
        /// <summary>
        /// Replaces all base style bits with 1073741824, clears 0x00040000 and sets 0x08000000 in
        /// the extended style, and takes X and Y from the current Location so the native window is
        /// created where Location already points.
        /// </summary>
        protected override CreateParams CreateParams
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                CreateParams defParams = base.CreateParams;
                defParams.Style = (int)1073741824;
                defParams.ExStyle = defParams.ExStyle & ~0x00040000;
                defParams.ExStyle = defParams.ExStyle | 0x08000000;
                defParams.X = Location.X;
                defParams.Y = Location.Y;
                return defParams;
            }
        }

        /// <summary>
        /// Message 0x127 gets result 1 and reaches neither WndProcInternal nor the base handler.
        /// Because this method is sealed, subclasses can hook messages only through
        /// WndProcInternal.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected sealed override void WndProc(ref Message m)
        {
            if (m.Msg == 0x127)
            {
                m.Result = new IntPtr(1);
                return;
            }
            if (!WndProcInternal(ref m))
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// A true return marks a message as handled and skips base.WndProc. This implementation
        /// always returns false, so the base still processes 0x0047 after the hide check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual bool WndProcInternal(ref Message m)
        {
            if (m.Msg == 0x0047 /*purposefully not WM_WINDOWPOSCHANGING*/)
            {
                // isShowing stays clear until ShowWindow shows the window, so a window made
                // visible some other way, or one already passed through HideWindow, is hidden
                // here. Visibility is checked through both the Form and the native call.
                if (!isShowing)
                {
                    if (Visible || Devart.Common.UnsafeNativeMethods.IsWindowVisible(Handle) != 0)
                        HideWindow();
                }
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnLoad(EventArgs e)
        {
            // Styling is applied once even without a style service, in which case SetupVisualStyle
            // receives null; the change handler is subscribed only when the service exists.
            base.OnLoad(e);

            IVisualStyleService visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
            SetupVisualStyle(visualStyleService);
            if (visualStyleService != null)
                visualStyleService.StyleChanged += OnVisualStyleChanged;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnVisualStyleChanged(object sender, EventArgs e)
        {
            SetupVisualStyle(Devart.Shell.ServiceManager.VisualStyle);
        }

        /// <summary>
        /// Overrides must accept a null service, which OnLoad passes when none is registered.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void SetupVisualStyle(IVisualStyleService service)
        {
        }

        /// <summary>
        /// Only stored and returned; nothing in this class reads it.
        /// </summary>
        WindowShowMode showMode;

        public WindowShowMode ShowMode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return showMode; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { showMode = value; }
        }

        /// <summary>
        /// The base reports 0; subclasses may override it.
        /// </summary>
        public virtual int HorizontalOffset
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return 0; }
        }

        /// <summary>
        /// Moves the window on every call but shows it only when it is hidden. isShowing is set
        /// before Show, so from then on message 0x0047 does not hide the window until HideWindow
        /// runs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowWindow(IWin32Window owner, Point location)
        {
            Devart.Shell.Common.Tracer.WriteInfoLine("call Window.ShowWindow(...) IsVisible={0}, {1}", Visible, GetHashCode());
            Location = location;
            if (!Visible)
            {
                isShowing = true;
                Show(owner);
            }
        }

        /// <summary>
        /// Clearing isShowing after Hide turns the hide check in WndProcInternal back on.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void HideWindow()
        {
            Hide();
            isShowing = false;
        }

        /// <summary>
        /// Looks up the style service again after base disposal and removes the handler that OnLoad
        /// added.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            IVisualStyleService visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
            if (visualStyleService != null)
                visualStyleService.StyleChanged -= OnVisualStyleChanged;
        }

        protected LayoutWindowBase()
            : base()
        {
        }

        private bool isShowing;

        /// <summary>
        /// This and the following explicit interface members forward directly to the Form's own
        /// events and properties.
        /// </summary>
        event EventHandler ILayoutWindow.Shown
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add { Shown += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove { Shown -= value; }
        }

        event EventHandler ILayoutWindow.Resize
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add { Resize += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove { Resize -= value; }
        }

        bool ILayoutWindow.Visible
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return Visible; }
        }

        bool ILayoutWindow.TopMost
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return TopMost; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { TopMost = value; }
        }

        Point ILayoutWindow.Location
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return Location; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { Location = value; }
        }

        Size ILayoutWindow.Size
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return Size; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { Size = value; }
        }
    }
}
