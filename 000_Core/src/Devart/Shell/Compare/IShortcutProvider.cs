using System;

namespace Devart.Shell.Compare
{
  /// <summary>
  /// Answers the shortcut text shown beside a command: for an action by its type (the compare
  /// views' context menus), or for a command id within a shortcut context.
  /// </summary>
  public interface IShortcutProvider
  {
    string GetShortcut(Type actionType);

    string GetShortcutString(string commandId, string context);
  }
}
