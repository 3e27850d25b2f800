namespace Devart.Shell.Core.Interfaces.PropertyBrowser
{
  /// <summary>
  /// A selection that tells the property browser how to list its objects: their names and type
  /// names (null leaves the object's own), and which of them are listed at all.
  /// </summary>
  public interface IPropertyBrowserItemAdapter
  {
    object SelectedObjects { get; }

    string GetItemName(object item);

    string GetItemType(object item);

    bool IsVisible(object item);
  }
}
