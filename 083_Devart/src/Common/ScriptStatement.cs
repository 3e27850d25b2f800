/*
 * One statement of a script. It stores its position, kind and optional text, plus the owning
 * script that executes it. At creation it records the script's ScriptVersion. The execute methods
 * and each getter except GetKind compare that version and throw InvalidOperationException once the
 * script text has changed.
 */
using System.Data;

namespace Devart.Common
{
	internal class ScriptStatement
	{
		private readonly ScriptBase script;
		private readonly int startOffset;
		private readonly int textLength;
		private readonly int lineNumber;
		private readonly int columnNumber;

		/// <summary>
		/// Snapshot of ScriptVersion taken at creation and compared by EnsureValid.
		/// </summary>
		private readonly uint version;
		private readonly string text;
		private readonly StatementKind kind;

		protected internal ScriptStatement(ScriptBase script, int startOffset, int textLength, int lineNumber, int columnNumber, string text, StatementKind kind)
		{
			this.script = script;
			this.startOffset = startOffset;
			this.textLength = textLength;
			this.lineNumber = lineNumber;
			this.columnNumber = columnNumber;
			version = script.ScriptVersion;
			this.text = text;
			this.kind = kind;
		}

		public IDataReader ExecuteReader()
		{
			EnsureValid();
			return script.ExecuteStatement(this, false);
		}

		public void ExecuteNonQuery()
		{
			EnsureValid();
			script.ExecuteStatement(this, true);
		}

		/// <summary>
		/// Also throws when no owning script was given.
		/// </summary>
		private void EnsureValid()
		{
			if (script == null || version != script.ScriptVersion)
				throw new System.InvalidOperationException("The SqlStatement object is no longer valid" +
					        " due to modification of DbScript.ScriptText property.");
		}

        /// <summary>
        /// Text is stored only for statements read from a reader source. Otherwise it is cut from
        /// the script's current text on each call, using the offsets recorded here.
        /// </summary>
        public string GetText()
		{
			EnsureValid();
            if (text != null)
                return text;
            return script.GetStatementText(this);
        }

        public int GetStartOffset()
		{
			EnsureValid();
            return startOffset;
        }

        public int GetTextLength()
		{
			EnsureValid();
            return textLength;
        }

        public int GetLineNumber()
		{
			EnsureValid();
            return lineNumber;
        }

        public int GetColumnNumber()
		{
			EnsureValid();
            return columnNumber;
        }

        public StatementKind GetKind() => kind;
    }
}
