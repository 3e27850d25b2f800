/*
 * Wraps a command as a control on a command bar, backed by a bar item that is created lazily plus
 * either a BarItemLink or a LinkPersistInfo that places it on the bar. Subclasses build the item
 * in CreateBarItem and hand it to the BarItem setter, which names it after the command and raises
 * BarItemCreated. Caption, Enabled and ToolTip read through the BarItem getter, so touching them
 * forces creation. UpdateState copies enabled, visible, caption, tooltip and image from the
 * command, but does nothing until a link or persist info has been assigned.
 */
using DevExpress.Skins;
using DevExpress.Utils.Paint;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using System.Windows.Forms;
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars.Docking;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Registrator;
using DevExpress.XtraBars.Helpers;
using DevExpress.XtraBars.ViewInfo;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.ViewInfo;
using DevExpress.XtraBars.Ribbon.Helpers;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Localization;
using DevExpress.XtraBars.Localization;
using Devart.Shell.Controls;

namespace Devart.Shell
{
  internal abstract class BarControlBase : IInternalBarControl, ICommandBarControl
  {
    protected IInternalCommandBar parentBar;
    protected CommandBarControlType type;
    protected ICommand command;
    protected IShortcutTableEntry shortcut;

    protected LinkPersistInfo linkPersistInfo;
    protected BarItemLink barItemLink;
    protected BarItem barItem;

    protected bool executing;
    protected bool showCaption;
    /// <summary>
    /// Stays -1 unless the constructor supplies a position; the Position setter never changes it.
    /// </summary>
    protected int position = -1;

    #region Constructors

    public BarControlBase(IInternalCommandBar parentBar, CommandBarControlType type,
      ICommand command, int position)
    {
      this.parentBar = parentBar;
      this.type = type;
      this.command = command;
      this.position = position;
    }

    #endregion

    #region Properties

    /// <summary>
    /// True once the bar item exists, whereas IsCreated is true once a link or persist info has
    /// been assigned; the two can differ.
    /// </summary>
    internal virtual bool Created
    {
      get { return barItem != null; }
    }

    /// <summary>
    /// Subclasses override this to build the item and assign it through the BarItem setter; the
    /// base version leaves the item null.
    /// </summary>
    protected virtual void CreateBarItem()
    {
    }

    #region ICommandBarControl Members

    public virtual string Caption
    {
      get { return BarItem.Caption; }
      set { BarItem.Caption = value; }
    }

    public virtual bool CaptionVisible
    {
      get 
      {
        return showCaption;
      }
      set
      {
        // Acts only on a change, so stripping happens once per switch to visible. On a menu bar,
        // "&File" becomes "File"; reading Caption here creates the item if needed.
        if (showCaption != value)
        {
          showCaption = value;

          if (showCaption && parentBar.Type == CommandBarType.MenuBar)
            Caption = Caption.Replace("&", "");
        }
      }
    }

    public virtual ICommand Command
    {
      get { return command; }
    }

    public virtual bool Enabled
    {
      get { return BarItem.Enabled; }
      set { BarItem.Enabled = value; }
    }

    public virtual int Position
    {
      get { return position; }
      set { throw new InvalidOperationException("Position changing is not allowed."); }
    }

    public virtual IShortcutTableEntry Shortcut
    {
      get { return shortcut; }
      // The value is always stored, but it reaches the bar item only if the item already exists;
      // both key codes are cast straight to Keys.
      set
      {
        shortcut = value;

        if (barItem != null)
        {
          if (shortcut != null)
            barItem.ItemShortcut = new BarShortcut((Keys)shortcut.FirstKey, 
              (Keys)shortcut.SecondKey);
          else
            barItem.ItemShortcut = null;
        }
      }
    }

    public virtual string ToolTip
    {
      get { return BarItem.Hint; }
      set { BarItem.Hint = value; }
    }

    public virtual CommandBarControlType Type
    {
      get { return type; }
    }

