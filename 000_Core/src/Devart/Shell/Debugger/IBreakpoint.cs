namespace Devart.Shell.Debugger
{
  /// <summary>A breakpoint that the breakpoint manager holds: where it stands.</summary>
  public interface IBreakpoint
  {
    BreakpointLocation Location { get; }
  }
}
