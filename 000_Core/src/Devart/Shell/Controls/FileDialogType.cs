namespace Devart.Shell.Controls
{
  /// <summary>Whether a file dialog with encoding opens files or saves one.</summary>
  public enum FileDialogType
  {
    Save,
    Open
  }
}
