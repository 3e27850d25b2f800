/*
 * Reads tokens line by line from an ISearchTarget. ReadToken hands the current mode, line and
 * start to ScanSpan and moves position past the returned length. When a line runs out, it moves to
 * the next non-empty line, or reports -1 at the end. The peek methods push a snapshot of the
 * position fields and pop it in a finally block. ScanToken keeps reading until AcceptToken
 * approves a token. Lines is either set from outside or an owned LineList filled by SetLinesFrom.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

namespace VelneNo.Syntax
{
	[Serializable]
	[ToolboxBitmap(typeof(TextScanner), "Images.Parser.bmp")]
	[ToolboxItem(true)]
	internal class TextScanner : HighlighterBase, ITokenScanner, SyntaxDefinition
	{
		private ArrayList stateStack;
		private int mode;
		private int token;
		protected int lineIndex;
		protected int tokenStart;
		protected int position;
		protected string currentLine;
		private ISearchTarget lines;
		private ISearchTarget ownLines;

		public TextScanner()
		{
			stateStack = new ArrayList();
		}

		protected internal bool HasNoSavedStates()
		{
			return stateStack.Count == 0;
		}

		protected virtual void LoadLine(int index)
		{
			if (lines != null && index >= 0 && index < lines.Count)
				currentLine = lines.GetLine(index);
			else
				currentLine = null;
		}

		/// <summary>
		/// currentLine is nulled first, so the loop always moves at least one line forward and then
		/// skips empty lines. At the end it leaves lineIndex equal to lines.Count and returns
		/// false.
		/// </summary>
		protected virtual bool AdvanceToNonEmptyLine()
		{
			position = 0;
			tokenStart = 0;
			currentLine = null;
			while (lines != null && string.IsNullOrEmpty(currentLine) && lineIndex < lines.Count)
			{
				lineIndex++;
				LoadLine(lineIndex);
			}
			return !string.IsNullOrEmpty(currentLine);
		}

		protected virtual bool AcceptToken(int token)
		{
			return true;
		}

		public virtual void SetPosition(int line, int pos, int mode)
		{
			lineIndex = line;
			token = 0;
			tokenStart = pos;
			position = pos;
			Mode = mode;
			LoadLine(line);
		}

		protected virtual void OnModeChanged()
		{
		}

		/// <summary>
		/// A point past the last line is moved to the end of the last line, or to (0,0) for an
		/// empty document. Example: with 3 lines whose last has length 5, Y=7 becomes (5,2).
		/// </summary>
		protected virtual Point ClampToDocument(Point point)
		{
			if (lines != null && point.Y >= lines.Count)
			{
				if (lines.Count != 0)
					return new Point(lines.GetLine(lines.Count - 1).Length, lines.Count - 1);
				return new Point(0, 0);
			}
			return point;
		}

		public virtual void Restart()
		{
			SetPosition(0, 0, GetCurrentState());
		}

		/// <summary>
		/// ScanSpan may move tokenStart as well as set the length, so position is taken from both;
		/// tokenStart 4 and length 3 give position 7. The -1 token is what IsAtEnd checks.
		/// </summary>
		public virtual int ReadToken()
		{
			tokenStart = position;
			if ((currentLine == null || position >= currentLine.Length) && !AdvanceToNonEmptyLine())
			{
				token = -1;
				return token;
			}
			int length = 0;
			Mode = ScanSpan(mode, lineIndex, currentLine, ref tokenStart, ref length, ref token);
			position = tokenStart + length;
			return token;
		}

		public int ReadTokenWithText(out string text)
		{
			int result = ReadToken();
			text = TokenText;
			return result;
		}

		/// <summary>
		/// The snapshot is restored even if ReadToken throws, so a peek never moves the scanner.
		/// </summary>
		public int PeekToken()
		{
			SaveState();
			try
			{
				return ReadToken();
			}
			finally
			{
				RestoreState();
			}
		}

		public int PeekTokenWithText(out string text)
		{
			SaveState();
			try
			{
				int result = ReadToken();
				text = TokenText;
				return result;
			}
			finally
			{
				RestoreState();
			}
		}

		public int PeekScan()
		{
			SaveState();
			try
			{
				return ScanToken();
			}
			finally
			{
				RestoreState();
			}
		}

		public int PeekScanWithText(out string text)
		{
			SaveState();
			try
			{
				int result = ScanToken();
				text = TokenText;
				return result;
			}
			finally
			{
				RestoreState();
			}
		}

		/// <summary>
		/// Rejected tokens are skipped until one is accepted or the end is reached; at the end the
		/// last token read, which may be rejected or -1, is returned.
		/// </summary>
		protected virtual int ScanAccepted()
		{
			int result = ReadToken();
			while (!IsAtEnd && !AcceptToken(result))
				result = ReadToken();
			return result;
		}

		protected void SetCurrentToken(int value)
		{
			token = value;
		}

		public virtual int ScanToken()
		{
			return ScanAccepted();
		}

		public int ScanTokenWithText(out string text)
		{
			int result = ScanToken();
			text = TokenText;
			return result;
		}

		/// <summary>
		/// currentLine is not saved; restoring reloads it from the saved line index.
		/// </summary>
		public virtual void SaveState()
		{
			SavedScanState state = new SavedScanState();
			state.LineIndex = lineIndex;
			state.Token = token;
			state.TokenStart = tokenStart;
			state.Position = position;
			state.Mode = mode;
			stateStack.Add(state);
		}

		public void RestoreState()
		{
			PopState(true);
		}

		/// <summary>
		/// With restore false the snapshot is discarded and the current position kept; an empty
		/// stack makes this a no-op.
		/// </summary>
		public virtual void PopState(bool restore)
		{
			if (stateStack.Count > 0)
			{
				if (restore)
				{
					SavedScanState state = (SavedScanState)stateStack[stateStack.Count - 1];
					lineIndex = state.LineIndex;
					token = state.Token;
					tokenStart = state.TokenStart;
					position = state.Position;
					Mode = state.Mode;
					LoadLine(lineIndex);
				}
				stateStack.RemoveAt(stateStack.Count - 1);
			}
		}

		protected ArrayList GetStateStack()
		{
			return stateStack;
		}

		public bool IsAtEnd
		{
			get
			{
				// True once a read has returned -1, when no lines are set, or when lineIndex is
				// past the last line.
				if (token != -1 && lines != null)
					return lineIndex >= lines.Count;
				return true;
			}
		}

		public int Token
		{
			get { return token; }
			set { token = value; }
		}

		public int Mode
		{
			get { return mode; }
			set
			{
				// OnModeChanged runs only when the value actually changes.
				if (mode != value)
				{
					mode = value;
					OnModeChanged();
				}
			}
		}

		public string TokenText
		{
			get
			{
				// Returns empty when there is no line or the token starts past its end; the end is
				// clamped to the line length.
				if (currentLine == null || tokenStart >= currentLine.Length)
					return string.Empty;
				return currentLine.Substring(tokenStart, Math.Min(position, currentLine.Length) - tokenStart);
			}
		}

		public Point TokenStartPoint
		{
			get { return ClampToDocument(new Point(tokenStart, lineIndex)); }
		}

		public Point TokenEndPoint
		{
			get { return ClampToDocument(new Point(position, lineIndex)); }
		}

		public virtual ISearchTarget Lines
		{
			get { return lines; }
			set { lines = value; }
		}

		public string[] ToLineArray()
		{
			// Returns null when no lines are set; otherwise a copy of all the lines.
			if (lines == null)
				return null;
			string[] result = new string[lines.Count];
			lines.CopyTo(result, 0);
			return result;
		}

		public void SetLinesFrom(string[] value)
		{
			// One owned LineList is created once and reused; it replaces any external Lines
			// target.
			if (ownLines == null)
				ownLines = new LineList();
			((LineList)ownLines).Clear();
			lines = ownLines;
			foreach (string line in value)
				((LineList)lines).Add(line);
		}

		private class SavedScanState
		{
			public int LineIndex;
			public int Token;
			public int TokenStart;
			public int Position;
			public int Mode;
		}
	}
}
