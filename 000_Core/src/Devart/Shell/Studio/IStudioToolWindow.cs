namespace Devart.Shell.Studio
{
  /// <summary>
  /// A tool window of the studio's main window, kept in the layouts under its unique name.
  /// </summary>
  public interface IStudioToolWindow : IToolWindow
  {
    string UniqueName { get; }
  }
}
