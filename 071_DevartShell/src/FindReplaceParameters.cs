/*
 * Gives find/replace a single settings object backed by two FindReplaceParameterSet instances.
 * Index 0 serves the Find and FindInFiles modes and index 1 serves every other mode; CurrentMode
 * picks which one most properties and IOptionGroup calls forward to. The object also owns state
 * both sets share: available look-in places, recent folder sets and recent file masks. Changes
 * from either set and from its own properties go through OnChanged. While BeginUpdate/EndUpdate
 * nesting is open, OnChanged keeps only the strongest pending state and raises one Changed when
 * the outermost EndUpdate runs. Registry persistence stores each set under subkeys "0" and "1" and
 * the shared lists under named subkeys, linking folder sets to the sets through their Folders
 * names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using System.Xml;
using System.Globalization;
using Devart.Shell.Interfaces.TextEditor;
using Devart.Shell.Common.OptionGroup;

namespace Devart.Shell
{
  internal class FindReplaceParameters : IFindReplaceParameters, IOptionGroup, ICloneable
  {
    private const string RecentFoldersRegistryKey = "Recent Folders";
    private const string RecentFileMasksRegistryKey = "Recent File Masks";

    /// <summary>
    /// Used as ordered levels rather than combined flags: OnChanged keeps the larger value while
    /// batching, so RestartNeeded outranks Modified, which outranks None.
    /// </summary>
    private enum ModificationState
    {
      None = 0,
      Modified = 0x1,
      RestartNeeded = 0x2
    }

    /// <summary>
    /// Count of LookInPlace values, used only as the initial capacity of availableLookInPlaces.
    /// </summary>
    internal static readonly int SupportedLookInPlacesNumber = Enum.GetValues(typeof(LookInPlace)).Length;

    private System.Collections.Generic.List<LookInPlace> availableLookInPlaces;
    /// <summary>
    /// Index 0 is the Find/FindInFiles set and index 1 the set for the other modes; see CurrentSet.
    /// </summary>
    private FindReplaceParameterSet[] parameters = new FindReplaceParameterSet[2];
    private System.Collections.Generic.List<FolderSet> recentFolders = new System.Collections.Generic.List<FolderSet>(FindReplaceParameterSet.MaxRecentItemsNumber);
    private System.Collections.Generic.List<string> recentFileMasks = new System.Collections.Generic.List<string>(FindReplaceParameterSet.MaxRecentItemsNumber);

    /// <summary>
    /// Pending change level and BeginUpdate nesting depth; a Changed event fires only when the
    /// depth returns to zero.
    /// </summary>
    private FindReplaceParameters.ModificationState modificationState = FindReplaceParameters.ModificationState.None;
    private int updateCount = 0;

    private FindReplaceMode currentMode;
    /// <summary>
    /// Builds default file masks from a Windows dialog filter of description|pattern pairs. The
    /// loop takes the odd-index patterns before the final pair, then adds them joined with ';',
    /// then the last pattern. For example, "A|*.a|B|*.b|All|*.*" yields *.a, *.b, "*.a;*.b" and
    /// *.*. An empty filter gives an empty list.
    /// </summary>
    private static IList<string> GetDefaultRecentFilters()
    {
      IList<string> result = new List<string>();
      string openDialogFilter = ServiceManager.Documents.GetOpenDialogFilter(FilterUsages.Search);
      if (string.IsNullOrEmpty(openDialogFilter))
        return result;
      string[] strArray = openDialogFilter.Split(new char[1]
      {
        '|'
      });
      // A filter without '|' has one element, and that array itself is returned as the list.
      if (strArray.Length < 2)
        return (IList<string>) strArray;
      StringBuilder stringBuilder = new StringBuilder();
      int index;
      // The bound Length - 2 leaves out the final pair, whose pattern is added separately after
      // the joined string.
      for (index = 1; index < strArray.Length - 2; ++index)
      {
        if (index % 2 != 0)
        {
          result.Add(strArray[index]);
          if (index > 1)
            stringBuilder.Append(';');
          stringBuilder.Append(strArray[index]);
        }
      }
      result.Add(stringBuilder.ToString());
      // Adds the last element, the pattern of the final pair.
      result.Add(strArray[strArray.Length - 1]);
      return result;
    }
    /// <summary>
    /// CurrentFolder and any other unlisted value map to an empty string; LookInPlaceText shows
    /// CurrentFolder through the folder set instead.
    /// </summary>
    public static string GetLookInPlaceText(LookInPlace place)
    {
      switch (place)
      {
        case LookInPlace.CurrentDocument:
          return GlossaryRes.LookInPlaceCurrentDocument;
        case LookInPlace.AllOpenDocuments:
          return GlossaryRes.LookInPlaceAllOpenDocuments;
        case LookInPlace.CurrentWindow:
          return GlossaryRes.LookInPlaceCurrentWindow;
        case LookInPlace.Selection:
          return GlossaryRes.LookInPlaceSelection;
        case LookInPlace.CurrentProject:
          return GlossaryRes.LookInPlaceCurrentProject;
      }
      return string.Empty;
    }
    /// <summary>
    /// FindReplacePattern.None, meaning plain text, gives an empty string.
    /// </summary>
    public static string GetPatternTypeText(FindReplacePattern patternType)
    {
      switch (patternType)
      {
        case FindReplacePattern.RegExp:
          return GlossaryRes.RegularExpressions;
        case FindReplacePattern.Wildcards:
          return GlossaryRes.Wildcards;
      }
      return string.Empty;
    }

    /// <summary>
    /// Both sets report to paramset_Changed, so their changes surface through this object's Changed
    /// and obey batching.
    /// </summary>
    public FindReplaceParameters()
    {
      parameters[0] = new FindReplaceParameterSet();
      parameters[1] = new FindReplaceParameterSet();
      foreach (var parameterSet in parameters)
        parameterSet.Changed += paramset_Changed;
      availableLookInPlaces = new System.Collections.Generic.List<LookInPlace>(SupportedLookInPlacesNumber);
    }

    public IEnumerable<LookInPlace> AvailableLookInPlaces
    {
      get
      {
        return availableLookInPlaces;
      }
      // Rewrites the list in place: it overwrites matching positions, appends extra items and
      // trims leftovers, raising Modified once only if content or order differs. For example, [A,
      // B, C] set to [A, C] overwrites B with C, removes the trailing C and raises one Changed. A
      // null value is ignored.
      set
      {
        if (value == null)
          return;
        int counter = 0;
        bool modified = false;
        foreach (var p in value)
        {
          var needUpdate = counter < availableLookInPlaces.Count;
          modified |= (!needUpdate || availableLookInPlaces[counter] != p);
          if (needUpdate)
          {
            availableLookInPlaces[counter] = p;
          }
          else
          {
            availableLookInPlaces.Add(p);
          }
          ++counter;
        }
        while (counter < availableLookInPlaces.Count)
        {
          modified |= true;
          availableLookInPlaces.RemoveAt(counter);
        }
        if (modified)
          OnChanged(FindReplaceParameters.ModificationState.Modified);
      }
    }
    /// <summary>
    /// Plain flag with no change notification.
    /// </summary>
    public bool CancelRequested
    {
      get;
      set;
    }
    public FolderSet CurrentFolderSet
    {
      get
      {
        return CurrentSet.FolderSet;
      }
      // The chosen set also moves to the front of the shared recent folders.
      set
      {
        CurrentSet.FolderSet = value;
        UpdateRecentFolders(value);
      }
    }
    public LookInPlace CurrentLookIn
    {
      get
      {
        return CurrentSet.LookInPlace;
      }
      set
      {
        CurrentSet.LookInPlace = value;
      }
    }
    public FindReplaceMode CurrentMode
    {
      get
      {
        return currentMode;
      }
      set
      {
        // Switching mode also switches CurrentSet, so every forwarded property then reads the
        // other parameter set.
        if (currentMode != value)
        {
          currentMode = value;
          OnChanged(ModificationState.Modified);
        }
      }
    }
    public string FileMask
    {
      get
      {
        return CurrentSet.FileMask;
      }
      // The mask goes to the front of the shared recent-mask list on every assignment, even when
      // it equals the current one.
      set
      {
        CurrentSet.FileMask = value;
        FindReplaceParameterSet.UpdateRecentList(recentFileMasks, value);
      }
    }
    public FindReplaceOptions Options
    {
      get
      {
        return CurrentSet.Options;
      }
      set
      {
        CurrentSet.Options = value;
      }
    }
    public string Pattern
    {
      get
      {
        return CurrentSet.Pattern;
      }
      set
      {
        CurrentSet.Pattern = value;
      }
    }
    public FindReplacePattern PatternType
    {
      get
      {
        return CurrentSet.PatternType;
      }
      set
      {
        CurrentSet.PatternType = value;
      }
    }
    public System.Collections.Generic.IList<string> RecentFileMasks
    {
      get
      {
        // Filled from the dialog filter on the first read of an empty list. If that filter is
        // empty, the list stays empty and is rebuilt on later reads.
        if (this.recentFileMasks.Count == 0)
        {
          this.recentFileMasks.AddRange((IEnumerable<string>) FindReplaceParameters.GetDefaultRecentFilters());
        }
        return (IList<string>) this.recentFileMasks;
      }
    }
    public System.Collections.Generic.IList<FolderSet> RecentFolders
    {
      get
      {
        return recentFolders;
      }
    }
    /// <summary>
    /// Each set keeps its own pattern histories, so the two mode groups do not mix their recent
    /// patterns.
    /// </summary>
    public System.Collections.Generic.IList<string> RecentPatterns
    {
      get
      {
        return CurrentSet.RecentPatterns;
      }
    }
    public System.Collections.Generic.IList<string> RecentReplacePatterns
    {
      get
      {
        return CurrentSet.RecentReplacePatterns;
      }
    }
    public string ReplacePattern
    {
      get
      {
        return CurrentSet.ReplacePattern;
      }
      set
      {
        CurrentSet.ReplacePattern = value;
      }
    }

    /// <summary>
    /// Calls must be paired with EndUpdate; the depth counts nesting so inner pairs do not fire
    /// events.
    /// </summary>
    public void BeginUpdate()
    {
      ++updateCount;
    }
    public void EndUpdate()
    {
      --updateCount;
      // Only the outermost EndUpdate fires, and only if something was recorded; OnChanged then
      // resets the pending state.
      if (updateCount == 0 && modificationState != ModificationState.None)
      {
        OnChanged(modificationState);
      }
    }
    public void UpdateRecentItems()
    {
      CurrentSet.UpdateRecentItems();
    }

    public event EventHandler<FindReplaceParametersChangedEventArgs> Changed;
    /// <summary>
    /// The IOptionGroup members below act on the current set only, so SetDefaults and CopyTo leave
    /// the other set untouched.
    /// </summary>
    public object GetValue(string optionName)
    {
      return CurrentSet.GetValue(optionName);
    }
    public T GetValue<T>(string optionName)
    {
      return CurrentSet.GetValue<T>(optionName);
    }
    public void SetValue(string optionName, object value)
    {
      CurrentSet.SetValue(optionName, value);
    }
    public bool IsOptionSupported(string optionName)
    {
      return CurrentSet.IsOptionSupported(optionName);
    }
    public object GetDefaultValue(string optionName)
    {
      return CurrentSet.GetDefaultValue(optionName);
    }
    public T GetDefaultValue<T>(string optionName)
    {
      return CurrentSet.GetDefaultValue<T>(optionName);
    }
    public void SetDefaults()
    {
      CurrentSet.SetDefaults();
    }
    public void CopyTo(IOptionGroup optionGroup)
    {
      CurrentSet.CopyTo(optionGroup);
    }

    /// <summary>
    /// A null key loads nothing. Batching merges the many property changes during loading into at
    /// most one Changed.
    /// </summary>
    public void Load(RegistryKey key)
    {
      if (key == null)
        return;
      BeginUpdate();
      try
      {
        LoadParameters(key);
        LoadRecentFileMasks(key);
        LoadRecentFolders(key);
      }
      finally
      {
        EndUpdate();
      }
    }
    /// <summary>
    /// Reads set 0 and then set 1 from the same reader, matching the write order in
    /// Save(XmlWriter).
    /// </summary>
    public void Load(System.Xml.XmlReader xmlIn)
    {
      BeginUpdate();
      try
      {
        parameters[0].Load(xmlIn);
        parameters[1].Load(xmlIn);
      }
      finally
      {
        EndUpdate();
      }
    }

    public void Save(RegistryKey key)
    {
      BeginUpdate();
      try
      {
        // Recent folders are saved first because that step writes each set's Folders name, which
        // SaveParameters then persists.
        SaveRecentFolders(key);
        SaveParameters(key);
        SaveRecentFileMasks(key);
      }
      finally
      {
        EndUpdate();
      }
    }
    public void Save(XmlWriter xmlOut)
    {
      parameters[0].Save(xmlOut);
      parameters[1].Save(xmlOut);
    }
    /// <summary>
    /// Returns this same instance, so changes made through the result affect this object.
    /// </summary>
    public object Clone()
    {
      return this;
    }

    public string LookInPlaceText
    {
      get
      {
        // For CurrentFolder the text comes from the current folder set's ToString instead of a
        // fixed label.
        return CurrentLookIn != LookInPlace.CurrentFolder ? GetLookInPlaceText(CurrentLookIn) : CurrentFolderSet.ToString();
      }
    }
    /// <summary>
    /// Joins the active option labels in a fixed order with ", ". For example, case-sensitive with
    /// RegExp gives "&lt;case label&gt;, &lt;regexp label&gt;"; the last two characters are trimmed
    /// off the final separator. With no options set, it returns an empty string.
    /// </summary>
    public string GetOptionsText()
    {
      StringBuilder options = new StringBuilder(128);
      if ((Options & FindReplaceOptions.CaseSensitive) != FindReplaceOptions.None)
        options.AppendFormat("{0}, ", ShellSR.CaseSensitive);
      if ((Options & FindReplaceOptions.WholeWordsOnly) != FindReplaceOptions.None)
        options.AppendFormat("{0}, ", ShellSR.WholeWordsOnly);
      if (PatternType != FindReplacePattern.None)
        options.AppendFormat("{0}, ", GetPatternTypeText(PatternType));
      if ((Options & FindReplaceOptions.IncludeSubfolders) != FindReplaceOptions.None)
        options.AppendFormat("{0}, ", ShellSR.IncludeSubfolder);
      if (options.Length > 0)
        options.Remove(options.Length - 2, 2);
      return options.ToString();
    }
    public override string ToString()
    {
      // Find and FindOnly use the three-argument find header; every other mode uses the replace
      // header, which adds the replacement text.
      return CurrentMode == FindReplaceMode.Find || CurrentMode == FindReplaceMode.FindOnly
        ? string.Format(CultureInfo.CurrentCulture, StringsRes.FindAllHeaderFormat, Pattern, LookInPlaceText, GetOptionsText())
        : string.Format(CultureInfo.CurrentCulture, StringsRes.ReplaceAllHeaderFormat, Pattern, ReplacePattern, LookInPlaceText, GetOptionsText());
    }
    private FindReplaceParameterSet CurrentSet
    {
      get
      {
        // Any mode other than Find or FindInFiles maps to parameters[1].
        return CurrentMode == FindReplaceMode.Find || CurrentMode == FindReplaceMode.FindInFiles ? parameters[0] : parameters[1];
      }
    }
    private void LoadParameters(RegistryKey key)
    {
      int length = 0;
      foreach (FindReplaceParameterSet parameterSet in parameters)
      {
        // Subkey names are the array indexes "0" and "1", as written by SaveParameters. A missing
        // subkey leaves that set at its current values.
        using (RegistryKey parameterKey = key.OpenSubKey(length.ToString()))
        {
          if (parameterKey != null)
            parameterSet.Load(parameterKey);
        }
        ++length;
      }
    }
    private void LoadRecentFileMasks(RegistryKey key)
    {
      using (RegistryKey recentKey = key.OpenSubKey(FindReplaceParameters.RecentFileMasksRegistryKey))
        FindReplaceParameterSet.LoadRecentList(recentKey, recentFileMasks);
    }
    private void LoadRecentFolders(RegistryKey key)
    {
      // Value names of exactly two digits were written by SaveRecentFolders for unnamed sets, so
      // they load with a null name; any other value name becomes the set's Name. Each loaded set
      // whose value name equals a set's Folders string is reassigned as that set's FolderSet. That
      // assignment raises Changed through the set, which the surrounding Load batch absorbs.
      RegistryKey folderKey = key.OpenSubKey(FindReplaceParameters.RecentFoldersRegistryKey);
      if (folderKey == null)
        return;
      using (folderKey)
      foreach (string name in folderKey.GetValueNames())
      {
        if (recentFolders.Count >= FindReplaceParameterSet.MaxRecentItemsNumber)
          break;
        // A named set whose name is exactly two digits is indistinguishable from an unnamed one
        // and loads without a name.
        var bIsName = (name.Length != 2 || !char.IsDigit(name[0]) || !char.IsDigit(name[1]));
        var folderName = bIsName ? name : null;
        FolderSet folderSet = new FolderSet(folderName, folderKey.GetValue(name).ToString());
        recentFolders.Add(folderSet);
        if (name == parameters[0].Folders)
          parameters[0].FolderSet = folderSet;
        if (name == parameters[1].Folders)
          parameters[1].FolderSet = folderSet;
      }
    }
    /// <summary>
    /// With no subscribers nothing is recorded. While batching, the stronger of the new and pending
    /// states is kept. Otherwise the event fires at once, with RestartNeeded mapped to the restart
    /// flag, and the pending state is cleared.
    /// </summary>
    private void OnChanged(ModificationState state)
    {
      if (this.Changed == null)
        return;
      if (updateCount > 0)
      {
        modificationState = state > modificationState ? state : modificationState;
      }
      else
      {
        Changed(this, new FindReplaceParametersChangedEventArgs(state == ModificationState.RestartNeeded));
        modificationState = ModificationState.None;
      }
    }
    private void SaveParameters(RegistryKey key)
    {
      int subkeyName = 0;
      foreach (FindReplaceParameterSet parameterSet in parameters)
      {
        // CreateSubKey creates "0" and "1" if absent, mirroring LoadParameters.
        using (RegistryKey parameterKey = key.CreateSubKey(subkeyName.ToString()))
        {
          parameterSet.Save(parameterKey);
        }
        ++subkeyName;
      }
    }
    private void SaveRecentFileMasks(RegistryKey key)
    {
      using (RegistryKey recentKey = key.CreateSubKey(FindReplaceParameters.RecentFileMasksRegistryKey))
      {
        FindReplaceParameterSet.SaveRecentList(recentKey, recentFileMasks);
      }
    }
    private void SaveRecentFolders(RegistryKey key)
    {
      using (RegistryKey folderKey = key.CreateSubKey(FindReplaceParameters.RecentFoldersRegistryKey))
      {
        int j = 0;
        foreach (FolderSet folderSet in recentFolders)
        {
          // Unnamed sets get sequential two-digit names, and the counter advances only for them.
          // For example, [named "Src", unnamed, unnamed] is stored as Src, 00 and 01.
          string name = folderSet.Name ?? string.Format("{0:D2}", j++);
          folderKey.SetValue(name, folderSet.Folders);
          // Records the value name under which each set's current folder set was stored, so
          // LoadRecentFolders can reconnect them.
          if (parameters[0].FolderSet == folderSet)
            parameters[0].Folders = name;
          if (parameters[1].FolderSet == folderSet)
            parameters[1].Folders = name;
        }
      }
    }
    /// <summary>
    /// Looks for the first entry with the same name when the new set is named, or with the same
    /// Folders string. A match is removed; otherwise a full list of 20 drops its last entry. The
    /// new object is then inserted at the front, replacing any matched entry.
    /// </summary>
    private void UpdateRecentFolders(FolderSet folderSet)
    {
      int index = -1;
      for (int i = 0; index < 0 && i < recentFolders.Count; ++i)
      {
        FolderSet mFolderSet = recentFolders[i];
        if (folderSet.IsNamed && folderSet.Name == mFolderSet.Name || folderSet.Folders == mFolderSet.Folders)
        {
          index = i;
        }
      }
      if (index >= 0)
      {
        recentFolders.RemoveAt(index);
      }
      else if (recentFolders.Count == Devart.Shell.FindReplaceParameterSet.MaxRecentItemsNumber)
      {
        recentFolders.RemoveAt(Devart.Shell.FindReplaceParameterSet.MaxRecentItemsNumber - 1);
      }
      recentFolders.Insert(0, folderSet);
    }
    /// <summary>
    /// Translates the set's restart flag into the matching modification level.
    /// </summary>
    private void paramset_Changed(object sender, FindReplaceParametersChangedEventArgs e)
    {
      OnChanged(e.RestartNeeded ? ModificationState.RestartNeeded : ModificationState.Modified);
    }
  }
}
