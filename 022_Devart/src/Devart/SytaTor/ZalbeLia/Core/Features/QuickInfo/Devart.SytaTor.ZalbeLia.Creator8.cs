/*
 * An abstract controller for a completion list window and a quick-info hint window shown next to
 * it. Constructor wiring sends list selection changes to OnSelectionChanged, which closes any hint
 * and restarts a 500 ms timer. When the timer fires and the list still meets its checks, a fresh
 * cancellation source is created and ShowHint loads quick info asynchronously. Moving, scrolling,
 * resizing or hiding the list, and the mouse wheel, all call CloseHint, which cancels the current
 * source so a pending load drops its result. InnerPreviewEvent claims navigation and Enter events
 * with a priority, and ProcessEvent forwards them to the list.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell;
using j6;
using Timer = System.Windows.Forms.Timer;

namespace Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo
{
  public abstract class ObjectListController : ControllerBase
  {
    private readonly XQ list;
    private readonly e6k hint;
    private readonly QuickInfoLoader quickInfoLoader;
    private readonly Timer hintTimer;
    /// <summary>
    /// Replaced on each timer tick, so CloseHint always cancels the source whose token the most
    /// recent ShowHint call is checking.
    /// </summary>
    private CancellationTokenSource hintCancellation;

    protected abstract void OnCompletionAccepted(object sender, ZalbeLiaEventArgs<ICompletionItem> e);

    public ObjectListController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager, WindowShowMode showMode)
      : base(container, host, environment, hostManager, layoutManager)
    {
      this.hintCancellation = new CancellationTokenSource();
      this.list = new XQ(container, showMode, this.Options, this.Feature.ToString());
      this.hint = new e6k(host);
      // The list and the hint share the "Font" option; the "as" cast leaves both fonts null if the
      // stored value is not a Font.
      this.list.Font = this.hint.Font = ((Devart.Shell.Common.OptionGroup.OptionGroup) this.Options).GetValue("Font") as Font;
      this.quickInfoLoader = new QuickInfoLoader(container, environment);
      this.hintTimer = new Timer();
      // The hint waits 500 ms after the last selection change before it loads.
      this.hintTimer.Interval = 500;
      this.hintTimer.Tick += new EventHandler(this.OnHintTimerTick);
      this.list.fVS(new EventHandler<ZalbeLiaEventArgs<ICompletionItem>>(this.OnCompletionAccepted));
      this.list.eVW(new EventHandler(this.OnSelectionChanged));
      this.list.sVZ(new EventHandler(this.OnSelectionChanged));
      this.list.Resize += new EventHandler(this.OnListMoved);
      this.list.VisibleChanged += new EventHandler(this.OnWindowVisibleChanged);
      this.list.LocationChanged += new EventHandler(this.OnListMoved);
      this.list.Scroll += new ScrollEventHandler(this.OnListMoved);
      this.hint.Resize += new EventHandler(this.OnHintResized);
    }

    protected override ILayoutWindow Window
    {
      get
      {
        return (ILayoutWindow) this.list;
      }
    }

    protected ILayoutWindow Hint
    {
      get
      {
        return (ILayoutWindow) this.hint;
      }
    }

    private Point GetHintLocation(int itemIndex)
    {
      // Places the hint against the list's right edge, level with the row. If that runs past the
      // right side of the screen, it moves to the left of the list, but only when that position
      // starts inside the working area. If it runs past the bottom, it moves up by the overflow,
      // but not above the top. Example: working-area bottom 1000, row top 900 and hint height 200
      // give a bottom of 1100, so the hint moves up 100 to Y 800.
      Rectangle workingArea = Screen.FromPoint(this.list.Location).WorkingArea;
      Rectangle listRowBounds = this.list.ikI(itemIndex);
      // The row bounds are added to list.Top, so they are taken as relative to the list.
      int num = this.list.Top + listRowBounds.Top;
      Point point = new Point(this.list.Right, num);
      Point result = point;
      if (point.X + this.hint.Width > workingArea.Right)
      {
        Point location = new Point(this.list.Left - this.hint.Width, num);
        if (location.X > workingArea.Left)
          result = location;
      }
      int bottom = num + this.hint.Height;
      if (bottom > workingArea.Bottom)
      {
        num -= bottom - workingArea.Bottom;
        if (num < workingArea.Top)
          num = workingArea.Top;
        result.Y = num;
      }
      return result;
    }

    protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
    {
      switch (eventArgs.EventId)
      {
        case "Enter":
          // Enter gets the high priority 300 only while the list is visible, ckG gives a
          // non-negative value and zkA holds; otherwise it returns 0.
          if (this.list.Visible && this.list.ckG() >= 0 && this.list.zkA())
            return 300;
          return 0;
        case "LeftArrow":
        case "RightArrow":
        case "UpArrow":
        case "DownArrow":
        case "PageUp":
        case "PageDown":
        case "Space":
        case "Insert":
        case "MouseWheel":
          if (!this.list.Visible)
            return 0;
          // Adding the list's display index gives it a priority above 100, and that priority rises
          // with the display index.
          return 100 + this.layoutManager.GetDisplayIndex(this.list);
        default:
          return base.InnerPreviewEvent(eventArgs);
      }
    }

    public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
    {
      switch (eventArgs.EventId)
      {
        case "Enter":
          return this.AcceptSelectedItem(eventArgs);
        case "UpArrow":
          // The codes passed to SendKey match the System.Windows.Forms.Keys values: Up 38, Down
          // 40, Left 37, Right 39, PageUp 33, PageDown 34, Space 32, Insert 45.
          return this.SendKey(eventArgs, 38);
        case "DownArrow":
          return this.SendKey(eventArgs, 40);
        case "LeftArrow":
          return this.SendKey(eventArgs, 37);
        case "RightArrow":
          return this.SendKey(eventArgs, 39);
        case "PageUp":
          return this.SendKey(eventArgs, 33);
        case "PageDown":
          return this.SendKey(eventArgs, 34);
        case "Space":
          return this.SendKey(eventArgs, 32);
        case "Insert":
          return this.SendKey(eventArgs, 45);
        case "MouseWheel":
          return this.ProcessMouseWheel((ZalbeLiaEventArgs<MouseEventArgs>) eventArgs);
        default:
          return base.ProcessEvent(eventArgs);
      }
    }

    protected async void ShowHint(CancellationToken token)
    {
      // The item and index are read before the await, so the hint is built and placed for the row
      // that was selected when the request began.
      ICompletionItem item = this.list.HkR();
      int indexOfItem = this.list.ckG();
      QuickInfoViewModel quickInfoViewModel = await this.quickInfoLoader.GetQuickInfoAsync(item, this.host.CaretPosition);
      // A cancelled token or a null result hides the hint instead of showing stale or empty
      // content.
      if (!token.IsCancellationRequested && quickInfoViewModel != null)
      {
        this.CloseHint();
        this.hint.M3o(quickInfoViewModel);
        this.layoutManager.ShowWindow((ILayoutWindow) this.hint, this.GetHintLocation(indexOfItem), PositionType.ScreenRelative);
      }
      else
        this.CloseHint();
    }

    protected void CloseHint()
    {
      this.hintCancellation.Cancel();
      if (!this.hint.Visible)
        return;
      // Transparency is reset before hiding, so the hint does not stay transparent when it is
      // shown again.
      SetWindowTransparency((ILayoutWindow) this.hint, false);
      this.layoutManager.HideWindow((ILayoutWindow) this.hint);
    }

    private int GetWheelParameter(MouseEventArgs args)
    {
      int num = 0;
      Keys modifierKeys = System.Windows.Forms.Control.ModifierKeys;
      // These bits follow the Win32 mouse-wheel key-state flags: left 1, right 2, Shift 4, Ctrl 8,
      // middle 16, X1 32, X2 64.
      if ((modifierKeys & (Keys.ControlKey | Keys.Control)) != Keys.None)
        num |= 8;
      if ((modifierKeys & (Keys.ShiftKey | Keys.Shift)) != Keys.None)
        num |= 4;
      MouseButtons mouseButtons = System.Windows.Forms.Control.MouseButtons;
      if ((mouseButtons & MouseButtons.Left) != MouseButtons.None)
        num |= 1;
      if ((mouseButtons & MouseButtons.Middle) != MouseButtons.None)
        num |= 16;
      if ((mouseButtons & MouseButtons.Right) != MouseButtons.None)
        num |= 2;
      if ((mouseButtons & MouseButtons.XButton1) != MouseButtons.None)
        num |= 32;
      if ((mouseButtons & MouseButtons.XButton2) != MouseButtons.None)
        num |= 64;
      // GetWord combines the wheel delta with the key-state flags into one value.
      return UnsafeNativeMethods.GetWord(args.Delta, num);
    }

    private int GetLocationParameter(MouseEventArgs args)
    {
      // Y is passed before X, in the same order as delta before flags in GetWheelParameter.
      return UnsafeNativeMethods.GetWord(args.Location.Y, args.Location.X);
    }

    private bool SendKey(ZalbeLiaEventArgs args, int keyCode)
    {
      // The event counts as handled only when LkF reports that the list used the key.
      return args.Handled = this.list.LkF(keyCode);
    }

    private bool AcceptSelectedItem(ZalbeLiaEventArgs args)
    {
      ZalbeLiaEventArgs<ICompletionItem> zalbeLiaEventArgs = new ZalbeLiaEventArgs<ICompletionItem>(this.list.HkR(), args.EventId);
      ((ZalbeLiaEventArgs) zalbeLiaEventArgs).Handled = true;
      this.OnCompletionAccepted((object) this, zalbeLiaEventArgs);
      args.Handled = ((ZalbeLiaEventArgs) zalbeLiaEventArgs).Handled;
      return true;
    }

    private bool ProcessMouseWheel(ZalbeLiaEventArgs<MouseEventArgs> args)
    {
      int num1 = this.GetWheelParameter(args.Data);
      int num2 = this.GetLocationParameter(args.Data);
      // The built wheel and location values go to the list through TkM; the hint is closed
      // afterwards because the visible rows may have scrolled.
      this.list.TkM(new IntPtr(num1), new IntPtr(num2));
      this.CloseHint();
      ((ZalbeLiaEventArgs) args).Handled = true;
      return true;
    }

    protected override bool OnTransparent(ZalbeLiaEventArgs eventArgs, bool on)
    {
      SetWindowTransparency((ILayoutWindow) this.hint, on);
      return base.OnTransparent(eventArgs, on);
    }

    private void OnHintTimerTick(object sender, EventArgs e)
    {
      // Turning the timer off makes each countdown fire once.
      this.hintTimer.Enabled = false;
      if (this.list.Visible && this.list.lkw(this.list.ckG()) && this.list.zkA())
      {
        this.hintCancellation = new CancellationTokenSource();
        this.ShowHint(this.hintCancellation.Token);
      }
    }

    private void OnSelectionChanged(object sender, EventArgs e)
    {
      this.CloseHint();
      this.hintTimer.Enabled = false;
      // Turning the timer off and on again restarts the countdown, so quick moves through the list
      // show a hint only once the selection stays put for 500 ms.
      this.hintTimer.Enabled = true;
    }

    private void OnListMoved(object sender, EventArgs e)
    {
      this.CloseHint();
    }

    protected virtual void OnWindowVisibleChanged(object sender, EventArgs e)
    {
      this.CloseHint();
      if (this.list.Visible)
        return;
      // mk7 runs only when the list becomes hidden.
      this.list.mk7();
    }

    private void OnHintResized(object sender, EventArgs e)
    {
      if (!this.hint.Visible)
        return;
      // Resizing changes the hint's height, so its position is computed again to keep it on
      // screen.
      this.hint.Location = this.GetHintLocation(this.list.ckG());
    }

    protected override void DisposeSync()
    {
      base.DisposeSync();
      this.hintTimer.Dispose();
    }

    protected override void DisposeWindows()
    {
      base.DisposeWindows();
      this.list.Dispose();
      this.hint.Dispose();
    }
  }
}
