using System;

namespace Devart.Shell.Debugger
{
  /// <summary>
  /// How a debugging session goes on from where it stands: run, step into, over or out of a call, or run to the cursor.
  /// </summary>
  public enum StepKind
  {
    None,
    Run,
    Into,
    StepIn,
    Over,
    StepOver,
    Out,
    RunToCursor
  }
}
