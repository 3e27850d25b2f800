/*
 * A line-by-line token cursor over an ILineSource, driven by the base class's ScanToken and a
 * numeric lexer state. NextToken starts each token where the last one ended, moves past empty
 * lines when the current line is used up, and returns -1 once no lines remain. Peek methods push a
 * snapshot of line, offsets, last token and state onto a stack, read ahead, and pop the snapshot
 * in a finally block so the cursor returns even if scanning throws. Lines come either from a
 * client-supplied source or from an own LineList filled by SetLineArray.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

namespace VelneNo.Syntax
{
	[Serializable]
	[ToolboxBitmap(typeof(TextTokenizer), "Images.Parser.bmp"), ToolboxItem(true)]
	internal class TextTokenizer : ParseBase, IParser, IDocument
	{
		/// <summary>
		/// Snapshot of the cursor; the line text is not stored but reloaded from lineIndex on
		/// restore.
		/// </summary>
		private class SavedState
		{
			public int lineIndex;
			public int lastToken;
			public int tokenStart;
			public int position;
			public int stateIndex;
		}

		private ArrayList stateStack;

		private int stateIndex;

		/// <summary>
		/// Type of the last token read; -1 marks the end of input, and SetPosition resets it to 0.
		/// </summary>
		private int lastToken;

		protected int lineIndex;

		protected int tokenStart;

		protected int position;

		protected string currentLine;

		/// <summary>
		/// Lines are read from m_ClientSource; m_OwnSource is the LineList that SetLineArray fills
		/// and then installs as the client source.
		/// </summary>
		private ILineSource m_ClientSource;

		private ILineSource m_OwnSource;

		protected internal bool IsStateStackEmpty()
		{
			return this.stateStack.Count == 0;
		}

		protected virtual void LoadLine(int i)
		{
			// An index outside the source, or a missing source, gives a null line.
			currentLine = ((this.m_ClientSource != null && i >= 0 && i < this.m_ClientSource.Count) ? this.m_ClientSource.GetLine(i) : null);
		}

		protected virtual bool AdvanceToNextLine()
		{
			position = 0;
			tokenStart = 0;
			currentLine = null;
			while (this.m_ClientSource != null && ((currentLine == null || currentLine == string.Empty) && lineIndex < this.m_ClientSource.Count))
			{
				lineIndex++;
				this.LoadLine(lineIndex);
			}
			return currentLine != null && currentLine != string.Empty;
		}

		protected virtual bool AcceptToken(int token)
		{
			return true;
		}

		public virtual void SetPosition(int lineno, int index, int state)
		{
			lineIndex = lineno;
			this.lastToken = 0;
			tokenStart = index;
			position = index;
			this.SetStateIndex(state);
			this.LoadLine(lineno);
		}

		protected virtual void OnStateChanged()
		{
		}

		/// <summary>
		/// Points use X for column and Y for line. A line past the end maps to the end of the last
		/// line, or to (0, 0) when the source is empty. Points inside the text, and all points when
		/// there is no source, pass through unchanged.
		/// </summary>
		protected virtual Point ClampToText(Point pos)
		{
			if (this.m_ClientSource != null && pos.Y >= this.m_ClientSource.Count)
			{
				if (this.m_ClientSource.Count != 0)
				{
					return new Point(this.m_ClientSource.GetLine(this.m_ClientSource.Count - 1).Length, this.m_ClientSource.Count - 1);
				}
				return new Point(0, 0);
			}
			return pos;
		}

		public virtual void Reset()
		{
			this.SetPosition(0, 0, this.GetInitialState());
		}

		public virtual int NextToken()
		{
			tokenStart = position;
			// A null or used-up line triggers a move to the next non-empty line; if there is none,
			// the end marker -1 is returned.
			if ((currentLine == null || position >= currentLine.Length) && !this.AdvanceToNextLine())
			{
				this.lastToken = -1;
				return this.lastToken;
			}
			int num = 0;
			// ScanToken may move tokenStart and reports the token length in num. The returned
			// state becomes current, and the next token begins at tokenStart + num.
			this.SetStateIndex(this.ScanToken(this.stateIndex, lineIndex, currentLine, ref tokenStart, ref num, ref this.lastToken));
			position = tokenStart + num;
			return this.lastToken;
		}

		public int NextTokenWithText(out string source)
		{
			int result = this.NextToken();
			source = this.GetTokenText();
			return result;
		}

		public int PeekToken()
		{
			this.SaveState();
			int result;
			try
			{
				result = this.NextToken();
			}
			finally
			{
				this.RestoreState();
			}
			return result;
		}

		public int PeekTokenWithText(out string source)
		{
			this.SaveState();
			int result;
			try
			{
				result = this.NextTokenWithText(out source);
			}
			finally
			{
				this.RestoreState();
			}
			return result;
		}

		public int PeekSignificantToken()
		{
			this.SaveState();
			int result;
			try
			{
				result = this.NextSignificantToken();
			}
			finally
			{
				this.RestoreState();
			}
			return result;
		}

		public int PeekSignificantTokenWithText(out string source)
		{
			this.SaveState();
			int result;
			try
			{
				int num = this.NextSignificantToken();
				source = this.GetTokenText();
				result = num;
			}
			finally
			{
				this.RestoreState();
			}
			return result;
		}

		protected virtual int ReadUntilAccepted()
		{
			int num = this.NextToken();
			// The base AcceptToken accepts everything, so without an override this returns the
			// very next token.
			while (!this.IsAtEnd() && !this.AcceptToken(num))
			{
				num = this.NextToken();
			}
			return num;
		}

		protected void SetTokenKind(int token)
		{
			this.lastToken = token;
		}

		public virtual int NextSignificantToken()
		{
			int result = this.ReadUntilAccepted();
			return result;
		}

		public int NextSignificantTokenWithText(out string source)
		{
			int result = this.NextSignificantToken();
			source = this.GetTokenText();
			return result;
		}

		public virtual void SaveState()
		{
			TextTokenizer.SavedState state = new TextTokenizer.SavedState();
			state.lineIndex = lineIndex;
			state.lastToken = this.lastToken;
			state.tokenStart = tokenStart;
			state.position = position;
			state.stateIndex = this.stateIndex;
			this.stateStack.Add(state);
		}

		public void RestoreState()
		{
			this.PopState(true);
		}

		public virtual void PopState(bool restorePosition)
		{
			// With restorePosition false, the snapshot is discarded without moving the cursor; an
			// empty stack is ignored.
			if (this.stateStack.Count > 0)
			{
				if (restorePosition)
				{
					TextTokenizer.SavedState state = (TextTokenizer.SavedState)this.stateStack[this.stateStack.Count - 1];
					lineIndex = state.lineIndex;
					this.lastToken = state.lastToken;
					tokenStart = state.tokenStart;
					position = state.position;
					this.SetStateIndex(state.stateIndex);
					this.LoadLine(lineIndex);
				}
				this.stateStack.RemoveAt(this.stateStack.Count - 1);
			}
		}

		protected ArrayList GetSavedStates()
		{
			return this.stateStack;
		}

		public bool IsAtEnd()
		{
			// True at the end marker, with no source, or once lineIndex has passed the last line.
			return this.lastToken == -1 || this.m_ClientSource == null || lineIndex >= this.m_ClientSource.Count;
		}

		public int GetLastToken()
		{
			return this.lastToken;
		}

		public void SetLastToken(int value)
		{
			this.lastToken = value;
		}

		public int GetStateIndex()
		{
			return this.stateIndex;
		}

		public void SetStateIndex(int value)
		{
			if (this.stateIndex != value)
			{
				this.stateIndex = value;
				this.OnStateChanged();
			}
		}

		public string GetTokenText()
		{
			if (currentLine == null || tokenStart >= currentLine.Length)
			{
				return string.Empty;
			}
			// The end is clamped to the line length; a token starting at or past the end gives an
			// empty string.
			return currentLine.Substring(tokenStart, Math.Min(position, currentLine.Length) - tokenStart);
		}

		public Point GetTokenStart()
		{
			return this.ClampToText(new Point(tokenStart, lineIndex));
		}

		public Point GetTokenEnd()
		{
			return this.ClampToText(new Point(position, lineIndex));
		}

		public virtual ILineSource GetLines()
		{
			return this.m_ClientSource;
		}

		public virtual void SetLines(ILineSource value)
		{
			this.m_ClientSource = value;
		}

		public string[] GetLineArray()
		{
			if (this.m_ClientSource == null)
			{
				return null;
			}
			string[] array = new string[this.m_ClientSource.Count];
			this.m_ClientSource.CopyTo(array, 0);
			return array;
		}

		public void SetLineArray(string[] value)
		{
			// The own list is reused only while it is empty; otherwise a fresh LineList replaces
			// it. Either way it becomes the source the tokenizer reads.
			if (this.m_OwnSource == null || this.m_OwnSource.Count > 0)
			{
				this.m_OwnSource = new LineList();
			}
			this.m_ClientSource = this.m_OwnSource;
			string[] array = value;
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i];
				((LineList)this.m_ClientSource).Add(text);
			}
		}

		public TextTokenizer()
		{
			// The stack must exist before any SaveState or peek call.
			this.stateStack = new ArrayList();
		}
	}
}
