/*
 * Creates and lays out the shell's DevExpress command bars. Initialize takes the main form's
 * BarManager if there is one, or creates its own, and subscribes to Application.Idle.
 * CreateCommandBar and CreateCommandControl then turn typed requests into toolbar, menu and popup
 * wrappers that are registered in this collection. While the main window is enabled, an idle tick
 * refreshes the controls at most once per UpdateDelay. ResetToolbarsLayout rebuilds the docking
 * rows from each toolbar's default position and then restores default visibility. Unload must undo
 * the Idle subscription that Initialize made.
 */
using System;
using System.Collections;
using Devart.Shell.Common.Utils;
using DevExpress.XtraBars;

namespace Devart.Shell.Studio
{
  #region StudioCommandBarService

  internal class StudioCommandBarService : CommandBarService
  {
    public StudioCommandBarService()
    {
    }

    public override void Unload()
    {
      // Unhooks only under the same condition that Initialize used to attach the handler.
      if (mainForm != null)
        System.Windows.Forms.Application.Idle -= new EventHandler(Application_Idle);
      base.Unload();
    }

    internal void ResetToolbarsLayout()
    {
      // BeginUpdate and EndUpdate in finally batch all of the docking changes, and EndUpdate still
      // runs if a bar throws partway through.
      barManager.BeginUpdate();
      try
      {
        // The main menu is pinned to row 0. Toolbar rows start at 1, because row is incremented
        // before the first toolbar is placed.
        barManager.MainMenu.DockRow = 0;
        barManager.MainMenu.ApplyDockRowCol();

        ArrayList toolbars = new ArrayList();

        // Count toolbars.
        for (int i = 0; i < Count; i++)
        {
          StudioToolBar toolBar = this[i] as StudioToolBar;
          if (toolBar != null)
          {
            // Every toolbar is first made active and shown, so that it takes part in the relayout.
            // Its final visibility is decided in the last loop.
            toolBar.Visibility = Visibility.Active;
            toolBar.Visible = true;
            toolbars.Add(toolBar);
          }
        }

        // Sort toolbars positions.
        toolbars.Sort(new ToolbarPositionComparer());

        int row = 0;
        int col = 0;
        int prevPositionDiv = -1;

        // Setting toolbar layout
        foreach (StudioToolBar toolBar in toolbars)
        {
          // Toolbars are grouped into rows by hundreds of DefaultPosition, and the sort keeps
          // equal groups adjacent. For example, positions 110 and 150 both give 2 and share a row
          // as columns 0 and 1. Position 10 gives 1 and goes on an earlier row.
          int positionDiv = toolBar.DefaultPosition / 100 + 1;
          if (positionDiv != prevPositionDiv)
          {
            prevPositionDiv = positionDiv;
            row++;
            col = 0;
          }

          Bar nativeBar = (Bar)toolBar.NativeItem;
          ((DevExpress.XtraBars.Utils.IDockableObject)nativeBar).BarControl = null;
          nativeBar.DockRow = row;
          nativeBar.DockCol = col++;
          nativeBar.Offset = 0;
          nativeBar.DockStyle = BarDockStyle.Top;

          nativeBar.ApplyDockRowCol();
        }

        // Setting toolbar visibility
        foreach (StudioToolBar toolBar in toolbars)
        {
          // A toolbar that is hidden by default stays visible if any active UI context lists it
          // among its command bars. The search stops at the first match.
          bool isVisible = toolBar.DefaultVisible;
          if (!isVisible)
          {
            foreach (IUIContext uiContext in ServiceManager.UIContexts.ActiveContexts)
            {
              if (((CommandBarCollection)uiContext.CommandBars).Contains(toolBar))
              {
                isVisible = true;
                break;
              }
            }
          }
          toolBar.Visible = isVisible;
        }

      }
      finally
      {
        barManager.EndUpdate();
      }
    }

    /// <summary>
    /// With a main form, its BarManager is shared and idle refresh is enabled. Without one, a
    /// standalone BarManager with fade menu animation is used and no idle refresh is hooked.
    /// </summary>
    protected override void Initialize()
    {
      base.Initialize();

      mainForm = ServiceManager.GetService(typeof(IMainForm)) as IMainForm;
      if (mainForm != null)
      {
        this.barManager = (BarManager)mainForm.BarManager;
        System.Windows.Forms.Application.Idle += new EventHandler(Application_Idle);
      }
      else
      {
        this.barManager = new BarManager();
        this.barManager.MenuAnimationType = AnimationType.Fade;
      }
    }

