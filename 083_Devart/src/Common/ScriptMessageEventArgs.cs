/*
 * Record that ScriptBase.OnMessage passes to message handlers after each executed statement.
 * Message holds the statement text, and the offsets, line, column and kind describe where that
 * statement sits in the script.
 */
using System;

namespace Devart.Common
{
	internal sealed class ScriptMessageEventArgs: EventArgs
	{
		private readonly string message;
		/// <summary>
		/// OnMessage passes the statement's length here, not an end position.
		/// </summary>
		private readonly long endOffset;
		private readonly long startOffset;
		private readonly int lineNumber;
		private readonly int columnNumber;
        private StatementKind kind;

		internal ScriptMessageEventArgs(string message, long startOffset, long endOffset, int lineNumber, int columnNumber, StatementKind kind)
		{
			this.message = message;
			this.startOffset = startOffset;
			this.endOffset = endOffset;
			this.lineNumber = lineNumber;
			this.columnNumber = columnNumber;
			this.kind = kind;
		}

		public string GetMessage() => message;

		public long GetStartOffset() => startOffset;

		public long GetEndOffset() => endOffset;

		public int GetLineNumber() => lineNumber;

		public int GetColumnNumber() => columnNumber;

        public StatementKind GetKind() => kind;
    }
}
