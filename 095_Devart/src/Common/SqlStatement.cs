/*
 * Represents one statement of a script that runs through a StatementExecutor. The executor's
 * ChangeCount is copied at construction. Every member except Kind first checks that the count is
 * unchanged and throws InvalidOperationException once the script text has been modified. Execution
 * is handed back to the executor together with this statement.
 */
using System;
using System.Data;

namespace Devart.Common
{
  internal class SqlStatement
  {
		private readonly StatementExecutor executor;
		private readonly int index;
		private readonly int startPosition;
		private readonly int endPosition;
		private readonly int lineNumber;
		private readonly uint changeCount;
		private readonly string text;
		private readonly ErrorKind kind;

	  protected internal SqlStatement(StatementExecutor executor, int index, int startPosition, int endPosition, int lineNumber, string text, ErrorKind kind)
	  {
			this.executor = executor;
			this.index = index;
			this.startPosition = startPosition;
			this.endPosition = endPosition;
			this.lineNumber = lineNumber;
			this.changeCount = executor.ChangeCount;
			this.text = text;
			this.kind = kind;
		}

		public System.Data.IDataReader ExecuteReader()
		{
			this.CheckValid();
			// false asks the executor for a reader; ExecuteNonQuery passes true and discards the
			// result.
			return this.executor.ExecuteStatement(this, false);
		}

		public void ExecuteNonQuery()
		{
			this.CheckValid();
			this.executor.ExecuteStatement(this, true);
		}

		private void CheckValid()
		{
			if (this.executor == null || this.changeCount != this.executor.ChangeCount)
				throw new System.InvalidOperationException("The SqlStatement object is no longer valid due to modification of DbScript.ScriptText property.");
		}

		public string Text
		{
			get
			{
				this.CheckValid();
				// Without cached text, the executor derives the text from this statement.
				if (this.text != null)
					return this.text;
				return this.executor.GetStatementText(this);
			}
		}

		public int Index
		{
			get
			{
				this.CheckValid();
				return this.index;
			}
		}

		public int StartPosition
		{
			get
			{
				this.CheckValid();
				return this.startPosition;
			}
		}

		public int EndPosition
		{
			get
			{
				this.CheckValid();
				return this.endPosition;
			}
		}

		public int LineNumber
		{
			get
			{
				this.CheckValid();
				return this.lineNumber;
			}
		}

		public ErrorKind Kind
		{
			get
			{
				return this.kind;
			}
		}
	}
}
