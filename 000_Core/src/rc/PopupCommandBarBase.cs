using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Shell;
using DevExpress.XtraBars;

namespace rc
{
  /// <summary>
  /// Base of the popup and list command bars: holds the controls ordered by position, creates
  /// their native links once the bar's native item exists, and routes clicks to the commands.
  /// Positions divided by 100 give the group, so a separator begins where the group changes.
  /// </summary>
  internal abstract class PopupCommandBarBase : nH
  {
    protected const int ItemsPerGroup = 100;
    protected BarManager bg6;
    /// <summary>
    /// The native item of the bar (a sub item or a popup container); null until created.
    /// </summary>
    protected object dgL;
    private readonly string name;
    private readonly string displayName;
    private readonly Guid id;
    private readonly CommandBarType type;
    private readonly CommandBarControlCollection controls = new CommandBarControlCollection();

    public event EventHandler ItemClicked;

    public event EventHandler Popup;

    protected PopupCommandBarBase(BarManager manager, CommandBarType type, string name, string displayName, Guid id)
    {
      this.bg6 = manager;
      this.type = type;
      this.name = name;
      this.displayName = displayName;
      this.id = id;
    }

    public virtual string Name
    {
      get { return this.name; }
    }

    public virtual string DisplayName
    {
      get { return this.displayName; }
    }

    public virtual Guid Id
    {
      get { return this.id; }
    }

    public virtual CommandBarType Type
    {
      get { return this.type; }
    }

    public virtual BarManager BarManager
    {
      get { return this.bg6; }
    }

    public virtual CommandBarControlCollection Controls
    {
      get { return this.controls; }
    }

    public abstract bool Visible { get; set; }

    /// <summary>
    /// The name of the bar that hosts this one, if any.
    /// </summary>
    public virtual string Xzl()
    {
      return null;
    }

    public virtual LinksInfo lNuN()
    {
      return null;
    }

    public virtual BarItemLinkCollection eNuZ()
    {
      return null;
    }

    /// <summary>
    /// The native item, created on first access.
    /// </summary>
    public virtual object rNuu()
    {
      if (this.dgL == null)
      {
        this.ONZl();
      }
      return this.dgL;
    }

    /// <summary>
    /// Whether the native item exists.
    /// </summary>
    protected virtual bool JNZw()
    {
      return this.dgL != null;
    }

    /// <summary>
    /// Creates the native item; bars that have one override this.
    /// </summary>
    protected virtual void ONZl()
    {
      throw new NotSupportedException();
    }

    protected abstract YU XNZ2(ICommand command, CommandBarControlType type, int position);

    public virtual a8 Pzb(ICommand command, CommandBarControlType type, int position)
    {
      YU control = this.XNZ2(command, type, position);
      if (control != null)
      {
        this.controls.Add(control);
        this.CreateControlItem(control);
      }
      return control;
    }

    public virtual void Yzv(a8 control)
    {
      if (control == null)
      {
        throw new ArgumentException("Control cannot be null.");
      }
      YU internalControl = control as YU;
      if (internalControl == null || internalControl.GetParent() != this)
      {
        throw new ArgumentException("Specified control does not belong to the current command bar.");
      }
      this.RemoveControlLink(internalControl);
      int index = this.controls.IndexOf(control);
      this.controls.Remove(control);
      this.UpdateGroup(this.controls[index] as YU, this.controls[index - 1] as YU, this.controls[index + 1] as YU);
    }

    /// <summary>
    /// Removes the native links of all controls; the bar itself stays registered.
    /// </summary>
    protected virtual void PNZR()
    {
      foreach (a8 control in this.controls)
      {
        this.RemoveControlLink(control as YU);
      }
    }

    /// <summary>
    /// Creates the native links of every control that has none yet.
    /// </summary>
    public virtual void VNuP()
    {
      List<a8> list = new List<a8>(this.controls);
      foreach (a8 control in list)
      {
        this.CreateControlItem(control as YU);
      }
    }

    public virtual void UpdateControls()
    {
      for (int i = this.controls.Count - 1; i >= 0; i--)
      {
        YU control = this.controls[i] as YU;
        if (control != null && control.IsLinked())
        {
          this.UpdateCommand(control);
          control.UpdateState(false);
        }
      }
    }

    public virtual CommandStatus UpdateCommand(a8 control)
    {
      if (control.Command == null)
      {
        return CommandStatus.Unsupported;
      }
      return ((ICommandTarget)ServiceManager.Commands).UpdateCommand(control.Command, null);
    }

    public virtual CommandStatus InvokeCommand(a8 control, object argument)
    {
      if (control.Command == null)
      {
        return CommandStatus.Unsupported;
      }
      return ((ICommandTarget)ServiceManager.Commands).InvokeCommand(control.Command, argument);
    }

