using System;

namespace Devart.Shell.Debugger
{
  /// <summary>The arguments of a debugger event: the context of the debug session.</summary>
  public class DebugEventArgs : EventArgs
  {
    private readonly IDebugContext context;

    public DebugEventArgs(IDebugContext context)
    {
      this.context = context;
    }

    /// <summary>The session's context; null when the debugger gives none.</summary>
    public IDebugContext Context
    {
      get { return context; }
    }
  }
}
