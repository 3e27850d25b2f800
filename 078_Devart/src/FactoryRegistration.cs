/*
 * Holds one document factory registration: a title, an extension and the type, editor and view
 * GUIDs fixed in the constructor, plus a factory set afterwards. It also keeps a list of aliases
 * and a list of file dialog filters sorted by priority.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;

/// <summary>
/// Represents a document factory registration.
/// </summary>
internal sealed class FactoryRegistration
{
  private string title;
  private string extension;
  private Guid typeId;
  private Guid editorId;
  private Guid viewId;
  private IDocumentFactory factory;

  public string GetTitle()
  {
    return this.title;
  }

  private void SetTitle(string value)
  {
    this.title = value;
  }

  public string GetExtension()
  {
    return this.extension;
  }

  private void SetExtension(string value)
  {
    this.extension = value;
  }

  public Guid GetTypeId()
  {
    return this.typeId;
  }

  private void SetTypeId(Guid value)
  {
    this.typeId = value;
  }

  public Guid GetEditorId()
  {
    return this.editorId;
  }

  private void SetEditorId(Guid value)
  {
    this.editorId = value;
  }

  public Guid GetViewId()
  {
    return this.viewId;
  }

  private void SetViewId(Guid value)
  {
    this.viewId = value;
  }

  public IDocumentFactory GetFactory()
  {
    return this.factory;
  }

  public void SetFactory(IDocumentFactory value)
  {
    this.factory = value;
  }

  /// <summary>
  /// Returns a new array, so callers cannot change the stored aliases.
  /// </summary>
  public ExtensionPriority[] GetAliases()
  {
    return this.aliases.ToArray();
  }

  /// <summary>
  /// Returns a copy in ascending priority order, as kept by AddFilter.
  /// </summary>
  public FileDialogFilter[] GetFilters()
  {
    return this.filters.ToArray();
  }

  private List<ExtensionPriority> aliases = new List<ExtensionPriority>();
  private List<FileDialogFilter> filters = new List<FileDialogFilter>();

  /// <summary>
  /// Initializes a new instance of the <c>FactoryRegistration</c> class.
  /// </summary>
  public FactoryRegistration(string title, string extension, Guid typeId, Guid editorId, Guid viewId)
  {
    this.SetTitle(title);
    this.SetExtension(extension);
    this.SetTypeId(typeId);
    this.SetEditorId(editorId);
    this.SetViewId(viewId);
  }

  public void AddAlias(string name, int index)
  {
    this.aliases.Add(new ExtensionPriority(name, index));
  }

  /// <summary>
  /// Inserts after every filter whose priority is less than or equal to the new one, so the list
  /// stays ascending and equal priorities keep insertion order. Example: with [1, 3, 3], adding 2
  /// goes to index 1, and adding 3 goes to the end.
  /// </summary>
  public void AddFilter(string name, int priority, FilterUsages usages)
  {
    FileDialogFilter filter = new FileDialogFilter(name, priority, usages);
    int index = 0;
    while (index < this.filters.Count && filter.GetPriority() >= this.GetFilters()[index].GetPriority())
      ++index;
    this.filters.Insert(index, filter);
  }
}
