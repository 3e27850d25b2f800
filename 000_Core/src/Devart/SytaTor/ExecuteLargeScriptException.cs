using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// Thrown when a script file was handed to execution instead of being opened; the error handler
  /// takes it as handled, so the opening stops without a message.
  /// </summary>
  [Serializable]
  public class ExecuteLargeScriptException : Exception
  {
    public ExecuteLargeScriptException()
      : base("The script is executed instead of being opened.")
    {
    }
  }
}
