using System.Collections;

namespace Devart.Shell
{
  /// <summary>
  /// The shortcut contexts known to the shortcut manager, reached by position or by name.
  /// </summary>
  public interface IShortcutContextCollection : ICollection
  {
    IShortcutContext this[int index] { get; }

    IShortcutContext this[string name] { get; }

    IShortcutContext Add(string name, string displayName, string inheritedContextName);

    void Remove(IShortcutContext shortcutContext);
  }
}
