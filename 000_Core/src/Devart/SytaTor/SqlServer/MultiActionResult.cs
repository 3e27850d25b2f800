using System;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// The outcome of one script generator's run in an action executor: the generator (null when the script
  /// failed as a whole) and the exception that ended it, null on success.
  /// </summary>
  public class MultiActionResult
  {
    public MultiActionResult(IScriptGenerator scriptGenerator)
      : this(scriptGenerator, null)
    {
    }

    public MultiActionResult(IScriptGenerator scriptGenerator, Exception exception)
    {
      ScriptGenerator = scriptGenerator;
      Exception = exception;
    }

    public IScriptGenerator ScriptGenerator { get; private set; }

    public Exception Exception { get; set; }
  }
}
