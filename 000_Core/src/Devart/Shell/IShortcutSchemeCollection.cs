using System.Collections;

namespace Devart.Shell
{
  /// <summary>
  /// The shortcut schemes known to the shortcut manager, reached by position or by name.
  /// </summary>
  public interface IShortcutSchemeCollection : ICollection
  {
    IShortcutScheme this[int index] { get; }

    IShortcutScheme this[string name] { get; }

    IShortcutScheme Add(string name, string displayName);

    /// <summary>
    /// Adds a scheme that starts as a copy of the bindings of originalScheme.
    /// </summary>
    IShortcutScheme Add(string name, string displayName, IShortcutScheme originalScheme);

    void Remove(IShortcutScheme shortcutScheme);
  }
}
