using System.Collections.Generic;

namespace Devart.Shell.Debugger
{
  /// <summary>
  /// The debugger's breakpoint service, registered by the debugger when it is present. The code
  /// editor (077 CustomSyntaxEdit) toggles breakpoints from the gutter through it only when it is
  /// registered (CodeEditorExtentions.AddRemoveBreakpoint); the members the debugger parts call
  /// beyond those (054, 047, 078) come with those parts.
  /// </summary>
  public interface IBreakpointManager
  {
    /// <summary>The breakpoints that the predicate accepts, in the manager's order.</summary>
    IList<IBreakpoint> GetBreakpoints(BreakpointPredicate predicate);

    /// <summary>Adds a breakpoint at the location and answers it.</summary>
    IBreakpoint AddBreakpoint(BreakpointLocation location);

    /// <summary>Removes the breakpoints that the predicate accepts.</summary>
    void RemoveBreakpoints(BreakpointPredicate predicate);
  }
}
