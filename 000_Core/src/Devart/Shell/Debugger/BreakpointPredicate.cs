namespace Devart.Shell.Debugger
{
  /// <summary>
  /// The test the breakpoint manager puts to each breakpoint it searches: true takes the
  /// breakpoint; setting breakSearch ends the search after this one.
  /// </summary>
  public delegate bool BreakpointPredicate(IBreakpoint breakpoint, ref bool breakSearch);
}
