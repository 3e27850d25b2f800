/*
 * Carries the details of a failed script statement to error handlers: the exception, the statement
 * text, its start and end offsets and lines, and an error kind. All of these are set once in the
 * constructor and only read back through getters. The handled flag is the one value a handler can
 * change, through SetHandled, and IsHandled reports it.
 */
using System;

namespace Devart.Common
{
  internal sealed class ScriptErrorEventArgs : EventArgs
  {
    private readonly Exception exception;
    private bool errorHandled;
    private readonly long columnPosition;
    private readonly int errorCode;
    private readonly int rowIndex;
    private readonly long length;
    private readonly string sql;
    private ScriptErrorKind errorType;

    /// <summary>
    /// Each argument is stored in a field whose name does not match it: startOffset goes into
    /// length, endOffset into columnPosition, startLine into errorCode and endLine into rowIndex.
    /// Each getter returns the argument that its own name refers to.
    /// </summary>
    public ScriptErrorEventArgs(Exception exception, string text, long startOffset, long endOffset, int startLine, int endLine, ScriptErrorKind errorKind)
    {
      this.exception = exception;
      sql = text;
      length = startOffset;
      columnPosition = endOffset;
      errorCode = startLine;
      rowIndex = endLine;
      errorType = errorKind;
    }

    public Exception GetException()
    {
      return exception;
    }

    public bool IsHandled()
    {
      return errorHandled;
    }

    /// <summary>
    /// IsHandled returns the last value passed here, and false if this was never called.
    /// </summary>
    public void SetHandled(bool handled)
    {
      this.errorHandled = handled;
    }

    public String GetText()
    {
      return sql;
    }

    public long GetStartOffset()
    {
      return this.length;
    }

    public long GetEndOffset()
    {
      return this.columnPosition;
    }

    public int GetStartLine()
    {
      return this.errorCode;
    }

    public int GetEndLine()
    {
      return this.rowIndex;
    }

    public ScriptErrorKind GetErrorKind()
    {
      return errorType;
    }

  }
}