    /// <summary>
    /// Maps each bar type to a wrapper bound to the shared BarManager and adds that wrapper to
    /// List. A submenu whose named parent isn't registered returns null and adds nothing. An
    /// OperationCanceledException is swallowed, and whatever commandBar holds at that point is
    /// returned.
    /// </summary>
    protected override ICommandBar CreateCommandBar(
      CommandBarType type, string name,
      string displayName, ICommand command, string parentName,
      int position, Guid id, ICommandBar parentBar, bool defaultVisible)
    {
      ICommandBar commandBar = null;
      try
      {
        switch (type)
        {
          case CommandBarType.ToolBar:
          case CommandBarType.ToolWindowToolbar:
            commandBar = new StudioToolBar(barManager, name, displayName, position, id, defaultVisible);
            break;

          case CommandBarType.MainMenu:
            // An empty parentName means the top-level main menu. Otherwise a submenu is created
            // under the bar registered under parentName.
            if (string.IsNullOrEmpty(parentName))
              commandBar = new MainMenuBar(barManager, name, displayName, id);
            else
            {
              ICommandBar parent = ((ICommandBar)this[parentName]);
              if (parent == null)
                return null;
              commandBar = new MenuBar(barManager, parent, name, displayName, position, command, id);
            }
            // Applies to both the main menu and submenus. Toolbars instead get their default
            // visibility through their constructor.
            commandBar.Visible = defaultVisible;
            break;

          case CommandBarType.PopupMenu:
          case CommandBarType.ContextMenu:
            commandBar = new PopupMenuBar(barManager, name, id);
            break;

          case CommandBarType.PopupListBar:
            commandBar = new PopupListBar(barManager, name, id, command as IListCommand);
            break;
        }

        List.Add(commandBar);
      }
      catch (OperationCanceledException)
      {
      }
      return commandBar;
    }

    /// <summary>
    /// An explicit parentBar takes precedence, and commandBarName is used only to look it up when
    /// parentBar is null. Width is applied only to combo boxes.
    /// </summary>
    protected override ICommandBarControl CreateCommandControl(
      CommandBarControlType type, ICommand command,
      string commandBarName, int position, int width, bool showCaption, ICommandBar parentBar)
    {
      if (parentBar == null)
        parentBar = ((ICommandBar)this[commandBarName]);

      if (parentBar == null)
        return null;

      ICommandBarControl commandControl = parentBar.AddControl(command, type, position);
      commandControl.CaptionVisible = showCaption;

      if (commandControl is ICommandBarComboBox)
        ((ICommandBarListBox)((ICommandBarComboBox)commandControl)).Width = width;

      return commandControl;
    }

    protected override void AttachCommandBarToControl(
      ICommandBar commandBar, ICommandBarControl commandControl)
    {
      // A popup is attached only to drop-down-style controls, and only when the bar is a popup
      // menu or popup list. The inner check also requires the concrete CommandBarButton,
      // PopupMenuBar or PopupListBar classes. Any other combination is silently ignored.
      if ((commandControl.Type == CommandBarControlType.Menu ||
        commandControl.Type == CommandBarControlType.DropDownButton ||
        commandControl.Type == CommandBarControlType.DropDownGalleryButton) &&
        (commandBar.Type == CommandBarType.PopupMenu || commandBar.Type == CommandBarType.PopupListBar))
      {
        if (commandControl is CommandBarButton && (commandBar is PopupMenuBar || commandBar is PopupListBar))
          ((CommandBarButton)commandControl).AttachCommandBar(commandBar);
      }
    }

    /// <summary>
    /// Toolbars are enumerated through their native bar's links. All other bars use the base
    /// enumeration.
    /// </summary>
    protected override IEnumerable EnumerateControls(IInternalCommandBar commandBar)
    {
      StudioToolBar toolBar = commandBar as StudioToolBar;
      if (toolBar != null)
        return EnumerateToolBarControls(toolBar.ToolBar);
      else
        return EnumerateCommandBarControls(commandBar);
    }

    private IEnumerable EnumerateToolBarControls(Bar toolBar)
    {
      // Links are walked from last to first. Each item's Tag is yielded as IInternalBarControl, so
      // a Tag of another type yields null.
      for (int i = toolBar.ItemLinks.Count - 1; i >= 0; i--)
      {
        BarItemLink link = toolBar.ItemLinks[i];
        yield return link.Item.Tag as IInternalBarControl;
      }
    }

    private void Application_Idle(object sender, EventArgs e)
    {
      // Idle events are ignored until the main form has a window handle.
      if (!mainForm.IsHandleCreated)
        return;

      try
      {
        IntPtr mainWindowHandle = ((System.Windows.Forms.IWin32Window)mainForm).Handle;
        // A refresh runs only while the main window is enabled and once more than UpdateDelay has
        // passed since the last refresh, as measured by MiscUtils.FinishTiming. lastUpdateTime
        // starts at zero.
        if (Devart.Common.UnsafeNativeMethods.IsWindowEnabled(mainWindowHandle)
          && MiscUtils.FinishTiming(this.lastUpdateTime) > UpdateDelay)
        {
          this.lastUpdateTime = MiscUtils.StartTiming();
          UpdateControls();
        }
      }
      catch (Exception ex)
      {
        // Exceptions are routed to ServiceManager instead of escaping the Idle event.
        ServiceManager.HandleException(this, ex);
      }
    }

    /// <summary>
    /// Minimum interval between idle refreshes, compared against the value MiscUtils.FinishTiming
    /// returns.
    /// </summary>
    private const double UpdateDelay = 0.3;

    private IMainForm mainForm;
    /// <summary>
    /// Value from MiscUtils.StartTiming at the last idle refresh.
    /// </summary>
    private long lastUpdateTime;
  }

  #endregion
}
