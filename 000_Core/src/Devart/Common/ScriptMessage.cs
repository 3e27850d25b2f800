using System;

namespace Devart.Common
{
  /// <summary>A message the server sent while a script's statement ran: its text, where the statement stands, its severity, code and kind.</summary>
  internal class ScriptMessage : EventArgs
  {
    private readonly string message;
    private readonly long startOffset;
    private readonly long endOffset;
    private readonly int severity;
    private readonly int errorCode;
    private readonly System.Data.StatementType category;

    public ScriptMessage(string message, long startOffset, long endOffset, int severity, int errorCode, System.Data.StatementType category)
    {
      this.message = message;
      this.startOffset = startOffset;
      this.endOffset = endOffset;
      this.severity = severity;
      this.errorCode = errorCode;
      this.category = category;
    }

    public string Message()
    {
      return message;
    }

    public long StartOffset()
    {
      return startOffset;
    }

    public long EndOffset()
    {
      return endOffset;
    }

    public int Severity()
    {
      return severity;
    }

    public int ErrorCode()
    {
      return errorCode;
    }

    public System.Data.StatementType Category()
    {
      return category;
    }
  }
}
