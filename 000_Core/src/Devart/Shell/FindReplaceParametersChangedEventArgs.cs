using System;

namespace Devart.Shell
{
  /// <summary>Tells that find/replace parameters changed, and whether a running search must start over.</summary>
  public class FindReplaceParametersChangedEventArgs : EventArgs
  {
    public FindReplaceParametersChangedEventArgs(bool restartNeeded)
    {
      RestartNeeded = restartNeeded;
    }

    public bool RestartNeeded { get; private set; }
  }
}
