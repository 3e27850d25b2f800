using System;

namespace Devart.Common
{
  /// <summary>A message that a script's or dump's run reports as it goes.</summary>
  internal class ScriptProgressEventArgs : ScriptMessage
  {
    public ScriptProgressEventArgs(string message, long startOffset, long endOffset, int severity, int errorCode, System.Data.StatementType category)
      : base(message, startOffset, endOffset, severity, errorCode, category)
    {
    }
  }
}
