using System;

namespace Devart.Shell
{
  /// <summary>
  /// Something that can show the target of a navigation path (an object in an editor, a line
  /// of a script...). A navigation that cannot end at once answers InProgress and reports its
  /// result through the callback.
  /// </summary>
  public interface INavigable
  {
    bool IsPathSupported(NavigationPath path);

    NavigationResult Navigate(NavigationPath path, EventHandler<NavigationResultEventArgs> navigationCompletedAsyncCallback);
  }
}
