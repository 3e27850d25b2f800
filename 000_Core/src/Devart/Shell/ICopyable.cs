namespace Devart.Shell
{
  /// <summary>
  /// An object that can copy its values onto another object of its type.
  /// </summary>
  public interface ICopyable
  {
    void CopyTo(object destination);
  }
}
