/*
 * Drives a completion member list window together with a delayed quick-info hint beside the
 * selected entry. When the selection or activation changes, any hint is closed and a 500 ms timer
 * restarts; when it fires, a hint is built for the selected item if that item is visible and
 * active. Moving, resizing, scrolling or hiding the list closes the hint. Keyboard and mouse-wheel
 * events are first ranked in InnerPreviewEvent, then forwarded to the list window in ProcessEvent.
 * Enter raises the abstract OnCompletionAccepted that subclasses implement, and Dispose removes
 * the same handlers that the constructor adds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
  public abstract class ObjectListController : ControllerBase
  {
    /// <summary>
    /// Delay in milliseconds between the last selection change and the hint appearing.
    /// </summary>
    private const int HintInterval = 500;

    private MemberListWindow listWindow;
    private QuickInfoWindow hintWindow;
    private QuickInfoDataBuilder dataBuilder;

    private Timer hintTimer;

    /// <summary>
    /// Item whose hint is currently shown; CloseHint resets it to null.
    /// </summary>
    protected ICompletionItem hintItem;

    protected abstract void OnCompletionAccepted(object sender, ZalbeLiaEventArgs<ICompletionItem> e);

    public ObjectListController(
      IIocContainer container,
      IZalbeLiaWindowHost host,
      IZalbeLiaEnvironmentDescriptor environment,
      IHostManager hostManager,
      LayoutManager layoutManager,
      WindowShowMode showMode)
      : base(container, host, environment, hostManager, layoutManager)
    {
      IDeclarationRenderer renderer = container.Resolve<IDeclarationRenderer>();
      this.listWindow = new MemberListWindow(showMode, renderer, this.Options);
      this.hintWindow = new QuickInfoWindow(host);
      // Both windows share the font from the options; a missing or non-Font value leaves them with
      // null.
      this.listWindow.Font = this.hintWindow.Font = this.Options.GetValue("Font") as Font;
      this.dataBuilder = new QuickInfoDataBuilder(NameConverter, this.Formatter, renderer);

      // The timer is not started here; ItemStateChangedHandler starts it on the first selection or
      // activation change.
      this.hintTimer = new Timer();
      this.hintTimer.Interval = HintInterval;

      this.SubscribeEvents(true);
    }

    protected override ILayoutWindow Window
    {
      get { return this.listWindow; }
    }

    protected ILayoutWindow Hint
    {
      get { return this.hintWindow; }
    } 

    /// <summary>
    /// Adds handlers when subscribe is true and removes the same set when it is false, so the two
    /// lists must be edited together.
    /// </summary>
    private void SubscribeEvents(bool subscribe)
    {
      if (subscribe)
      {
        this.hintTimer.Tick += HintTimerTickHandler;

        this.listWindow.CompletionAccepted += this.OnCompletionAccepted;
        this.listWindow.SelectedIndexChanged += this.ItemStateChangedHandler;
        this.listWindow.ActivationChanged += this.ItemStateChangedHandler;
        this.listWindow.Resize += this.OnWindowRectChanged;
        this.listWindow.VisibleChanged += this.OnWindowVisibleChanged;

        this.listWindow.LocationChanged += this.OnWindowRectChanged;
        this.listWindow.Scroll += this.OnWindowRectChanged;

        this.hintWindow.Resize += HintWindowResizeHandler;
      }
      else
      {
        this.hintTimer.Tick -= HintTimerTickHandler;

        this.listWindow.CompletionAccepted -= this.OnCompletionAccepted;
        this.listWindow.SelectedIndexChanged -= this.ItemStateChangedHandler;
        this.listWindow.ActivationChanged -= this.ItemStateChangedHandler;
        this.listWindow.Resize -= this.OnWindowRectChanged;
        this.listWindow.VisibleChanged -= this.OnWindowVisibleChanged;

        this.listWindow.LocationChanged -= this.OnWindowRectChanged;
        this.listWindow.Scroll -= this.OnWindowRectChanged;

        this.hintWindow.Resize -= HintWindowResizeHandler;
      }
    }

    /// <summary>
    /// Places the hint to the right of the list, level with the item. Example: list right edge 800,
    /// hint width 300 and screen right 1000 overflow at 1100, so the hint moves left to 500 - 300 =
    /// 200, but only if that is still inside the screen. A bottom at 700 + 200 = 900 on a
    /// 768-pixel-high area shifts up by 132 to 568, and never above the area's top.
    /// </summary>
    private Point CalculateHintPosition(int itemIndex)
    {
      Rectangle workingArea = Screen.FromPoint(this.listWindow.Location).WorkingArea;
      Rectangle itemDisplayRectangle = this.listWindow.GetItemRectangle(itemIndex);
      int hintTop = this.listWindow.Top + itemDisplayRectangle.Top;

      Point hintPoint = new Point(this.listWindow.Right, hintTop);
      Point resultPoint = hintPoint;

      if (hintPoint.X + this.hintWindow.Width > workingArea.Right)
      {
        Point leftingPoint = new Point(this.listWindow.Left - this.hintWindow.Width, hintTop);
        if (leftingPoint.X > workingArea.Left)
          resultPoint = leftingPoint;
      }

      int hintBottom = hintTop + this.hintWindow.Height;
      if (hintBottom > workingArea.Bottom)
      {
        hintTop -= (hintBottom - workingArea.Bottom);
        if (hintTop < workingArea.Top)
          hintTop = workingArea.Top;

        resultPoint.Y = hintTop;
      }

      return resultPoint;
    }

    protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
    {
      switch (eventArgs.EventId)
      {
        case "Enter":
          // Enter is claimed only when the list is visible and has an active selection; otherwise
          // 0 is returned so the event goes elsewhere.
          if (!this.listWindow.Visible || !(this.listWindow.SelectedIndex >= 0) || !(this.listWindow.SelectionIsActive))
            return 0;
          return 300;
          
        case "LeftArrow":
        case "RightArrow":
        case "UpArrow":
        case "DownArrow":
        case "PageUp":
        case "PageDown":
        case "Space":
        case "Insert":
        case "MouseWheel":
          if (!this.listWindow.Visible)
            return 0;
          // Navigation keys are ranked by the list window's display index in the layout manager,
          // offset by 100.
          return 100 + this.layoutManager.GetDisplayIndex(this.listWindow);

        default:
          return base.InnerPreviewEvent(eventArgs);
      }
    }

    public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
    {
      switch (eventArgs.EventId)
      {
        case "Enter":
          return this.OnEnter(eventArgs);

        case "UpArrow":
          // Each key event is passed to the list window as the Windows virtual-key code of that
          // key.
          return this.OnProcessKeyEvent(eventArgs, 38);

        case "DownArrow":
          return this.OnProcessKeyEvent(eventArgs, 40);

        case "LeftArrow":
          return this.OnProcessKeyEvent(eventArgs, 37);

        case "RightArrow":
          return this.OnProcessKeyEvent(eventArgs, 39);

        case "PageUp":
          return this.OnProcessKeyEvent(eventArgs, 33);

        case "PageDown":
          return this.OnProcessKeyEvent(eventArgs, 34);

        case "Space":
          return this.OnProcessKeyEvent(eventArgs, 32);

        case "Insert":
          return this.OnProcessKeyEvent(eventArgs, 45);

        case "MouseWheel":
          return this.OnMouseWheel((ZalbeLiaEventArgs<MouseEventArgs>)eventArgs);

        default:
          return base.ProcessEvent(eventArgs);
      }
    }

    protected virtual void ShowHint()
    {
      ICompletionItem item = this.listWindow.SelectedItem;
      int itemIndex = this.listWindow.SelectedIndex;
      QuickInfoData data = dataBuilder.BuildData(item);
      if (data != null)
      {
        // CloseHint clears hintItem, so it has to run before hintItem is set for the new hint.
        this.CloseHint();
        this.hintItem = item;
        this.hintWindow.DataSource = data;
        this.layoutManager.ShowWindow(this.hintWindow, CalculateHintPosition(itemIndex), PositionType.ScreenRelative);
      }
      else
      {
        this.CloseHint();
      }
    }

    protected void CloseHint()
    {
      this.hintItem = null;
      if (this.hintWindow.Visible)
      {
        // Transparency is turned off before the hint is hidden, so the next showing does not start
        // transparent.
        SetWindowTransparency(this.hintWindow, false);
        this.layoutManager.HideWindow(this.hintWindow);
      }
    }

    /// <summary>
    /// Builds a mouse-wheel wParam in the Windows format: key and button flag bits (1, 2, 4, 8, 16,
    /// 32, 64) read from the current modifier keys and mouse buttons, combined with the wheel delta
    /// through GetWord.
    /// </summary>
    private int GetWParam(MouseEventArgs args)
    {
      int wParam = 0;

      Keys modifierKeys = Control.ModifierKeys;
      if ((modifierKeys & (Keys.LButton | Keys.ShiftKey | Keys.Control)) != Keys.None)
        wParam |= 8;
      if ((modifierKeys & (Keys.ShiftKey | Keys.Shift)) != Keys.None)
        wParam |= 4;

      MouseButtons mouseButtons = Control.MouseButtons;
      if ((mouseButtons & MouseButtons.Left) != MouseButtons.None)
        wParam |= 1;
      if ((mouseButtons & MouseButtons.Middle) != MouseButtons.None)
        wParam |= 16;
      if ((mouseButtons & MouseButtons.Right) != MouseButtons.None)
        wParam |= 2;
      if ((mouseButtons & MouseButtons.XButton1) != MouseButtons.None)
        wParam |= 32;
      if ((mouseButtons & MouseButtons.XButton2) != MouseButtons.None)
        wParam |= 64;

      return UnsafeNativeMethods.GetWord(args.Delta, wParam);
    }
    private int GetLParam(MouseEventArgs args)
    {
      // The lParam packs the pointer position, with Y passed first and X second to GetWord.
      return UnsafeNativeMethods.GetWord(args.Location.Y, args.Location.X);
    }

    private bool OnProcessKeyEvent(ZalbeLiaEventArgs eventArgs, int keyData)
    {
      // The event counts as handled only if the list window consumed the key.
      return eventArgs.Handled = this.listWindow.ProcessKey(keyData);
    }

    private bool OnEnter(ZalbeLiaEventArgs eventArgs)
    {
      ZalbeLiaEventArgs<ICompletionItem> newEventArgs = new ZalbeLiaEventArgs<ICompletionItem>(this.listWindow.SelectedItem, eventArgs.EventId);
      // Handled is preset to true; a subclass handler can clear it to let Enter through, and the
      // result is copied back to the original event.
      newEventArgs.Handled = true;

      this.OnCompletionAccepted(this, newEventArgs);
      eventArgs.Handled = newEventArgs.Handled;

      return true;
    }

    private bool OnMouseWheel(ZalbeLiaEventArgs<MouseEventArgs> eventArgs)
    {
      int wParam = GetWParam(eventArgs.Data);
      int lParam = GetLParam(eventArgs.Data);
      // Scrolling moves the items, so the hint is closed rather than left next to the wrong row.
      this.listWindow.DoMouseWheel((IntPtr)wParam, (IntPtr)lParam);

      this.CloseHint();
      eventArgs.Handled = true;

      return true;
    }

    protected override bool OnTransparent(ZalbeLiaEventArgs eventArgs, bool on)
    {
      // The hint follows the list's transparency state before the base class handles the list
      // itself.
      SetWindowTransparency(this.hintWindow, on);
      return base.OnTransparent(eventArgs, on);
    }

    private void HintTimerTickHandler(object sender, EventArgs e)
    {
      // Disabling first makes the timer fire once per restart.
      this.hintTimer.Enabled = false;

      if (this.listWindow.Visible && this.listWindow.IsItemVisible(this.listWindow.SelectedIndex) && this.listWindow.SelectionIsActive)
      {
        this.hintItem = this.listWindow.SelectedItem;
        this.ShowHint();
      }
    }

    private void ItemStateChangedHandler(object sender, EventArgs e)
    {
      this.CloseHint();

      // Turning the timer off and on restarts the full interval, so rapid selection changes delay
      // the hint until the selection settles.
      this.hintTimer.Enabled = false;
      this.hintTimer.Enabled = true;
    }
    private void OnWindowRectChanged(object sender, EventArgs e)
    {
      this.CloseHint();
    }
    protected virtual void OnWindowVisibleChanged(object sender, EventArgs e)
    {
      this.CloseHint();
      if (!this.listWindow.Visible)
        this.listWindow.ClearData();
    }
    private void HintWindowResizeHandler(object sender, EventArgs e)
    {
      // A resize changes the width and height used by CalculateHintPosition, so a visible hint is
      // placed again.
      if (this.hintWindow.Visible)
        this.hintWindow.Location = CalculateHintPosition(this.listWindow.SelectedIndex);
    }

    public override void Dispose()
    {
      base.Dispose();

      // Handlers are removed before the timer and windows are disposed.
      this.SubscribeEvents(false);

      this.hintTimer.Dispose();

      this.listWindow.Dispose();
      this.hintWindow.Dispose();
    }
  }
}
