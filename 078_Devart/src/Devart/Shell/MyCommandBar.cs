/*
 * Holds a command bar's identity (type, name, display name, parent name, id) and turns ShowPopup
 * into a Popup event instead of drawing a menu; MyCommandBars creates it for context-menu bars.
 * Popup subscribers are stored in FPopup through a compare-and-swap loop, so concurrent add and
 * remove calls do not overwrite each other. Delete takes the bar out of the shared
 * ServiceManager.CommandBars collection.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraBars;
using System.Drawing;

namespace Devart.Shell
{
  internal class MyCommandBar : ICommandBar
  {
    #region Constructors And Destructors

    public MyCommandBar(CommandBarType type, string name, string displayName, string parent, Guid id)
    {
      FType =  type;
      FName = name;
      FDisplayName = displayName;
      FParent = parent;
      FId = id;
    }

    #endregion

    #region Methods

    public ICommandBarControl AddControl(ICommand cmd, CommandBarControlType type, int position)
    {
      return null;
    }

    public void RemoveControl(ICommandBarControl control)
    {
    }

    public void ShowPopup(Point point, ICommandTarget target)
    {
      // The point and target are not used; listeners get this bar as sender and EventArgs.Empty,
      // and nothing happens when no handler is attached.
      if (FPopup != null)
        FPopup(this, EventArgs.Empty);
    }

    /// <summary>
    /// Goes through the non-generic IList view of the collection, so the cast throws
    /// InvalidCastException if that collection does not implement IList.
    /// </summary>
    public void Delete()
    {
      ((System.Collections.IList)ServiceManager.CommandBars).Remove(this);
    }

    #endregion

    #region Event Declarations

    public event EventHandler Popup
    {
      add
      {
        EventHandler handler = FPopup;
        EventHandler snapshot;
        // CompareExchange stores newValue only if FPopup still equals snapshot and returns what it
        // found there; a mismatch means another thread changed the list, so the combine is redone
        // on the fresh value.
        do
        {
          snapshot = handler;
          EventHandler newValue = (EventHandler)Delegate.Combine(snapshot, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref FPopup, newValue, snapshot);
        }
        while (handler != snapshot);
      }
      remove
      {
        EventHandler handler = FPopup;
        EventHandler snapshot;
        do
        {
          snapshot = handler;
          // Same retry loop as add; Delegate.Remove leaves the list unchanged when value was never
          // subscribed.
          EventHandler newValue = (EventHandler)Delegate.Remove(snapshot, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref FPopup, newValue, snapshot);
        }
        while (handler != snapshot);
      }
    }

    #endregion

    #region Fields And Properties

    private EventHandler FPopup;
    private string FName;
    private string FDisplayName;
    private string FParent;
    private Guid FId;
    private CommandBarType FType;

    public string DisplayName
    {
      get { return FDisplayName; }
    }

    public string Name
    {
      get { return FName; }
    }

    public Guid Id
    {
      get { return FId; }
    }

    public string ParentName
    {
      get { return FParent; }
    }

    public CommandBarType Type
    {
      get { return FType; }
    }

    /// <summary>
    /// Always reports visible; assignments are ignored.
    /// </summary>
    public bool Visible
    {
      get { return true; }
      set { }
    }

    public Visibility Visibility
    {
      get { return Visibility.AlwaysVisible; }
      set { }
    }

    public ICommandBarControlCollection Controls
    {
      // Callers must not ask this bar for its controls.
      get { throw new NotSupportedException(); }
    }

    #endregion
  }
}
