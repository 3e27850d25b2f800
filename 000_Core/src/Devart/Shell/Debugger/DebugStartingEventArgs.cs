using System.ComponentModel;

namespace Devart.Shell.Debugger
{
  /// <summary>The arguments of a debug session that is about to start: its target; a handler may cancel the start.</summary>
  public class DebugStartingEventArgs : CancelEventArgs
  {
    private readonly DebugTarget target;

    public DebugStartingEventArgs(DebugTarget target)
    {
      this.target = target;
    }

    public DebugTarget Target
    {
      get { return target; }
    }
  }
}
