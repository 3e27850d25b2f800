using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// Thrown when a script too large to open was handed to script execution instead: it stops the
  /// opening of the file, and the provider's error handler takes it without a message.
  /// </summary>
  [Serializable]
  public class ExecuteLargeScriptException : Exception
  {
    public ExecuteLargeScriptException()
      : base("The script is executed without being opened.")
    {
    }
  }
}
