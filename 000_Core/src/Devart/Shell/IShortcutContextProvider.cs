namespace Devart.Shell
{
  /// <summary>
  /// A control that names the shortcut context its keys are looked up in.
  /// </summary>
  public interface IShortcutContextProvider
  {
    string ShortcutContext { get; }
  }
}
