namespace Devart.Shell
{
  /// <summary>An object whose properties can be read and set by name.</summary>
  public interface IPropertyProvider
  {
    bool IsPropertySupported(string propertyName);

    object GetProperty(string propertyName);

    void SetProperty(string propertyName, object value);
  }
}
