namespace Devart.Shell
{
  /// <summary>
  /// An item of a list command: its text and the index of its image, or -1.
  /// </summary>
  public interface IListCommandItem
  {
    string Text { get; }

    int ImageIndex { get; }
  }
}
