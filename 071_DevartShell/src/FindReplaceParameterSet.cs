/*
 * Holds one persistent group of find/replace settings: pattern, replace pattern, pattern type,
 * options, look-in place, file mask and folder name, plus two most-recent lists of patterns and
 * replacements capped at 20 entries. Every setter except the Folders auto-property compares
 * against the stored value and raises Changed only on a real change, telling listeners whether a
 * running search must restart. Only ReplacePattern reports that no restart is needed. Load and
 * Save run the base OptionGroup persistence and then read or write each recent list in its own
 * registry subkey.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Devart.Shell.Common.OptionGroup;

namespace Devart.Shell
{
  internal class FindReplaceParameterSet : Devart.Shell.Common.OptionGroup.OptionGroup
  {
    /// <summary>
    /// Registry subkey names, under the key passed to Load and Save, that hold the two recent
    /// lists.
    /// </summary>
    private const string RecentPatternsRegistryKey = "Recent Patterns";
    private const string RecentReplacePatternsRegistryKey = "Recent Replace Patterns";

    /// <summary>
    /// Cap for every recent list, also reused by FindReplaceParameters for recent folders and file
    /// masks.
    /// </summary>
    internal const int MaxRecentItemsNumber = 20;

    private string fileMask = string.Empty;
    private FolderSet folderSet;
    private LookInPlace lookInPlace;
    private FindReplaceOptions options;
    private string pattern;
    private FindReplacePattern patternType;
    private string replacePattern;
    /// <summary>
    /// The capacity only preallocates; the 20-entry cap is enforced by LoadRecentList and
    /// UpdateRecentList.
    /// </summary>
    private IList<string> recentPatterns = new List<string>(MaxRecentItemsNumber);
    private IList<string> recentReplacePatterns = new List<string>(MaxRecentItemsNumber);

    [PersistentAttribute]
    public string FileMask
    {
      get
      {
        return fileMask;
      }
      set
      {
        // Changed is raised only when the mask actually differs, so assigning the same value again
        // stays silent.
        if (fileMask != value)
        {
          fileMask = value;
          OnChanged(true);
        }
      }
    }
    /// <summary>
    /// Persisted name of the chosen folder set; it raises no Changed. FindReplaceParameters writes
    /// the registry value name of the matching recent folder here on save and matches it on load to
    /// restore FolderSet.
    /// </summary>
    [PersistentAttribute]
    public string Folders { get; set; }
    /// <summary>
    /// Not persisted itself; restored from the recent folder list through the Folders name.
    /// object.Equals also copes with null on either side.
    /// </summary>
    public FolderSet FolderSet
    {
      get
      {
        return folderSet;
      }
      set
      {
        if (!object.Equals(folderSet, value))
        {
          folderSet = value;
          OnChanged(true);
        }
      }
    }
    [PersistentAttribute]
    public LookInPlace LookInPlace
    {
      get
      {
        return lookInPlace;
      }
      set
      {
        if (lookInPlace != value)
        {
          lookInPlace = value;
          OnChanged(true);
        }
      }
    }
    [PersistentAttribute]
    public FindReplaceOptions Options
    {
      get
      {
        // The getter adds derived flags to the stored ones: ShowSkippedHiddenText always,
        // SelectedText when searching a selection, and IncludeHiddenText when the shell feature is
        // on. For example, stored CaseSensitive with LookInPlace.Selection reads back as
        // CaseSensitive | ShowSkippedHiddenText | SelectedText.
        var result = options | FindReplaceOptions.ShowSkippedHiddenText;
        if (lookInPlace == LookInPlace.Selection)
          result |= FindReplaceOptions.SelectedText;
        // The IShell service is looked up on every read, so a feature change takes effect on the
        // next read.
        if (ServiceManager.GetService<IShell>().InitParameters.Features.SearchHiddenTextByDefault)
          result |= FindReplaceOptions.IncludeHiddenText;
        return result;
      }
      set
      {
        if (options != value)
        {
          options = value;
          OnChanged(true);
        }
      }
    }
    [PersistentAttribute]
    public string Pattern
    {
      get
      {
        return pattern;
      }
      set
      {
        if (pattern != value)
        {
          pattern = value;
          OnChanged(true);
        }
      }
    }
    [PersistentAttribute]
    public FindReplacePattern PatternType
    {
      get
      {
        return patternType;
      }
      set
      {
        if (patternType != value)
        {
          patternType = value;
          OnChanged(true);
        }
      }
    }
    /// <summary>
    /// Returns the live list, so callers change the history in place.
    /// </summary>
    public IList<string> RecentPatterns
    {
      get
      {
        return recentPatterns;
      }
    }
    public IList<string> RecentReplacePatterns
    {
      get
      {
        return recentReplacePatterns;
      }
    }
    [PersistentAttribute]
    public string ReplacePattern
    {
      get
      {
        return replacePattern;
      }
      set
      {
        if (replacePattern != value)
        {
          replacePattern = value;
          // A new replacement text does not change what is found, so listeners are told no restart
          // is needed.
          OnChanged(false);
        }
      }
    }

    /// <summary>
    /// Appends the data of each value in the order GetValueNames returns them, ignoring the value
    /// names. It stops once the list holds 20 items, counting items already in it. A null key,
    /// meaning the subkey is absent, leaves the list unchanged.
    /// </summary>
    public static void LoadRecentList(RegistryKey key, IList<string> recentList)
    {
      if (key == null)
        return;
      foreach (string name in key.GetValueNames())
      {
        if (recentList.Count >= Devart.Shell.FindReplaceParameterSet.MaxRecentItemsNumber)
          break;
        recentList.Add(key.GetValue(name).ToString());
      }
    }
    /// <summary>
    /// Writes the items as values named by position with two digits, so ["foo", "bar"] becomes 00 =
    /// foo and 01 = bar, with the newest entry at 00.
    /// </summary>
    public static void SaveRecentList(RegistryKey key, IList<string> recentList)
    {
      int j = 0;
      foreach (string pattern in recentList) 
        key.SetValue(string.Format("{0:D2}", j++), pattern);
    }
    /// <summary>
    /// Moves the item to the front without duplicating it. If the item was present, Remove frees a
    /// slot. Otherwise a full list of 20 drops its last entry at index 19 before the insert, so the
    /// count never exceeds 20.
    /// </summary>
    public static void UpdateRecentList(IList<string> recentList, string item)
    {
      recentList.Remove(item);
      if (recentList.Count == Devart.Shell.FindReplaceParameterSet.MaxRecentItemsNumber)
        recentList.RemoveAt(Devart.Shell.FindReplaceParameterSet.MaxRecentItemsNumber - 1);
      recentList.Insert(0, item);
    }

    /// <summary>
    /// Base properties load first. OpenSubKey returns null for a missing subkey; LoadRecentList
    /// accepts that, and the using statement tolerates a null resource.
    /// </summary>
    public override void Load(RegistryKey key)
    {
      base.Load(key);
      using (RegistryKey subKey = key.OpenSubKey(RecentPatternsRegistryKey))
        FindReplaceParameterSet.LoadRecentList(subKey, recentPatterns);
      using (RegistryKey subKey = key.OpenSubKey(RecentReplacePatternsRegistryKey))
        FindReplaceParameterSet.LoadRecentList(subKey, recentReplacePatterns);
    }
    /// <summary>
    /// CreateSubKey opens the subkey or creates it, so saving works on a fresh registry key.
    /// </summary>
    public override void Save(RegistryKey key)
    {
      base.Save(key);
      using (RegistryKey subKey = key.CreateSubKey(RecentPatternsRegistryKey))
        FindReplaceParameterSet.SaveRecentList(subKey, recentPatterns);
      using (RegistryKey subKey = key.CreateSubKey(RecentReplacePatternsRegistryKey))
        FindReplaceParameterSet.SaveRecentList(subKey, recentReplacePatterns);
    }
    /// <summary>
    /// Pushes the current pattern and replacement to the front of their recent lists.
    /// </summary>
    public void UpdateRecentItems()
    {
      FindReplaceParameterSet.UpdateRecentList(recentPatterns, pattern);
      FindReplaceParameterSet.UpdateRecentList(recentReplacePatterns, replacePattern);
    }
    public event EventHandler<FindReplaceParametersChangedEventArgs> Changed;
    /// <summary>
    /// With no subscribers nothing happens.
    /// </summary>
    private void OnChanged(bool restartNeeded)
    {
      if (this.Changed == null)
        return;
      Changed(this, new FindReplaceParametersChangedEventArgs(restartNeeded));
    }
  }
}
