using System;

namespace Devart.Common
{
    /// <summary>
    /// Provides information about a statement that has been executed.
    /// </summary>
    internal sealed class StatementExecutedEventArgs : EventArgs
    {
        /// <summary>
        /// Snapshot of a finished statement passed to completion listeners, filled by the same
        /// routine as the error arguments.
        /// </summary>
        private readonly string statementText;
        private readonly long startOffset;
        private readonly long length;
        private readonly int lineNumber;
        private readonly int linePosition;
        /// <summary>
        /// Offsets and lengths are long so values past the int range can be reported without going
        /// negative.
        /// </summary>
        private SqlStatementKind statementType;

        /// <summary>
        /// Initializes a new instance of the StatementExecutedEventArgs class.
        /// </summary>
        /// <param name="statementText">SQL statement text.</param>
        /// <param name="startOffset">Offset of the statement in the script text.</param>
        /// <param name="length">Length of the statement text.</param>
        /// <param name="lineNumber">Line number of the SQL statement.</param>
        /// <param name="linePosition">Position in the line that contains the SQL statement text.</param>
        internal StatementExecutedEventArgs(string statementText, long startOffset, long length, int lineNumber, int linePosition, SqlStatementKind statementType)
        {
            this.statementText = statementText;
            this.startOffset = startOffset;
            this.length = length;
            this.lineNumber = lineNumber;
            this.linePosition = linePosition;
            this.statementType = statementType;
        }

        /// <summary>
        /// SQL statement text.
        /// </summary>
        public string GetStatementText()
        {
            return statementText;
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
        /// Line number of the SQL statement.
        /// </summary>
        public int GetLine()
        {
            return lineNumber;
        }

        /// <summary>
        /// Position in the line that contains the SQL statement text.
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
