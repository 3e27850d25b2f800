using System;
using System.Collections;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// Represents a shortcut context collection.
  /// </summary>
  internal class ShortcutContextCollection : CollectionBase, IShortcutContextCollection
  {
    private ShortcutManager manager;
    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    public ShortcutContextCollection(ShortcutManager manager)
    {
      this.manager = manager;
    }

    /// <summary>
    /// Gets an item with a specified index.
    /// </summary>
    public ShortcutContext this[int index]
    {
      get { return (ShortcutContext)this.List[index]; }
    }

    /// <summary>
    /// Gets an item with a specified name.
    /// </summary>
    public IShortcutContext this[string name]
    {
      get
      {
        for (int i = 0; i < this.Count; i++)
        {
          if ((this.List[i] as IShortcutContext).Name == name)
            return this.List[i] as IShortcutContext;
        }
        return null;
      }
    }

    #region IShortcutContextCollection implementation
    /// <summary>
    /// Gets an item with a specified index.
    /// </summary>
    IShortcutContext IShortcutContextCollection.this[int index]
    {
      get { return (IShortcutContext)this.List[index]; }
    }

    /// <summary>
    /// Creates a new shortcut context and adds it to collection.
    /// </summary>
    public IShortcutContext Add(string name, string displayName, string inheritedContextName)
    {
      IShortcutContext shortcutContext = new ShortcutContext(name, displayName, inheritedContextName, manager);
      List.Add(shortcutContext);
      return shortcutContext;
    }

    /// <summary>
    /// Removes a shortcut context.
    /// </summary>
    public void Remove(IShortcutContext shortcutContext)
    {
      // The context named "Global" can never be removed.
      if (shortcutContext.Name == "Global")
      {
        throw new InvalidOperationException("Cannot delete global context.");
      }
      int index = List.IndexOf(shortcutContext);
      // A context that is not found (-1) is left as is.
      if (index >= 0)
      {
        RemoveAt(index);
      }
    }

    /// <summary>
    /// Adds a shortcut context.
    /// </summary>
    public int Add(IShortcutContext shortcutContext)
    {
      return List.Add(shortcutContext);
    }
    #endregion

    #region Overriden implementation
    protected override void OnInsertComplete(int index, object value)
    {
      base.OnInsertComplete(index, value);
      // Indexes are built on insert only when a scheme is active; otherwise RebuildShortcutIndexes
      // must be called later.
      if (manager.ActiveScheme != null)
        ((ShortcutContext)value).RebuildShortcutIndexes();
    }

    #endregion
  }
}
