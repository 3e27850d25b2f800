/*
 * Base for tool windows that a layout manager places beside an editor. It has no frame, takes no
 * activation and shows no taskbar button. ShowWindow moves the window and shows it only if it is
 * hidden, raising isShowing first. A later window-position change seen while isShowing is false
 * hides the window again, and HideWindow clears the flag. Subclasses add message handling through
 * WndProcInternal and styling through SetupVisualStyle. The style is applied on load and again on
 * each style change until disposal. The explicit ILayoutWindow members pass straight through to
 * the Form's own events and properties.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.UI;

namespace Devart.SytaTor.ZalbeLia
{
  #region Layout Window

  internal abstract class ZalbeLiaLayoutWindow : Form, ILayoutWindow
  {
    private const int WS_CHILD = 0x40000000;
    private const int WS_POPUP = unchecked((int)0x80000000);
    private const int WM_WINDOWPOSCHANGED = 0x0047;
    private const int WM_CHANGEUISTATE = 0x0127;
    private const int WS_EX_APPWINDOW = 0x00040000;
    private const int WS_EX_NOACTIVATE = 0x08000000;

    protected ZalbeLiaLayoutWindow()
    {
      // The accessible object is built lazily; only UI autotest mode forces it in ShowWindow.
      accessibleObject = new System.Lazy<ZalbeLiaWindowAccessibleObject>(() => CreateZalbeLiaWindowAccessibleObject());
    }

    private bool isShowing;
    private System.Lazy<ZalbeLiaWindowAccessibleObject> accessibleObject;

    #region Protected Members

    protected override CreateParams CreateParams
    {
      get
      {
        CreateParams cp = base.CreateParams;

        // Assigning rather than combining drops every default frame style, leaving a bare child
        // window with no caption or border.
        // Mono puts a child window that has no parent under its hidden foster window: there it is a popup.
        cp.Style = Type.GetType("Mono.Runtime") == null ? WS_CHILD : WS_POPUP;
        // No taskbar button, and clicking the window does not activate it.
        cp.ExStyle &= ~WS_EX_APPWINDOW;
        cp.ExStyle |= WS_EX_NOACTIVATE;

        // The handle is created at the current Location, which ShowWindow sets before calling
        // Show.
        cp.X = Location.X;
        cp.Y = Location.Y;

        return cp;
      }
    }

    protected override bool ShowWithoutActivation
    {
      get { return true; }
    }

    protected sealed override void WndProc(ref Message msg)
    {
      // The UI-state change is answered here and never reaches the base handler or
      // WndProcInternal.
      if (msg.Msg == WM_CHANGEUISTATE)
      {
        msg.Result = new IntPtr(1);
        return;
      }

      // An override of WndProcInternal returns true to consume a message and skip Form's handling.
      // Overrides that skip this base method lose the auto-hide below.
      if (!WndProcInternal(ref msg))
        base.WndProc(ref msg);
    }

    protected virtual bool WndProcInternal(ref Message msg)
    {
      if (msg.Msg == WM_WINDOWPOSCHANGED && !isShowing)
      {
        // Both the managed flag and the native visibility are checked, so the window is hidden if
        // either reports it shown.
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

      var stye = ServiceManager.TryGetService<IVisualStyleService>();
      SetupVisualStyle(stye);
      // Without the service, SetupVisualStyle still runs with null and no handler is attached.
      if (stye != null)
      {
        stye.StyleChanged += OnVisualStyleChanged;
      }
    }

    private void OnVisualStyleChanged(object sender, EventArgs e)
    {
      // The new style is read from ServiceManager rather than from the sender.
      SetupVisualStyle(ServiceManager.VisualStyle);
    }

    protected virtual void SetupVisualStyle(IVisualStyleService visualStyleService)
    {
    }

    protected virtual ZalbeLiaWindowAccessibleObject CreateZalbeLiaWindowAccessibleObject()
    {
      return new ZalbeLiaWindowAccessibleObject(this);
    }

    #endregion

    #region ILayoutWindow Members

    public WindowShowMode ShowMode { get; set; }
    public virtual int HorizontalOffset
    {
      get { return 0; }
    }

    public void ShowWindow(IWin32Window owner, Point location)
    {
      Tracer.WriteInfoLine("call Window.ShowWindow(...) IsVisible={0}, {1}", Visible, GetHashCode());

      Location = location;
      if (!Visible)
      {
        isShowing = true;

        if (AccessibilitySettings.IsInUIAutotestMode())
        {
          // Reading Value forces the accessible object to exist before the window appears.
          var acc = accessibleObject.Value;
        }
        Control editor = owner == null ? null : Control.FromChildHandle(owner.Handle);
        // Focus is sampled before Show so it can be handed back to the editor afterwards.
        bool editorFocused = editor != null && editor.ContainsFocus;
        Show(owner);
        // Mono's Form focuses itself or its active control on every Show, whatever ShowWithoutActivation
        // says: the editor keeps the keyboard.
        if (editorFocused && !editor.ContainsFocus)
          editor.Focus();
      }
    }

    public void HideWindow()
    {
      Hide();
      // The flag is cleared only after Hide, so the position change that Hide raises arrives while
      // isShowing is still true and does not call HideWindow again.
      isShowing = false;
    }

    #endregion

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      // The service is looked up again so the handler attached in OnLoad is removed.
      var stye = ServiceManager.TryGetService<IVisualStyleService>();
      if (stye != null)
      {
        stye.StyleChanged -= OnVisualStyleChanged;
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
  }

  #endregion
}
