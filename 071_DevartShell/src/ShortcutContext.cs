/*
 * Resolves one- and two-key shortcut presses for a named context. RebuildShortcutIndexes flattens
 * the active scheme's table for this name, and every table it inherits from, into two hashtables.
 * ProcessFirstKey and ProcesSecondKey then answer each key press with a single lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Devart.Common;

namespace Devart.Shell
{
  /// <summary>
  /// Represents a shortcut context.
  /// </summary>
  internal class ShortcutContext : IShortcutContext
  {
    private string name;
    private string displayName;
    private string inheritedContextName;
    private ShortcutManager manager;
    private ShortcutContext inheritedContext;

    /// <summary>
    /// Maps a first key (as a long) to its command, or to the string "Group" when the key starts a
    /// two-key sequence.
    /// </summary>
    private Hashtable singleShortcutIndex = new Hashtable();
    /// <summary>
    /// Keyed by the first key in the low 32 bits and the second key in the high 32 bits.
    /// </summary>
    private Hashtable doubleShortcutIndex = new Hashtable();

    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    public ShortcutContext(string name, string displayName,
      string inheritedContextName, ShortcutManager manager)
    {
      this.name = name;
      this.displayName = displayName;
      this.inheritedContextName = inheritedContextName;
      this.manager = manager;
    }

    #region IShortcutContext implementation
    /// <summary>
    /// Gets or sets name of context.
    /// </summary>
    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    /// <summary>
    /// Gets or sets a human readable name of context.
    /// </summary>
    public string DisplayName
    {
      get { return displayName; }
      set { displayName = value; }
    }

    /// <summary>
    /// Gets or sets context, wich was inherited.
    /// </summary>
    public IShortcutContext InheritedContext
    {
      get { return inheritedContext; }
      // Any value that is not a ShortcutContext is stored as null.
      set { inheritedContext = value as ShortcutContext; }
    }

    internal string InheritedContextName
    {
      get { return inheritedContextName; }
      set { inheritedContextName = value; }
    }

    /// <summary>
    /// Gets a command bound to the first key.
    /// </summary>
    public ICommand ProcessFirstKey(Shortcut firstKey, out bool hasSecondKey)
    {
      object command = singleShortcutIndex[(long)firstKey];
      // hasSecondKey is true only for the "Group" marker; then the method returns null and the
      // caller needs ProcesSecondKey.
      hasSecondKey = (command is string && ((string)command) == "Group");
      return command as ICommand;
    }

    /// <summary>
    /// Gets a command bound to both pressed keys.
    /// </summary>
    public ICommand ProcesSecondKey(Shortcut firstKey, Shortcut secondKey)
    {
      long keyBuffer = (long)firstKey;
      long secondKeyBuffer = (long)secondKey;
      // This packs the keys the same way as RebuildShortcutIndexes. Example: first 5 and second 7
      // give 5 | (7 << 32) = 0x0000000700000005.
      keyBuffer = keyBuffer | (secondKeyBuffer << 32);
      object command = doubleShortcutIndex[keyBuffer];
      return command as ICommand;
    }

    /// <summary>
    /// Rebuilds shortcut indexes.
    /// </summary>
    public void RebuildShortcutIndexes()
    {
      singleShortcutIndex.Clear();
      doubleShortcutIndex.Clear();

      List<IShortcutTable> grandInheritedTables = new List<IShortcutTable>();
      // The tables are collected nearest first: this context's own table, then each InheritedTable
      // in turn.
      for (IShortcutTable inheritedTable = manager.ActiveScheme.ShortcutTables[name];
        inheritedTable != null; inheritedTable = inheritedTable.InheritedTable)
      {
        grandInheritedTables.Add(inheritedTable);
      }

      foreach (IShortcutTable shortcutTable in (IEnumerable)grandInheritedTables)
      {
        for (int i = 0; i < shortcutTable.Count; i++)
        {
          // A SecondKey of zero marks a one-key binding.
          if (((int)(shortcutTable[i].SecondKey)) == 0)
          {
            // Entries are only added when the key is missing, so a nearer table overrides an
            // inherited one, and within a table the first entry wins.
            if (!singleShortcutIndex.Contains((long)shortcutTable[i].FirstKey))
              singleShortcutIndex.Add((long)shortcutTable[i].FirstKey, shortcutTable[i].Command);
          }
          else
          {
            long keyBuffer = (long)shortcutTable[i].FirstKey;
            long secondKeyBuffer = (long)shortcutTable[i].SecondKey;
            // If a one-key command already holds this first key, no "Group" marker is set, so the
            // two-key binding cannot be reached from ProcessFirstKey.
            if (!singleShortcutIndex.Contains(keyBuffer))
              singleShortcutIndex.Add(keyBuffer, "Group");
            long doubleKey = keyBuffer | (secondKeyBuffer << 32);
            if (!doubleShortcutIndex.Contains(doubleKey))
              doubleShortcutIndex.Add(doubleKey, shortcutTable[i].Command);
          }
        }
      }
    }
    #endregion

    #region Overriden implementation
    public override string ToString()
    {
      return displayName;
    }
    #endregion
  }
}
