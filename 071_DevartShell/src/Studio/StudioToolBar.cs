/*
 * Wraps DevExpress Bar objects as shell command bars. StudioToolBar handles ordinary toolbars,
 * MainMenuBar handles the main menu, and ToolbarPositionComparer orders toolbars by default
 * position. Each wrapper builds its native Bar in the constructor and stores it as nativeItem. It
 * maps requested control types to button, combo box or submenu wrappers, throwing
 * ArgumentException for any other type. A toolbar's Visibility (Disabled, Active or Inactive)
 * depends on whether it is shown and whether an active UI context lists it. Visibility is
 * recomputed when the native bar's visibility changes outside the Visible setter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.XtraBars;

namespace Devart.Shell.Studio
{
  #region StudioToolBar

  internal sealed class StudioToolBar: CommandBarBase
  {
    /// <summary>
    /// position and visible are only stored as defaults for the layout reset. The native bar always
    /// starts hidden.
    /// </summary>
    public StudioToolBar(
      BarManager barManager, string name, string displayName, int position, Guid id, bool visible)
      : base(barManager, CommandBarType.ToolBar, name, displayName, id)
    {
      this.defaultPosition = position;
      this.defaultVisible = visible;

      this.toolBar = new Bar(barManager, name);
      this.toolBar.Text = displayName;
      this.toolBar.Visible = false;
      this.toolBar.DockStyle = BarDockStyle.Top;

      // Lets changes made directly on the native bar recompute Visibility. See
      // toolBar_VisibleChanged for the case that is skipped.
      this.toolBar.VisibleChanged += toolBar_VisibleChanged;

      // Categories are looked up by display name, so toolbars that share a display name share one
      // category instead of adding a duplicate.
      if (barManager.Categories.IndexOf(displayName) < 0)
        this.category = barManager.Categories.Add(displayName);
      else
        this.category = barManager.Categories[displayName];

      this.nativeItem = toolBar;
    }

    internal int DefaultPosition
    {
      get { return this.defaultPosition; }
    }

    internal bool DefaultVisible
    {
      get { return this.defaultVisible; }
    }

    internal Bar ToolBar
    {
      get { return this.toolBar; }
    }

    /// <summary>
    /// A hidden bar becomes Disabled. A shown bar listed by any active context becomes Active. A
    /// shown bar listed by none becomes Inactive.
    /// </summary>
    public static void UpdateVisibility(ICommandBar toolBar)
    {
      if (!toolBar.Visible)
        toolBar.Visibility = Visibility.Disabled;
      else if (IsRelatedToActiveContext(toolBar))
        toolBar.Visibility = Visibility.Active;
      else
        toolBar.Visibility = Visibility.Inactive;
    }

    /// <summary>
    /// Compares by reference against every command bar of every active context and returns at the
    /// first match.
    /// </summary>
    private static bool IsRelatedToActiveContext(ICommandBar cmdBar)
    {
      foreach (IUIContext context in ServiceManager.UIContexts.ActiveContexts)
      {
        foreach (ICommandBar checkBar in context.CommandBars)
          if (checkBar == cmdBar) return true;
      }

      return false;
    }

    private void toolBar_VisibleChanged(object sender, EventArgs e)
    {
      // Skipped while the Visible setter is changing the bar, so only outside changes recompute
      // Visibility.
      if (!innerVisibleChanging)
        UpdateVisibility(this);
    }

    protected override IInternalBarControl CreateBarControl(
      ICommand command, CommandBarControlType type, int position)
    {
      IInternalBarControl barControl = null;

      switch (type)
      {
        case CommandBarControlType.ComboBox:
        case CommandBarControlType.CheckedComboBox:
        case CommandBarControlType.TextBox:
          barControl = new CommandBarComboBox(this, type, command, position);
          break;

        case CommandBarControlType.ImageComboBox:
          barControl = new CommandBarImageComboBox(this, type, command, position);
          break;

        case CommandBarControlType.Item:
        case CommandBarControlType.Button:
        case CommandBarControlType.Menu:
        case CommandBarControlType.DropDownButton:
        case CommandBarControlType.DropDownGalleryButton:
          barControl = new CommandBarButton(this, type, command, position);
          break;

        default:
          throw new ArgumentException(string.Format(
            System.Globalization.CultureInfo.CurrentCulture,
            "Controls of type '{0}' are not supported.", type.ToString()));
      }

      // Every control created on this toolbar is filed under the toolbar's category.
      barControl.BarItem.Category = this.category;
      return barControl;
    }

    protected override void ClearLinks()
    {
      toolBar.ClearLinks();
    }

    public override void UpdateControls()
    {
      // Walks the links from last to first, in the same order as the service's toolbar enumerator.
      for (int i = toolBar.ItemLinks.Count - 1; i >= 0; i--)
        InternalUpdateControl(toolBar.ItemLinks[i].Item.Tag as IInternalBarControl);
    }

    public override string Name
    {
      get { return toolBar.BarName; }
    }

    public override string DisplayName
    {
      get { return toolBar.Text; }
    }

    public override bool Visible
    {
      get { return toolBar.Visible; }
      set
      {
        // Does nothing when the value is unchanged, so no refresh and no event handling occur.
        if (toolBar.Visible != value)
        {
          // Setting this flag makes toolBar_VisibleChanged ignore the change this setter causes.
          // Because of that, Visibility is not recomputed here.
          innerVisibleChanging = true;
          // Controls are refreshed only when showing, before the bar appears.
          if (value)
            UpdateControls();
          try
          {
            toolBar.Visible = value;
          }
          finally
          {
            innerVisibleChanging = false;
          }
        }
      }
    }

    public override LinksInfo LinksPersistInfo
    {
      get { return toolBar.LinksPersistInfo; }
    }

    public override BarItemLinkCollection BarItemLinks
    {
      get { return toolBar.ItemLinks; }
    }

    private Bar toolBar;
    private BarManagerCategory category;
    private bool innerVisibleChanging;
    private int defaultPosition;
    private bool defaultVisible;
  }

  #endregion

  #region MainMenuBar

  /// <summary>
  /// Builds a native bar pinned to row 0, column 0. It uses the whole row, wraps items over several
  /// lines, and cannot be closed or customized. It is registered as the BarManager's MainMenu,
  /// replacing any earlier main menu of that manager.
  /// </summary>
  internal sealed class MainMenuBar: CommandBarBase
  {
    public MainMenuBar(BarManager barManager, string name, string displayName, Guid id)
      : base(barManager, CommandBarType.MainMenu, name, displayName, id)
    {
      Bar bar = new Bar();
      bar.BarName = name;
      bar.Text = displayName;
      bar.BarItemHorzIndent = 7;
      bar.DockCol = 0;
      bar.DockRow = 0;
      bar.DockStyle = BarDockStyle.Top;
      bar.OptionsBar.AllowQuickCustomization = false;
      bar.OptionsBar.DisableClose = true;
      bar.OptionsBar.DisableCustomization = true;
      bar.OptionsBar.DrawDragBorder = false;
      bar.OptionsBar.Hidden = true;
      bar.OptionsBar.MultiLine = true;
      bar.OptionsBar.UseWholeRow = true;
      barManager.Bars.Add(bar);
      barManager.MainMenu = bar;

      this.nativeItem = bar;
    }

    public override bool Visible
    {
      get { return ((Bar)this.nativeItem).Visible; }
      set { ((Bar)this.nativeItem).Visible = value; }
    }

    public override LinksInfo LinksPersistInfo
    {
      get { return ((Bar)this.nativeItem).LinksPersistInfo; }
    }

    public override BarItemLinkCollection BarItemLinks
    {
      get { return ((Bar)this.nativeItem).ItemLinks; }
    }

    /// <summary>
    /// The main menu accepts only items, buttons and submenus. Any other type throws
    /// ArgumentException.
    /// </summary>
    protected override IInternalBarControl CreateBarControl(
      ICommand command, CommandBarControlType type, int position)
    {
      IInternalBarControl barControl;

      switch (type)
      {
        case CommandBarControlType.Item:
        case CommandBarControlType.Button:
          barControl = new CommandBarButton(this, type, command, position);
          break;

        case CommandBarControlType.Menu:
          barControl = new SubMenuControl(this, type, command, position);
          break;

        default:
          throw new ArgumentException(string.Format(
            System.Globalization.CultureInfo.CurrentCulture,
            "Controls of type '{0}' are not supported.", type.ToString()));
      }

      return barControl;
    }

    protected override void ClearLinks()
    {
      ((Bar)this.nativeItem).ClearLinks();
      // Besides clearing the links, this also unregisters the bar as the manager's main menu.
      barManager.MainMenu = null;
    }
  }

  #endregion

  #region ToolbarPositionComparer

  /// <summary>
  /// Orders toolbars by ascending DefaultPosition, and both arguments must be StudioToolBar
  /// instances. Ties compare as 0, and ArrayList.Sort is not stable, so toolbars with equal
  /// positions keep no fixed order.
  /// </summary>
  internal sealed class ToolbarPositionComparer: IComparer
  {
    #region IComparer Members

    public int Compare(object x, object y)
    {
      StudioToolBar xBar = x as StudioToolBar;
      StudioToolBar yBar = y as StudioToolBar;

      if (xBar.DefaultPosition < yBar.DefaultPosition)
        return -1;
      if (xBar.DefaultPosition > yBar.DefaultPosition)
        return 1;
      return 0;
    }

    #endregion
  }

  #endregion

}
