namespace Devart.SytaTor
{
  /// <summary>
  /// Appends texts to a text cache; the position before a write is where that text starts.
  /// </summary>
  public interface ITextCacheWriter
  {
    long Position { get; }

    void Write(string str);

    void Close();
  }
}
