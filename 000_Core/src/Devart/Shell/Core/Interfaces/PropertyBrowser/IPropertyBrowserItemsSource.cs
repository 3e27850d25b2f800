namespace Devart.Shell.Core.Interfaces.PropertyBrowser
{
  /// <summary>
  /// A window, document or control whose selection the property browser shows: an object, a
  /// collection of objects, or an IPropertyBrowserItemAdapter that describes its own.
  /// </summary>
  public interface IPropertyBrowserItemsSource
  {
    object SelectedObjects { get; }
  }
}
