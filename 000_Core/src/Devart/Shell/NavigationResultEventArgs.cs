using System;

namespace Devart.Shell
{
  /// <summary>
  /// The result of a navigation that ended asynchronously.
  /// </summary>
  public class NavigationResultEventArgs : EventArgs
  {
    private readonly NavigationResult result;

    public NavigationResultEventArgs(NavigationResult result)
    {
      this.result = result;
    }

    public NavigationResult Result
    {
      get { return this.result; }
    }
  }
}
