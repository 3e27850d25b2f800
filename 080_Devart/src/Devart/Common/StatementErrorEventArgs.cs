using System;

namespace Devart.Common
{
    /// <summary>
    /// Provides data for the script execution error notification.
    /// </summary>
    internal sealed class StatementErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Snapshot of a failed statement handed to error listeners; only the handled flag may be
        /// changed by them.
        /// </summary>
        private readonly Exception exception;
        private bool ignore;
        private readonly string commandText;
        private readonly long startOffset;
        private readonly long length;
        private readonly int lineNumber;
        private readonly int linePosition;
        /// <summary>
        /// When no statement was read, offsets, line, column and kind arrive as -1 and the text as
        /// null.
        /// </summary>
        private SqlStatementKind statementType;

        public StatementErrorEventArgs(Exception exception, string commandText, long startOffset, long length, int lineNumber, int linePosition, SqlStatementKind statementType)
        {
            this.exception = exception;
            this.commandText = commandText;
            this.startOffset = startOffset;
            this.length = length;
            this.lineNumber = lineNumber;
            this.linePosition = linePosition;
            this.statementType = statementType;
        }

        /// <summary>
        /// Exception that was thrown during script execution.
        /// </summary>
        public Exception GetException()
        {
            return exception;
        }

        /// <summary>
        /// true to ignore the exception and continue statement script execution. false to report exception and stop script execution.
        /// </summary>
        public bool IsHandled()
        {
            return ignore;
        }

        /// <summary>
        /// Set to true by a listener to swallow the exception; Execute then treats the statement as
        /// done and continues.
        /// </summary>
        public void SetHandled(bool value)
        {
            ignore = value;
        }

        /// <summary>
        /// Last executed SQL statement text.
        /// </summary>
        public string GetStatementText()
        {
            return commandText;
        }

        /// <summary>
        /// Offset of the statement in the script text.
        /// </summary>
        public long GetStartOffset()
        {
            return startOffset;
        }

        /// <summary>
        /// Length of the statement text.
        /// </summary>
        public long GetLength()
        {
            return length;
        }

        /// <summary>
        /// Line number of the SQL statement which caused a script execution error.
        /// </summary>
        public int GetLine()
        {
            return lineNumber;
        }

        /// <summary>
        /// Position in the line that contains the SQL statement command which caused a script execution error.
        /// </summary>
        public int GetColumn()
        {
            return linePosition;
        }

        public SqlStatementKind GetKind()
        {
            return statementType;
        }
    }
}
