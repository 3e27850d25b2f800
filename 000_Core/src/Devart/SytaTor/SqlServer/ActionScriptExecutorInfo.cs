namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// A message the server sent while an action executor ran a generator's script; errors (severity above 10)
  /// are marked.
  /// </summary>
  public class ActionScriptExecutorInfo
  {
    public IScriptGenerator ScriptGenerator { get; set; }

    public string Message { get; set; }

    public bool IsError { get; set; }
  }
}
