/*
 * Draws and handles the small merge buttons next to diff blocks on one side (left or right) of a
 * compare unit. Draw records each button's Y position by block and edge, and GetButtonArea
 * hit-tests against those positions. ClearPositionCache must run before each new draw pass,
 * because re-adding an area throws. Mouse down on a button marks it pressed; releasing on the same
 * button runs the merge action for the current SyncMode, while a right click opens a context menu.
 * Modifier keys arriving through keyboard events change SyncMode, hovering starts a one-second
 * tooltip timer, and Dispose detaches from the global hook events.
 */
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Compare;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Devart.SytaTor.TextComparer
{
  internal sealed class MergeButtonPainter : IDisposable
  {
    private readonly CompareUnit m_unit;
    /// <summary>
    /// True for the right-hand painter. It selects the button X position, the results container
    /// that is checked and the direction of the merge actions.
    /// </summary>
    private readonly bool m_right;
    private Devart.IoC.IocServiceProvider m_shellEnvironment;
    private Devart.IoC.IActionService m_actionService;
    /// <summary>
    /// Button under the cursor, or the one being pressed. HideTip clears it.
    /// </summary>
    private MergeButtonPainter.ButtonArea m_hoverArea;
    private SyncMode m_syncMode;
    private bool m_buttonPressed;
    private ToolTip m_hoverTip;
    private Timer m_hoverTimer;
    /// <summary>
    /// Y coordinate of each button drawn since the last ClearPositionCache, keyed by block and
    /// edge.
    /// </summary>
    private Dictionary<MergeButtonPainter.ButtonArea, int> m_areaPositions = new Dictionary<MergeButtonPainter.ButtonArea, int>();

    public MergeButtonPainter(Devart.IoC.IocServiceProvider shellEnvironment, CompareUnit unit, bool right)
    {
      this.m_shellEnvironment = shellEnvironment;
      this.m_unit = unit;
      this.m_right = right;
      // These are static events, so they keep this instance reachable until Dispose removes the
      // handlers.
      TextMessageFilter.Keyboard.InputChanged += new ParamEventHandler<IntPtr>(this.Keyboard_InputChanged);
      MouseHooker.Instance.MouseUp += new EventHandler<Devart.Shell.TextMouseEventArgs>(this.TextMouseUp);
      MouseHooker.Instance.MouseMove += new EventHandler<Devart.Shell.TextMouseEventArgs>(this.SetCursor);
      this.PrepareToolTip();
    }

    /// <summary>
    /// Resolved on first use when the container can supply it. Otherwise null is returned and
    /// resolution is tried again on the next access.
    /// </summary>
    public Devart.IoC.IActionService ActionService
    {
      get
      {
        if (this.m_actionService == null && ((Devart.IoC.IocContainer) this.m_shellEnvironment).CanResolve(typeof (Devart.IoC.IActionService)))
          this.m_actionService = ((Devart.IoC.IocContainer) this.m_shellEnvironment).Resolve<Devart.IoC.IActionService>();
        return this.m_actionService;
      }
    }

    /// <summary>
    /// The left button sits at x = 1, and the right one at UnitWidth - 15. Example: a width of 200
    /// gives 185. The 14 matches the hit-test width in GetButtonArea.
    /// </summary>
    internal int GetButtonX()
    {
      int num = 1;
      if (this.m_right)
        num = this.m_unit.UnitWidth - 14 - num;
      return num;
    }

    /// <summary>
    /// Replays a synthetic mouse event at the current screen cursor position through SetCursor, so
    /// hover state is recomputed without real mouse movement.
    /// </summary>
    public void ClearCache(object sender) => this.SetCursor(sender, new Devart.Shell.TextMouseEventArgs((TextMouseAction) 3, MouseButtons.None, false, Cursor.Position.X, Cursor.Position.Y));

    public bool ButtonIsEnabled(IComparedBlockResult result) => this.IsButtonEnabled(result, this.m_syncMode);

    /// <summary>
    /// Shift maps to InsertBefore, Ctrl to InsertAfter and Ctrl+Shift to Remove. No modifier, or
    /// any combination including Alt, maps to Replace. The Selection flag is added in selection
    /// mode, and a redraw happens only when the mode actually changes.
    /// </summary>
    public void OnKeyDown()
    {
      Keys modifierKeys = Control.ModifierKeys & (Keys.Shift | Keys.Control | Keys.Alt);
      SyncMode syncMode;
      switch (modifierKeys)
      {
        case Keys.Shift:
          syncMode = SyncMode.InsertBefore;
          break;
        case Keys.Control:
          syncMode = SyncMode.InsertAfter;
          break;
        default:
          syncMode = modifierKeys == (Keys.Shift | Keys.Control) ? SyncMode.Remove : SyncMode.Replace;
          break;
      }
      if (MergeSelectionHelper.IsSelectionMode(this.m_unit))
        syncMode |= SyncMode.Selection;
      if (this.m_syncMode == syncMode)
        return;
      this.m_syncMode = syncMode;
      this.RedrawResults();
    }

    public void ClearPositionCache() => this.m_areaPositions.Clear();

    /// <summary>
    /// Draws one button and records its Y for hit testing. Example: a line height of 17 gives (17 -
    /// 11) / 2 + 1 = 4, clamped to 3. A top button is drawn at Y1 + 3 and a bottom one at Y2 - 17 +
    /// 3. A zero-height block is drawn at Y1 - 5.
    /// </summary>
    public void Draw(IDiffEditorRenderer renderer, IComparedBlockResult result, BlockCoords blockCoords, bool topArea)
    {
      MergeButtonPainter.ButtonArea bigArea = new MergeButtonPainter.ButtonArea(result, topArea);
      MergeButtonState buttonState = MergeButtonState.Normal;
      if (this.m_hoverArea == bigArea && this.m_buttonPressed)
        buttonState = MergeButtonState.Pressed;
      int idealScrollPixels = (int) (((double) this.m_unit.Editor.GetLineHeight() - 11.0) / 2.0) + 1;
      int val2 = Math.Min(3, idealScrollPixels);
      int num = (topArea ? blockCoords.Y1 : (int) ((double) blockCoords.Y2 - this.m_unit.Editor.GetLineHeight())) + val2;
      if (blockCoords.Y1 == blockCoords.Y2)
        num = blockCoords.Y1 - 5;
      renderer.DrawButton(this.m_syncMode, buttonState, this.m_right, this.GetButtonX(), num);
      // Add throws if this block and edge were already drawn since the last ClearPositionCache.
      this.m_areaPositions.Add(bigArea, num);
    }

    /// <summary>
    /// Ignores events from other units and does nothing when this side has no results. Only left
    /// and right presses over a button mark it pressed. A left press redraws to show the pressed
    /// state. Marking the event handled and cancelling buffer filling keeps the editor from
    /// treating the click as text input.
    /// </summary>
    public void TextMouseDown(object sender, Devart.Shell.TextMouseEventArgs e)
    {
      if (!this.EventOwnerCheck(sender))
        return;
      this.HideTip();
      if (this.m_right ? this.m_unit.RightResultsContainer.Results.Count == 0 : this.m_unit.LeftResultsContainer.Results.Count == 0)
        return;
      if (e.Button != MouseButtons.Left && e.Button != MouseButtons.Right)
        return;
      this.m_hoverArea = this.GetButtonArea(e);
      if (this.m_hoverArea == (MergeButtonPainter.ButtonArea) null)
        return;
      this.m_buttonPressed = true;
      if (e.Button == MouseButtons.Left)
      {
        Cursor.Current = Cursors.Arrow;
        this.RedrawResults();
      }
      e.Handled = true;
      MouseHooker.Instance.CancelBufferFilling(this.m_unit);
    }

    /// <summary>
    /// The merge runs only when the left button is released over the same area that was pressed.
    /// The finally block redraws even on early return or a failing action. A right release opens
    /// the context menu for the pressed block and leaves m_hoverArea set.
    /// </summary>
    public void TextMouseUp(object sender, Devart.Shell.TextMouseEventArgs e)
    {
      if (!this.EventOwnerCheck(sender) || (e.Button != MouseButtons.Left && e.Button != MouseButtons.Right || !this.m_buttonPressed))
        return;
      this.m_buttonPressed = false;
      e.Handled = true;
      if (this.m_right ? this.m_unit.RightResultsContainer.Results.Count == 0 : this.m_unit.LeftResultsContainer.Results.Count == 0)
        return;
      if (this.m_hoverArea == (MergeButtonPainter.ButtonArea) null)
        return;
      if (e.Button == MouseButtons.Left)
      {
        try
        {
          if (this.GetButtonArea(e) != this.m_hoverArea)
            return;
          Type syncFunctionByMode = this.GetSyncFunctionByMode(this.m_syncMode);
          if (!this.ActionService.HasAction(syncFunctionByMode))
            return;
          this.ActionService.ExecuteAction(syncFunctionByMode, (object) this.m_unit, (object) this.m_hoverArea.Block);
          this.m_hoverArea = (MergeButtonPainter.ButtonArea) null;
          Cursor.Current = Cursors.Arrow;
        }
        finally
        {
          this.RedrawResults();
        }
      }
      else
      {
        if (e.Button != MouseButtons.Right)
          return;
        this.ShowContextMenu(this.m_hoverArea.Block);
      }
    }

    /// <summary>
    /// Skipped while a button is held, so the pressed area stays current. Entering a different
    /// button starts the tip timer, and leaving every button hides the tip.
    /// </summary>
    public void SetCursor(object sender, Devart.Shell.TextMouseEventArgs e)
    {
      if (!this.EventOwnerCheck(sender) || this.m_buttonPressed || (this.m_right ? this.m_unit.RightResultsContainer.Results.Count == 0 : this.m_unit.LeftResultsContainer.Results.Count == 0))
        return;
      MergeButtonPainter.ButtonArea buttonArea = this.GetButtonArea(e);
      if (buttonArea != (MergeButtonPainter.ButtonArea) null)
      {
        Cursor.Current = Cursors.Arrow;
        if (this.m_hoverArea != buttonArea)
          this.TryExpandTips();
      }
      else
        this.HideTip();
      this.m_hoverArea = buttonArea;
    }

    public void HandleMouseWheel(object sender, Devart.Shell.TextMouseEventArgs e) => this.HideTip();

    public void HandleMouseLeave(object sender, EventArgs e) => this.HideTip();

    /// <summary>
    /// Mouse position in host panel coordinates, moved 20 pixels down for placing the tooltip.
    /// </summary>
    private System.Drawing.Point GetCursorInHost()
    {
      if (this.m_unit.HostPanel == null)
        throw new InvalidOperationException("Host panel should exists.");
      System.Drawing.Point point = this.m_unit.HostPanel.PointToClient(Control.MousePosition);
      return new System.Drawing.Point(point.X, point.Y + 20);
    }

    /// <summary>
    /// Requires the host panel. Stops any pending tip, hides the visible one and forgets the hover
    /// area.
    /// </summary>
    internal void HideTip()
    {
      if (this.m_unit.HostPanel == null)
        throw new InvalidOperationException("Host panel should exists.");
      this.m_hoverTimer.Stop();
      this.m_hoverTip.Hide((IWin32Window) this.m_unit.HostPanel);
      this.m_hoverArea = (MergeButtonPainter.ButtonArea) null;
    }

    private void PrepareToolTip()
    {
      this.m_hoverTip = new ToolTip();
      this.m_hoverTimer = new Timer();
      // A one-second delay before the tip appears; the tick then shows it for four seconds.
      this.m_hoverTimer.Interval = 1000;
      this.m_hoverTimer.Tick += new EventHandler(this.HoverTimer_Tick);
    }

    private void HoverTimer_Tick(object sender, EventArgs e)
    {
      if (this.m_unit.HostPanel == null)
        throw new InvalidOperationException("Host panel should exists.");
      // Stopping first makes each hover produce at most one tip until the timer is started again.
      this.m_hoverTimer.Stop();
      string str = "Click to replace the difference.";
      if (MergeSelectionHelper.IsSelectionMode(this.m_unit))
        str = "Click to replace all differences in the selection.";
      string text = str + "\r\nHold Ctrl, Shift for custom actions.\r\nRight-click to show context menu.";
      this.m_hoverTip.Show(text, (IWin32Window) this.m_unit.HostPanel, this.GetCursorInHost(), 4000);
    }

    /// <summary>
    /// If Start throws Win32Exception, the error is swallowed and no tip appears.
    /// </summary>
    private void TryExpandTips()
    {
      try
      {
        this.m_hoverTimer.Start();
      }
      catch (Win32Exception)
      {
      }
    }

    /// <summary>
    /// Uses the registered context menu service or falls back to a new ContextMenuService. The
    /// shortcut provider is optional. Nothing is shown when no action service can be resolved.
    /// Items are Replace, InsertBefore and InsertAfter, then a separator, then Remove.
    /// </summary>
    private void ShowContextMenu(IComparedBlockResult resultChar)
    {
      this.HideTip();
      IContextMenuService contextMenuService = (IContextMenuService) null;
      if (((Devart.IoC.IocContainer) this.m_shellEnvironment).CanResolve(typeof (IContextMenuService)))
        contextMenuService = ((Devart.IoC.IocContainer) this.m_shellEnvironment).Resolve<IContextMenuService>();
      else
        contextMenuService = (IContextMenuService) new Devart.Shell.Compare.ContextMenuService(this.m_shellEnvironment);
      IShortcutProvider service = (IShortcutProvider) null;
      if (((Devart.IoC.IocContainer) this.m_shellEnvironment).CanResolve(typeof (IShortcutProvider)))
        service = ((Devart.IoC.IocContainer) this.m_shellEnvironment).Resolve<IShortcutProvider>();
      if (!((Devart.IoC.IocContainer) this.m_shellEnvironment).CanResolve(typeof (Devart.IoC.IActionService)))
        return;
      if (this.m_unit.HostPanel == null)
        throw new InvalidOperationException("Host panel should exists.");
      ((Devart.IoC.IocContainer) this.m_shellEnvironment).Resolve<Devart.IoC.IActionService>();
      System.Drawing.Point point = this.m_unit.HostPanel.PointToClient(Control.MousePosition);
      List<ContextMenuItemInfo> source = new List<ContextMenuItemInfo>();
      source.Add((ContextMenuItemInfo) this.CreateContextMenuItem(SyncMode.Replace, resultChar));
      source.Add((ContextMenuItemInfo) this.CreateContextMenuItem(SyncMode.InsertBefore, resultChar));
      source.Add((ContextMenuItemInfo) this.CreateContextMenuItem(SyncMode.InsertAfter, resultChar));
      source.Add((ContextMenuItemInfo) new SeparatorContextMenuItemInfo());
      source.Add((ContextMenuItemInfo) this.CreateContextMenuItem(SyncMode.Remove, resultChar));
      Devart.Shell.Compare.ContextMenuInfo menuInfo = new Devart.Shell.Compare.ContextMenuInfo(MergeMenuImageHelper.MergeMenuImages, (ICollection<ContextMenuItemInfo>) source);
      contextMenuService.ShowContextMenu((Control) this.m_unit.HostPanel, menuInfo, point.X, point.Y, service);
    }

    /// <summary>
    /// Builds one menu entry for a fixed mode. It throws when the mode maps to no action type and
    /// returns null when the action is not registered. The caption comes from ICaptionProvider or
    /// stays empty. Enabled state is computed for this mode, not for the current m_syncMode.
    /// </summary>
    private Devart.Shell.Compare.ContextMenuItemInfo CreateContextMenuItem(SyncMode syncMode, IComparedBlockResult result)
    {
      Type syncFunctionByMode = this.GetSyncFunctionByMode(syncMode);
      if (syncFunctionByMode == (Type) null)
        throw new ArgumentNullException(nameof (syncMode));
      Devart.IoC.IAction action = this.ActionService.GetAction(syncFunctionByMode);
      if (action == null)
        return (Devart.Shell.Compare.ContextMenuItemInfo) null;
      string caption = string.Empty;
      if (action is ICaptionProvider)
        caption = (action as ICaptionProvider).Caption;
      int mergeMenuImageIndex = MergeMenuImageHelper.GetMergeMenuImageIndex(action);
      bool isEnabled = this.IsButtonEnabled(result, syncMode);
      return (Devart.Shell.Compare.ContextMenuItemInfo) new MergeButtonPainter.SyncContextMenuItemInfo(caption, mergeMenuImageIndex, action, isEnabled, (object) this.m_unit, (object) result);
    }

    /// <summary>
    /// A null result, or a mode with no bits set, counts as enabled. In a three-unit layout, the
    /// flag is true for a right painter whose unit has both neighbours, and for a left painter
    /// whose unit has no next unit. Otherwise the flag is false. Example: in a two-unit layout a
    /// left painter disables Added blocks and a right painter disables Deleted blocks; a true flag
    /// swaps these.
    /// </summary>
    private bool IsButtonEnabled(IComparedBlockResult result, SyncMode mode)
    {
      if (result == null || mode == 0)
        return true;
      bool flag = false;
      if (this.m_unit.MainWindow.UnitsContainer.VisibleCount == 3)
      {
        UnitsMapping unitsMapping = this.m_unit.MainWindow.UnitsMapping;
        if (this.m_right)
          flag = unitsMapping.GetNextUnit(this.m_unit) != null && unitsMapping.GetPreviousUnit(this.m_unit) != null;
        else
          flag = unitsMapping.GetNextUnit(this.m_unit) == null;
      }
      if (this.m_right)
        return result.State != (flag ? ComparisonState.Added : ComparisonState.Deleted);
      return result.State != (flag ? ComparisonState.Deleted : ComparisonState.Added);
    }

    /// <summary>
    /// Strips the Selection flag and maps the remaining mode to the left or right action type. Any
    /// other value gives null.
    /// </summary>
    private Type GetSyncFunctionByMode(SyncMode syncMode)
    {
      SyncMode syncMode1 = syncMode & ~SyncMode.Selection;
      switch (syncMode1)
      {
        case SyncMode.Replace:
          return this.m_right ? typeof (MergeReplaceToRightAction) : typeof (MergeReplaceToLeftAction);
        case SyncMode.InsertAfter:
          return this.m_right ? typeof (MergeInsertAfterToRightAction) : typeof (MergeInsertAfterToLeftAction);
        case SyncMode.InsertBefore:
          return this.m_right ? typeof (MergeInsertBeforeToRightAction) : typeof (MergeInsertBeforeToLeftAction);
        case SyncMode.Remove:
          return this.m_right ? typeof (MergeRemoveCurrentBlockToRightAction) : typeof (MergeRemoveCurrentBlockToLeftAction);
        default:
          return (Type) null;
      }
    }

    /// <summary>
    /// Events from the global hook count only when its current unit is this one. Any other sender
    /// must be this unit's editor.
    /// </summary>
    private bool EventOwnerCheck(object sender) => object.ReferenceEquals(sender, (object) MouseHooker.Instance) ? object.ReferenceEquals((object) MouseHooker.Instance.CurrentUnit, (object) this.m_unit) : object.ReferenceEquals(sender, (object) this.m_unit.Editor);

    private void RedrawResults() => this.m_unit.MainWindow.DrawManager.Refresh(this.m_unit, true);

    /// <summary>
    /// Converts the screen point to editor coordinates and accepts x in [buttonX - 1, buttonX + 14]
    /// and y in [position - 1, position + 11]. Example: buttonX 1 and position 40 accept x 0–15 and
    /// y 39–51. The first match in dictionary order wins.
    /// </summary>
    private MergeButtonPainter.ButtonArea GetButtonArea(Devart.Shell.TextMouseEventArgs e)
    {
      System.Drawing.Point point = this.m_unit.Editor.ScreenToClient(new System.Drawing.Point(e.X, e.Y));
      int buttonX = this.GetButtonX();
      if (point.X >= buttonX - 1 && point.X <= buttonX + 14)
      {
        foreach (KeyValuePair<MergeButtonPainter.ButtonArea, int> areaPosition in this.m_areaPositions)
        {
          if (point.Y >= areaPosition.Value - 1 && point.Y <= areaPosition.Value + 11)
            return areaPosition.Key;
        }
      }
      return (MergeButtonPainter.ButtonArea) null;
    }

    private void Keyboard_InputChanged(object sender, ParamEventArgs<IntPtr> e)
    {
      try
      {
        // 16, 17 and 18 are the Windows virtual key codes for Shift, Control and Alt, so only
        // modifier changes recompute the mode.
        if (!(e.Param == (IntPtr) 16 || e.Param == (IntPtr) 17 || e.Param == (IntPtr) 18))
          return;
        this.OnKeyDown();
      }
      catch (Exception ex)
      {
        // Failures are reported to the main window rather than thrown back into the keyboard
        // filter.
        this.m_unit.MainWindow.OnOperationFailed(ex);
      }
    }

    /// <summary>
    /// Removing the handlers from the static events lets this painter be collected. The tooltip and
    /// timer are disposed here.
    /// </summary>
    public void Dispose()
    {
      TextMessageFilter.Keyboard.InputChanged -= new ParamEventHandler<IntPtr>(this.Keyboard_InputChanged);
      MouseHooker.Instance.MouseUp -= new EventHandler<Devart.Shell.TextMouseEventArgs>(this.TextMouseUp);
      MouseHooker.Instance.MouseMove -= new EventHandler<Devart.Shell.TextMouseEventArgs>(this.SetCursor);
      this.m_hoverTip.Dispose();
      this.m_hoverTimer.Dispose();
    }

    /// <summary>
    /// Identifies one button by its block result, compared by reference, and by whether it is the
    /// top or bottom edge. Used as the position-cache key and for hover and press tracking.
    /// </summary>
    private class ButtonArea
    {
      private readonly IComparedBlockResult m_block;
      private readonly bool m_topArea;

      public ButtonArea(IComparedBlockResult block, bool topArea)
      {
        this.m_block = block;
        this.m_topArea = topArea;
      }

      public IComparedBlockResult Block => this.m_block;

      public bool NullArea => this.m_block == null;

      private bool TopArea => this.m_topArea;

      /// <summary>
      /// Handles null on either side, so the == null checks elsewhere never call Equals on a null
      /// reference.
      /// </summary>
      public static bool operator ==(MergeButtonPainter.ButtonArea x, MergeButtonPainter.ButtonArea y)
      {
        if ((object) x == null)
          return (object) y == null;
        return x.Equals((object) y);
      }

      public static bool operator !=(MergeButtonPainter.ButtonArea x, MergeButtonPainter.ButtonArea y) => !(x == y);

      /// <summary>
      /// Combines the same fields that Equals compares, so equal areas hash alike in the position
      /// dictionary.
      /// </summary>
      public override int GetHashCode()
      {
        int hashCode = this.NullArea.GetHashCode();
        int num = hashCode ^ this.TopArea.GetHashCode();
        if (this.Block != null)
          num ^= this.Block.GetHashCode();
        return num;
      }

      public override bool Equals(object obj)
      {
        if (!(obj is MergeButtonPainter.ButtonArea))
          return base.Equals(obj);
        return ((MergeButtonPainter.ButtonArea) obj).Block == this.Block && ((MergeButtonPainter.ButtonArea) obj).TopArea == this.TopArea;
      }
    }

    /// <summary>
    /// Context menu item whose enabled state is fixed when the menu is built.
    /// </summary>
    private class SyncContextMenuItemInfo : Devart.Shell.Compare.ActionContextMenuItemInfo
    {
      private readonly bool m_enabled;

      public SyncContextMenuItemInfo(
        string caption,
        int imageIndex,
        Devart.IoC.IAction action,
        bool isEnabled,
        params object[] args)
        : base(caption, imageIndex, action, args)
      {
        this.m_enabled = isEnabled;
      }

      public override bool Enabled => this.m_enabled;
    }
  }
}
