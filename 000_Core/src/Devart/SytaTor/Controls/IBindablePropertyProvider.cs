namespace Devart.SytaTor.Controls
{
  /// <summary>
  /// An object whose properties are read and written by their ids (a destination control, a version control selector),
  /// so that a presenter can copy them from one such object to another.
  /// </summary>
  public interface IBindablePropertyProvider<T>
  {
    object GetProperty(T property);

    void SetProperty(T property, object value);
  }
}