    public virtual bool Visible
    {
      // Prefers the live link, then the persisted link, then the persisted flag, and reports false
      // when neither link nor persist info is set.
      get 
      {
        if (barItemLink != null)
          return barItemLink.Visible;
        else if (linkPersistInfo != null)
        {
          if (linkPersistInfo.Link != null)
            return linkPersistInfo.Link.Visible;
          else
            return linkPersistInfo.Visible;
        }
        else 
          return false;
      }
      set 
      {
        // Writes to every holder that is present so the live and persisted states agree.
        if (barItemLink != null)
          barItemLink.Visible = value;
        if (linkPersistInfo != null)
        {
          linkPersistInfo.Visible = value;
          if (linkPersistInfo.Link != null)
            linkPersistInfo.Link.Visible = value;
        }
      }
    }

    public virtual ICommandBar ParentBar
    {
      get { return parentBar; }
    }

    #endregion

    #region IInternalBarControl Members

    public virtual bool IsCreated
    {
      // Either holder counts, so a control persisted but not yet linked already receives
      // UpdateState refreshes.
      get { return LinkPersistInfo != null || BarItemLink != null; }
    }

    public LinkPersistInfo LinkPersistInfo
    {
      get 
      {
        return linkPersistInfo; 
      }
      set 
      {
        linkPersistInfo = value;
      }
    }

    public BarItemLink BarItemLink
    {
      get 
      {
        return barItemLink;
      }
      set 
      {
        barItemLink = value;
      }
    }

    public BarItem BarItem
    {
      get 
      {
        if (barItem == null)
          CreateBarItem();

        return barItem;
      }
      set 
      {
        // With group "File" and command name "Open" the item is named "File.Open". The event fires
        // on every assignment, including null.
        barItem = value;
        if (barItem != null && command != null)
          barItem.Name = command.Group + "." + command.Name;

        if (BarItemCreated != null)
          BarItemCreated(this, EventArgs.Empty);
      }
    }

    public virtual void SetBeginGroup(bool value)
    {
      // Persist info takes precedence over the live link; with neither present the call does
      // nothing.
      if (LinkPersistInfo != null)
        LinkPersistInfo.BeginGroup = value;
      else if (BarItemLink != null)
        BarItemLink.BeginGroup = value;
    }

    public virtual void PrepareForUpdate()
    {
    }

    public virtual void UpdateState(bool byDefault)
    {
      if (command == null || !IsCreated)
        return;

      // Enabled and visibility are refreshed on every call; the rest depends on byDefault and the
      // command's behaviour flags.
      Enabled = command.Enabled;
      Visible = command.Visible;

      if (byDefault)
      {
        // The cast requires the command to be the concrete Command class, since ImageIndex is read
        // from it.
        if (BarItem != null)
          BarItem.ImageIndex = ((Command)command).ImageIndex;

        string text = command.Text;
        // Same ampersand stripping as CaptionVisible, applied to the command text for a menu bar
        // showing captions.
        if (showCaption && parentBar.Type == CommandBarType.MenuBar)
          text = text.Replace("&", "");

        Caption = text;
        ToolTip = command.ToolTip;
      }
      else 
      {
        // A partial refresh updates text only for commands flagged VisiblePropertyChanges, and
        // empty text or tooltip never overwrites the current one.
        if ((command.Behaviour & CommandBehaviour.VisiblePropertyChanges) == CommandBehaviour.VisiblePropertyChanges)
        {
          if (!String.IsNullOrEmpty(command.Text))
            Caption = showCaption && parentBar.Type == CommandBarType.MenuBar ? command.Text.Replace("&", "") : command.Text;
          if (!String.IsNullOrEmpty(command.ToolTip))
            ToolTip = command.ToolTip;
        }

        if ((command.Behaviour & CommandBehaviour.ImageChanges) == CommandBehaviour.ImageChanges && BarItem != null)
          BarItem.ImageIndex = ((Command)command).ImageIndex;
      }
    }

    #endregion

    public event EventHandler BarItemCreated;

    #endregion
  }
}
