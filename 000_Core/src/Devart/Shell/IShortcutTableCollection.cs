using System.Collections;

namespace Devart.Shell
{
  /// <summary>
  /// The shortcut tables of a scheme, one for each shortcut context, reached by position or by
  /// context name.
  /// </summary>
  public interface IShortcutTableCollection : ICollection
  {
    IShortcutTable this[int index] { get; }

    IShortcutTable this[string contextName] { get; }

    IShortcutTable Add(string context);

    void Remove(IShortcutTable table);
  }
}
