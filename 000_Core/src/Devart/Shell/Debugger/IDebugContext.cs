namespace Devart.Shell.Debugger
{
  /// <summary>The context of a debug session: what kind of target is debugged.</summary>
  public interface IDebugContext
  {
    DebugTargetType TargetType { get; }
  }
}
