/*
 * Carries a failed statement's exception and position to the script's error handlers. The handled
 * flag is the only value the script reads back: if a handler sets it, ExecuteNext drops the
 * exception and continues with the next statement.
 */
using System;

namespace Devart.Common
{
    internal sealed class ScriptErrorEventArgs: EventArgs
    {
        private readonly Exception exception;
        private bool handled;
        /// <summary>
        /// ScriptBase fills this with the statement's length, not an end position.
        /// </summary>
        private readonly long endOffset;
        private readonly int lineNumber;

        private readonly int columnNumber;
        private readonly long startOffset;
        private readonly string statementText;
        /// <summary>
        /// This is the failing statement's kind, or (StatementKind)(-1) when no statement had been
        /// read.
        /// </summary>
        private StatementKind errorKind;

		public ScriptErrorEventArgs(Exception exception, string statementText, long startOffset, long endOffset, int lineNumber, int columnNumber, StatementKind errorKind)
		{
			this.exception = exception;
			this.statementText = statementText;
			this.startOffset = startOffset;
			this.endOffset = endOffset;
			this.lineNumber = lineNumber;
			this.columnNumber = columnNumber;
			this.errorKind = errorKind;
		}

		public Exception GetException() => exception;

		public bool IsHandled() => handled;

        public void SetHandled(bool value) => handled = value;

		public string GetStatementText() => statementText;

		public long GetStartOffset() => startOffset;

		public long GetEndOffset() => endOffset;

		public int GetLineNumber() => lineNumber;

		public int GetColumnNumber() => columnNumber;

		public StatementKind GetErrorKind() => errorKind;
	}
}
