/*
 * Carries one document or project to be saved, with its save options, caption and status flags.
 */
using Devart.Shell;

internal sealed class SaveItem
{
  public object Item;
  public SaveOptions Options;
  public string Caption;
  public bool IsDirty;
  public bool IsSelected;
  public bool IsReadOnly;
  public bool IsChecked;
  public bool IsLocked;
  public bool IsIgnored;

  public SaveItem(object item, SaveOptions options, string caption)
  {
    this.Item = item;
    this.Options = options;
    this.Caption = caption;
  }

  /// <summary>
  /// Returns the document name when Item is an IDocument; any other Item is cast to IProject.
  /// </summary>
  public override string ToString()
  {
    if (this.Item is IDocument)
      return ((IDocument) this.Item).Name;
    return ((IProject) this.Item).Name;
  }
}
