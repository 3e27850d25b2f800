using System;

namespace Devart.Shell
{
  /// <summary>
  /// An action together with its argument, so that one callback shape can be handed to
  /// BeginInvoke and the action called later with the argument given now.
  /// </summary>
  public class ActionCaller<T>
  {
    private readonly Action<T> action;
    private readonly T argument;

    public ActionCaller(Action<T> action, T argument)
    {
      if (action == null)
        throw new ArgumentNullException("action");
      this.action = action;
      this.argument = argument;
    }

    /// <summary>Calls the action with the argument.</summary>
    public void Call()
    {
      action(argument);
    }
  }
}
