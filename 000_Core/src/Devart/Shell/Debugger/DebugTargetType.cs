namespace Devart.Shell.Debugger
{
  /// <summary>What a debug session runs: a project, a program, or a document.</summary>
  public enum DebugTargetType
  {
    Project,
    Program,
    Document
  }
}
