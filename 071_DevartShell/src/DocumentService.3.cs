using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Common;

namespace Devart.Shell
{
  /// <summary>
  /// Data structure which represents information required for saving one item.
  /// </summary>
  internal sealed class ItemSaveInfo
  {
    /// <summary>
    /// Item to save (IDocument or IProject).
    /// </summary>
    public object Item;
    /// <summary>
    /// Options to pass to IDocument.Save() or IProject.Save() when saving this item.
    /// </summary>
    public SaveOptions SaveOptions;
    /// <summary>
    /// File name to pass to IDocument.Save() when saving this item (IDocument items only).
    /// </summary>
    public string NewFileName;

    /// <summary>
    /// Indicates whether IMainProcess.OnClosing has been called for this item.
    /// </summary>
    public bool OnClosingCalled;
    /// <summary>
    /// Indicates whether IMainProcess.PreSave has been called for this item.
    /// </summary>
    public bool PreSaveCalled;
    /// <summary>
    /// Indicates whether item has been prompted to save.
    /// </summary>
    public bool SavePrompted;
    /// <summary>
    /// Indicates whether IDocument.Save() or IProject.Save() has been called for this item.
    /// </summary>
    public bool SaveCalled;
    public bool CloseCalled;
    /// <summary>
    /// Indicates that IDocument.Save() or IProject.Save() has successfully done for this item.
    /// </summary>
    public bool SaveSucceeded;

    /// <summary>
    /// Initializes new instance of the class ItemSaveInfo.
    /// </summary>
    /// <param name="item">Item to save.</param>
    /// <param name="saveOptions">Options to pass to IDocument.Save() or IProject.Save() when saving item.</param>
    /// <param name="newFileName">File name to pass to IDocument.Save() when saving item (IDocument items only).</param>
    public ItemSaveInfo(object item, SaveOptions saveOptions, string newFileName)
    {
      Item = item;
      SaveOptions = saveOptions;
      NewFileName = newFileName;
    }

    public override string ToString()
    {
      // Any item that is not an IDocument is cast to IProject, so other types throw here.
      if (Item is IDocument)
        return ((IDocument)Item).Name;
      else
        return ((IProject)Item).Name;
    }
  }

  /// <summary>
  /// Sorts unsaved documents and projects by their names in a case-insensitive ordinal way.
  /// </summary>
  internal sealed class ItemSaveInfoComparer : IComparer<ItemSaveInfo>
  {
    /// <summary>
    /// Compares unsaved documents and projects by their names in a case-insensitive ordinal way.
    /// </summary>
    /// <param name="x">Object to compare.</param>
    /// <param name="y">Object to compare.</param>
    /// <returns>The value of 0 if x is equal to y, -1 if x is less than y, 1 if x is greater than y.</returns>
    public int Compare(ItemSaveInfo x, ItemSaveInfo y)
    {
      // Case-insensitive comparison by the current culture.
      return string.Compare(x.ToString(), y.ToString(), true);
    }
  }

  /// <summary>
  /// Data structure which represents document factory extension.
  /// </summary>
  internal sealed class FactoryExtension
  {
    public FactoryExtension(string extension, int priority)
    {
      Extension = extension;
      Priority = priority;
    }

    /// <summary>
    /// Extension.
    /// </summary>
    public string Extension { get; private set; }
    /// <summary>
    /// Load or save priority.
    /// </summary>
    public int Priority { get; private set; }
  }

  /// <summary>
  /// Data structure which represents document factory dialog filter.
  /// </summary>
  internal sealed class DialogFilter
  {
    public DialogFilter(string filter, int position, FilterUsages usage)
    {
      Filter = filter;
      DisplayPosition = position;
      Usage = usage;
    }

    /// <summary>
    /// Dialog filter.
    /// </summary>
    public string Filter { get; private set; }
    /// <summary>
    /// Display position of the item in the Save As dialog.
    /// </summary>
    public int DisplayPosition { get; private set; }
    /// <summary>
    /// Filter usages. May contains any combinations of File and Project flags.
    /// </summary>
    public FilterUsages Usage { get; private set; }
  }

  /// <summary>
  /// Represents document factory information.
  /// </summary>
  internal sealed class DocumentFactoryInfo
  {
    private List<FactoryExtension> extensions = new List<FactoryExtension>();
    private List<DialogFilter> filters = new List<DialogFilter>();

    public DocumentFactoryInfo(string name, string localizedName, Guid factoryId, Guid moduleId, Guid mainModuleId)
    {
      Name = name;
      LocalizedName = localizedName;
      FactoryId = factoryId;
      ModuleId = moduleId;
      MainModuleId = mainModuleId;
    }

    public string Name { get; private set; }
    public string LocalizedName { get; private set; }
    public Guid FactoryId { get; private set; }
    public Guid ModuleId { get; private set; }
    public Guid MainModuleId { get; private set; }
    public IDocumentFactory Factory { get; set; }

    /// <summary>
    /// Returns a copy; changing the array does not affect the factory.
    /// </summary>
    public FactoryExtension[] Extensions
    {
      get { return extensions.ToArray(); }
    }

    public DialogFilter[] Filters
    {
      get { return filters.ToArray(); }
    }

    public void AddExtension(string extension, int priority)
    {
      extensions.Add(new FactoryExtension(extension, priority));
    }

    /// <summary>
    /// Keeps filters sorted by DisplayPosition. Ties go after existing entries: with positions 1,
    /// 3, 3, a new 3 is inserted at index 3.
    /// </summary>
    public void AddFilter(string filter, int displayPosition, FilterUsages usage)
    {
      DialogFilter df = new DialogFilter(filter, displayPosition, usage);

      int i = 0;
      for (; i < filters.Count && df.DisplayPosition >= Filters[i].DisplayPosition; ++i);
      filters.Insert(i, df);
    }
  }

  internal sealed class FactoryIdWithPriority
  {
    public FactoryIdWithPriority(Guid factoryId, int priority)
    {
      FactoryId = factoryId;
      Priority = priority;
    }

    public Guid FactoryId { get; private set; }
    public int Priority { get; private set; }
  }

  internal sealed class FactoryComparer : IComparer<FactoryIdWithPriority>
  {
    /// <summary>
    /// Sorts ascending, so lower priority values come first; equal priorities compare as 0.
    /// </summary>
    public int Compare(FactoryIdWithPriority x, FactoryIdWithPriority y)
    {
      if (x.Priority < y.Priority)
        return -1;
      if (x.Priority > y.Priority)
        return 1;
      return 0;
    }
  }
}
