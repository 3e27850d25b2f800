/*
 * Represents one parsed statement: its text or position in the script, its line and column, and
 * its kind. It is bound to the ScriptExecutor that created it and to that executor's Version at
 * creation. Every accessor except GetKind checks that Version still matches and throws
 * InvalidOperationException once the script has been reloaded or changed. Execution is delegated
 * back to the executor, which decides whether and how the text reaches the server.
 */
using System;
using System.Data;

namespace Devart.Common
{
    internal class SqlStatement
    {
        private readonly ScriptExecutor engine;
        private readonly int position;
        private readonly int length;
        private readonly int lineNumber;
        private readonly int linePosition;
        private readonly uint engineVersion;
        private readonly string commandText;
        private readonly SqlStatementKind statementType;

        protected internal SqlStatement(
            ScriptExecutor engine,
            int position,
            int length,
            int lineNumber,
            int linePosition,
            string commandText,
            SqlStatementKind statementType)
        {
            this.engine = engine;
            this.position = position;
            this.length = length;
            this.lineNumber = lineNumber;
            this.linePosition = linePosition;
            // Snapshot compared by CheckRelevance. The executor's Invalidate makes the two differ.
            this.engineVersion = engine.Version;
            this.commandText = commandText;
            this.statementType = statementType;
        }

        public IDataReader ExecuteReader()
        {
            CheckRelevance();
            // The executor's RunStatement may return null, for example for an Ignore statement or
            // when a derived class decides not to send it.
            return engine.ExecuteStatement(this, false);
        }

        public void Execute()
        {
            CheckRelevance();
            engine.ExecuteStatement(this, true);
        }

        /// <summary>
        /// Fails both for a missing engine and for an engine whose script changed after this
        /// statement was parsed.
        /// </summary>
        private void CheckRelevance()
        {
            if (engine == null || engineVersion != engine.Version)
                throw new InvalidOperationException("The SqlStatement object is no longer valid due to modification of DbScript.ScriptText property.");
        }

        public string GetText()
        {
            CheckRelevance();
            // Text supplied at creation wins. Otherwise the executor slices it from the current
            // script text by this statement's offset and length.
            if (commandText != null)
                return commandText;
            else
                return engine.GetStatementText(this);
        }

        public int GetStartOffset()
        {
            CheckRelevance();
            return position;
        }

        public int GetLength()
        {
            CheckRelevance();
            return length;
        }

        public int GetLine()
        {
            CheckRelevance();
            return lineNumber;
        }

        public int GetColumn()
        {
            CheckRelevance();
            return linePosition;
        }

        /// <summary>
        /// The one accessor with no relevance check, so the kind can be read from a stale statement
        /// without an exception.
        /// </summary>
        public SqlStatementKind GetKind()
        {
            return statementType;
        }
    }
}
