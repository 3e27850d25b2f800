namespace Devart.Shell
{
  /// <summary>
  /// Marks a component that exports a shortcut context (ShortcutContextAttribute); the context is
  /// known by the export's metadata alone.
  /// </summary>
  public interface IShortcutContextComponent
  {
  }
}
