namespace Devart.Shell.Debugger
{
  /// <summary>What a debugger tells of itself, looked up by its engine id (078's DebuggerServiceWrapper hands it on unread).</summary>
  public interface IDebuggerInfo
  {
  }
}