    /// <summary>
    /// A click: listeners hear of it first, then the command runs and the control is refreshed.
    /// </summary>
    public virtual void kNu9(YU control)
    {
      if (this.ItemClicked != null)
      {
        this.ItemClicked(control, EventArgs.Empty);
      }
      this.InvokeCommand(control, null);
      this.UpdateCommand(control);
      control.UpdateState(false);
    }

    /// <summary>
    /// Adds a listener to control clicks; the sender is the clicked control.
    /// </summary>
    public void kg9(EventHandler handler)
    {
      this.ItemClicked += handler;
    }

    /// <summary>
    /// Called before the bar drops down; cancel stops it.
    /// </summary>
    public virtual void LNuh(ref bool cancel)
    {
    }

    /// <summary>
    /// Raises Popup.
    /// </summary>
    protected void SPQ()
    {
      if (this.Popup != null)
      {
        this.Popup(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Gives each control the shortcut of its command from the first active table that has one.
    /// </summary>
    protected void NPU()
    {
      List<IShortcutTable> tables = GetActiveShortcutTables();
      foreach (a8 item in this.controls)
      {
        YU control = item as YU;
        if (control == null || control.Command == null)
        {
          continue;
        }
        IShortcutTableEntry found = null;
        foreach (IShortcutTable table in tables)
        {
          found = table.FindEntry(control.Command);
          if (found != null)
          {
            break;
          }
        }
        control.Shortcut = found;
      }
    }

    private static List<IShortcutTable> GetActiveShortcutTables()
    {
      List<IShortcutTable> tables = new List<IShortcutTable>();
      IShortcutManager shortcuts = ServiceManager.Shortcuts;
      IShortcutScheme scheme = shortcuts != null ? shortcuts.ActiveScheme : null;
      if (scheme == null)
      {
        return tables;
      }
      IShortcutContext context = shortcuts.ActiveContext;
      if (context != null)
      {
        for (IShortcutTable table = scheme.ShortcutTables[context.Name]; table != null; table = table.InheritedTable)
        {
          tables.Add(table);
        }
      }
      if (context == null || context.Name != "Global")
      {
        IShortcutTable global = scheme.ShortcutTables["Global"];
        if (global != null && !tables.Contains(global))
        {
          tables.Add(global);
        }
      }
      return tables;
    }

    /// <summary>
    /// Links a control's item into the native bar at its place among the linked controls, unless
    /// the bar has no native item yet or the control is linked already.
    /// </summary>
    protected virtual void CreateControlItem(YU control)
    {
      if (control == null || !this.JNZw() || control.IsLinked())
      {
        return;
      }
      int index = this.controls.IndexOf(control);
      YU prev = this.controls[index - 1] as YU;
      YU next = this.controls[index + 1] as YU;
      int insertIndex = 0;
      if (prev != null)
      {
        foreach (a8 item in this.controls)
        {
          YU current = item as YU;
          if (current == control)
          {
            break;
          }
          if (current != null && current.IsLinked())
          {
            insertIndex++;
          }
        }
      }
      Control mainForm = ServiceManager.GetService(typeof(IMainForm)) as Control;
      if (this.eNuZ() != null && mainForm != null && mainForm.IsHandleCreated)
      {
        control.SetLink(this.eNuZ().Insert(insertIndex, control.GetItem()));
      }
      else if (this.lNuN() != null)
      {
        LinkPersistInfo info = new LinkPersistInfo(control.GetItem());
        this.lNuN().Insert(insertIndex, info);
        control.SetLinkInfo(info);
      }
      this.UpdateGroup(control, prev, next);
      control.UpdateState(true);
    }

    protected virtual void RemoveControlLink(YU control)
    {
      if (control == null)
      {
        return;
      }
      if (control.GetLink() != null)
      {
        if (this.eNuZ() != null)
        {
          this.eNuZ().Remove(control.GetLink());
        }
        control.SetLink(null);
      }
      else if (control.GetLinkInfo() != null)
      {
        if (this.lNuN() != null)
        {
          this.lNuN().Remove(control.GetLinkInfo());
        }
        control.SetLinkInfo(null);
      }
    }

    private void UpdateGroup(YU control, YU prev, YU next)
    {
      if (control == null)
      {
        return;
      }
      control.SetBeginGroup(prev != null && control.Position / ItemsPerGroup != prev.Position / ItemsPerGroup);
      if (next != null)
      {
        next.SetBeginGroup(control.Position / ItemsPerGroup != next.Position / ItemsPerGroup);
      }
    }
  }
}
