namespace Devart.Shell
{
  /// <summary>One entry of a code editor's navigation bar (an object or one of its members), shown with its image.</summary>
  public interface ICodeNavigationBarItem
  {
    int ImageIndex { get; }
  }
}
