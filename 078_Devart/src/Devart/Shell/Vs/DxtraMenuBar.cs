/*
 * Provides a menu-type command bar that only records its identity (type, names, parent name and
 * Guid). It reports itself as always visible and has no controls of its own. Adding a control
 * returns null, removing one does nothing, and ShowPopup only raises the Popup event. Delete
 * removes the bar from the global ServiceManager.CommandBars list.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Devart.Shell.Vs
{
  internal class DxtraMenuBar : ICommandBar
  {
    private string _name;
    private string _displayName;
    private string _parentName;
    private Guid _id;
    private CommandBarType _type;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DxtraMenuBar(CommandBarType type, string name, string displayName, string parentName, Guid id)
    {
      _type = type;
      _name = name;
      _displayName = displayName;
      _parentName = parentName;
      _id = id;
    }

    public string DisplayName
    {
      get { return _displayName; }
    }

    public string Name
    {
      get { return _name; }
    }

    public Guid Id
    {
      get { return _id; }
    }

    public string ParentName
    {
      get { return _parentName; }
    }

    public CommandBarType Type
    {
      get { return _type; }
    }

    public bool Visible
    {
      // Always reports visible, and the setter discards any assigned value.
      get { return true; }
      set { }
    }

    public Visibility Visibility
    {
      get { return default(Visibility); }
      set { }
    }

    public ICommandBarControlCollection Controls
    {
      // There is no control collection, so callers get null here rather than an empty collection.
      get { return null; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ICommandBarControl AddControl(ICommand command, CommandBarControlType type, int index)
    {
      // No control is created, so callers receive null for every command and index.
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveControl(ICommandBarControl control)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowPopup(Point location, ICommandTarget target)
    {
      // No menu is drawn here. Showing the popup only notifies Popup subscribers, and nothing
      // happens when there are none.
      if (Popup != null)
        Popup(this, EventArgs.Empty);
    }

    /// <summary>
    /// The shared command bar collection is cast to IList so this instance can be removed by
    /// reference.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Delete()
    {
      ((IList)ServiceManager.CommandBars).Remove(this);
    }

    public event EventHandler Popup;
  }
}
