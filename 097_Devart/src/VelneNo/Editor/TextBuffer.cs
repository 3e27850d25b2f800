/*
 * Holds an editor's text as a list of line objects and exposes it as a collection, with per-line
 * access, whole-text load and save, and conversion between points and character offsets. Each line
 * mutation records a dirty line range through MarkDirty. RaiseChanged fires the change event and
 * resets that range only when no BeginUpdate/EndUpdate batch is open, so bulk loads notify once at
 * the end. Tab handling derives tab columns from tabStops and caches them lazily in tabColumns,
 * which the expand, indent and column conversions all share. A delimiter table drives word bounds
 * and whole-word search in FindMatch.
 */
namespace VelneNo.Editor
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Text;
	using System.Text.RegularExpressions;
	using VelneNo.Common;
	using VelneNo.Syntax;
	
	/// <summary>
	/// Implements ILineSource, so Find can hand this buffer to the static FindMatch, ToOffset and
	/// ToPoint helpers, which work on any line source.
	/// </summary>
	[DefaultMember("Item")]
	internal class TextBuffer : LineCollection, ILineSource, ICollection, IEnumerable, c, IDocumentStyle, d, IDocumentMarkup, f, e, g, IEditorEvents, IDocumentListener
	{
		/// <summary>
		/// Line objects in document order; the index is the row, which every Point-based method
		/// reads from Y, with X as the column.
		/// </summary>
		private ArrayList lines;
		private IEditorView editor;
		/// <summary>
		/// When set, WriteTo passes it to u ahead of the editor's UndoManager().
		/// </summary>
		private Document formatter;
		/// <summary>
		/// Nesting depth of BeginUpdate; while it is above zero, RaiseChanged neither fires nor
		/// resets the dirty range.
		/// </summary>
		private int updateCount;
		/// <summary>
		/// When true, TrimLine strips trailing whitespace from each line that LoadText and ReadFrom
		/// read.
		/// </summary>
		private bool trimTrailing;
		/// <summary>
		/// Joins lines in GetText and counts as the length between two rows in the offset
		/// conversions.
		/// </summary>
		private string lineSeparator;
		/// <summary>
		/// Cursor for the Current/MoveNext/Reset methods, separate from GetEnumerator; -1 means
		/// before the first line.
		/// </summary>
		private int enumIndex;
		/// <summary>
		/// Shared scratch space, so ExpandTabs empties it before each use.
		/// </summary>
		private StringBuilder expandBuilder;
		/// <summary>
		/// Ascending tab positions; past the last one, stops repeat at the spacing that
		/// ComputeTabStop derives.
		/// </summary>
		private int[] tabStops;
		/// <summary>
		/// Cache where entry i is the next tab column after column i; GetNextTabColumn grows it on
		/// demand and SetTabStops clears it.
		/// </summary>
		private ArrayList tabColumns;
		private bool expandTabs;
		private char[] tabSeparators;
		/// <summary>
		/// First and last changed line since the last notification, or -1 when nothing is pending;
		/// int.MaxValue as the end means through the last line.
		/// </summary>
		private int dirtyFrom;
		private int dirtyTo;
		private EventHandler changed;
		/// <summary>
		/// The delimiter characters in order; delimiterSet holds the same characters as keys for
		/// lookup.
		/// </summary>
		private char[] delimiters;
		private Hashtable delimiterSet;
		
		public TextBuffer(CodeEditor editor) : this()
		{
			this.editor = editor;
		}
		
		/// <summary>
		/// The delimiter table starts with character codes 0 to 32 plus the characters of
		/// EditorConstants.bq.
		/// </summary>
		public TextBuffer()
		{
			this.lines = new ArrayList();
			this.lineSeparator = "\r\n";
			this.enumIndex = -1;
			this.tabStops = new int[] { EditorConstants.dc };
			this.tabColumns = new ArrayList();
			this.tabSeparators = new char[] { '\t' };
			this.dirtyFrom = -1;
			this.dirtyTo = -1;
			this.expandBuilder = new StringBuilder();
			this.delimiterSet = new Hashtable();
			this.InitDelimiters(EditorConstants.bq.ToCharArray());
		}
		
		~TextBuffer()
		{
			this.delimiterSet.Clear();
		}
		
		/// <summary>
		/// With an editor attached, the editor builds the line object; otherwise a LineSplitter is
		/// created.
		/// </summary>
		public virtual Line CreateLine(string text)
		{
			if (this.editor != null)
			{
				return this.editor.CreateLineState(text);
			}
			return new LineSplitter(text);
		}
		
		/// <summary>
		/// Turns part of a style string into one short per character, or null when start is past
		/// its end. Example: a 10-character string with start 8 and length 5 gives 8+5=13, not
		/// below 10, so Substring(8) yields only 2 entries; AddLine then drops them because the
		/// count no longer matches the text.
		/// </summary>
		private short[] ExtractStyles(string styles, int start, int length)
		{
			if (start < styles.Length)
			{
				if (start + length < styles.Length)
				{
					styles = styles.Substring(start, length);
				}
				else
				{
					styles = styles.Substring(start);
				}
				short[] result = new short[styles.Length];
				for (int i = 0; i < styles.Length; i++)
				{
					result[i] = (short)styles[i];
				}
				return result;
			}
			return null;
		}
		
		/// <summary>
		/// Styles are applied only when there is exactly one per character; only the new row is
		/// marked dirty.
		/// </summary>
		protected virtual int AddLine(string text, short[] styles)
		{
			Line line = this.CreateLine(text);
			if (styles != null && styles.Length == text.Length)
			{
				line.sf(styles);
			}
			int index = this.lines.Add(line);
			this.MarkLineDirty(index);
			return index;
		}
		
		public int AppendLine(string text)
		{
			int index = this.lines.Add(this.CreateLine(text));
			this.MarkLineDirty(index);
			return index;
		}
		
		/// <summary>
		/// Marks the range through int.MaxValue so listeners treat every row as changed.
		/// </summary>
		public void ClearLines()
		{
			this.lines.Clear();
			this.MarkDirty(0, int.MaxValue);
		}
		
		public bool ContainsLine(string text)
		{
			foreach (LineSplitter line in this.lines)
			{
				if (line.sc().Equals(text))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Returns the first row whose sc() value equals text exactly (ordinal, case-sensitive), or
		/// -1.
		/// </summary>
		public int IndexOfLine(string text)
		{
			for (int i = 0; i < this.Count; i++)
			{
				if (((LineSplitter)this.lines[i]).sc().Equals(text))
				{
					return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Every row from index on shifts down, so the dirty range runs to the end.
		/// </summary>
		public void InsertLine(int index, string text)
		{
			this.lines.Insert(index, this.CreateLine(text));
			this.MarkDirty(index, int.MaxValue);
		}
		
		public void RemoveLine(string text)
		{
			int index = this.IndexOfLine(text);
			if (index >= 0)
			{
				this.RemoveLineAt(index);
			}
		}
		
		/// <summary>
		/// Out-of-range indexes are ignored. After removal, the row that moved into index has the
		/// cg.b bit cleared in its sg() value, and all rows from index on are marked dirty.
		/// </summary>
		public void RemoveLineAt(int index)
		{
			if (index >= 0 && index < this.Count)
			{
				this.lines.RemoveAt(index);
				if (index < this.Count)
				{
					LineSplitter line = (LineSplitter)this.lines[index];
					line.sh(line.sg() & ~cg.b);
				}
				this.MarkDirty(index, int.MaxValue);
			}
		}
		
		/// <summary>
		/// An out-of-range row gives a fresh empty line that is not stored in the buffer, so
		/// changes to it are not kept.
		/// </summary>
		public Line GetLineObject(int index)
		{
			if (index < 0 || index >= this.Count)
			{
				return this.CreateLine(string.Empty);
			}
			return (LineSplitter)this.lines[index];
		}
		
		public int GetLineLength(int index)
		{
			if (index < 0 || index >= this.Count)
			{
				return 0;
			}
			return ((LineSplitter)this.lines[index]).sc().Length;
		}
		
		/// <summary>
		/// Widens the pending range: first takes the minimum, last the maximum. Example: pending
		/// 5..7 and MarkDirty(2, 3) gives 2..7. Outside a batch, RaiseChanged then fires and resets
		/// the range, so ranges only accumulate inside BeginUpdate/EndUpdate.
		/// </summary>
		public void MarkDirty(int first, int last)
		{
			if (this.dirtyFrom == -1)
			{
				this.dirtyFrom = first;
			}
			else
			{
				this.dirtyFrom = Math.Min(this.dirtyFrom, first);
			}
			this.dirtyTo = Math.Max(this.dirtyTo, last);
			this.RaiseChanged();
		}
		
		public void MarkLineDirty(int index)
		{
			this.MarkDirty(index, index);
		}
		
		public IList GetLinesList()
		{
			ArrayList result = new ArrayList(this.Count);
			foreach (LineSplitter line in this.lines)
			{
				result.Add(line.sc());
			}
			return result;
		}
		
		public string[] GetAllLines()
		{
			string[] result = new string[this.Count];
			for (int i = 0; i < this.Count; i++)
			{
				result[i] = this.GetLine(i);
			}
			return result;
		}
		
		public char GetCharAt(Point position)
		{
			return this.GetCharAt(position.X, position.Y);
		}
		
		/// <summary>
		/// Returns '\0' for a row or column outside the text.
		/// </summary>
		public char GetCharAt(int column, int row)
		{
			Line line = this.GetLineObject(row);
			if (line != null && column >= 0 && column < line.sc().Length)
			{
				return line.sc()[column];
			}
			return '\0';
		}
		
		/// <summary>
		/// Reads entry X of the row's se() array and returns it minus one, or -1 when there is no
		/// array or X is outside it.
		/// </summary>
		public int GetVisualIndex(Point position)
		{
			short[] styles = ((LineSplitter)this.lines[position.Y]).se();
			if (styles == null || position.X < 0 || position.X >= styles.Length)
			{
				return -1;
			}
			return (int)(styles[position.X] - 1);
		}
		
		public string TrimLine(string text)
		{
			if (!this.trimTrailing)
			{
				return text;
			}
			return text.TrimEnd(new char[0]);
		}
		
		public int PointToOffset(Point position)
		{
			return TextBuffer.ToOffset(this, position, this.lineSeparator);
		}
		
		public Point OffsetToPoint(int offset)
		{
			return TextBuffer.ToPoint(this, offset, this.lineSeparator);
		}
		
		/// <summary>
		/// The editor's BeginEdit and BeginUpdate wrap the load so listeners get one change
		/// notification at EndUpdate. The styles string must hold one entry per character of text,
		/// separators included; offset tracks the position in text so each row takes the matching
		/// slice.
		/// </summary>
		public void LoadText(string text, string styles)
		{
			if (this.editor != null)
			{
				this.editor.BeginEdit(BufferOperation.h);
			}
			this.BeginUpdate();
			try
			{
				this.ClearLines();
				if (text != null && text != string.Empty)
				{
					StringReader reader = new StringReader(text);
					int offset = 0;
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						if (styles != null)
						{
							string trimmed = this.TrimLine(line);
							// The slice covers only the trimmed length, but offset advances by the
							// untrimmed length so later rows stay aligned. Example: for
							// "ab\r\ncd", offset goes 2, then past "\r\n" to 4, where "cd" begins.
							this.AddLine(trimmed, this.ExtractStyles(styles, offset, trimmed.Length));
							offset += line.Length;
							if (offset < text.Length - 1 && text[offset] == '\r' && text[offset + 1] == '\n')
							{
								offset += 2;
							}
							else if (offset < text.Length && (text[offset] == '\r' || text[offset] == '\n'))
							{
								offset++;
							}
						}
						else
						{
							this.AppendLine(this.TrimLine(line));
						}
					}
					// ReadLine reports no empty row after a final line break, so one is added;
					// "a\n" therefore loads as rows "a" and "".
					char last = text[text.Length - 1];
					if (last == '\r' || last == '\n')
					{
						this.AppendLine(string.Empty);
					}
				}
				if (this.editor != null)
				{
					this.editor.SetState(this.editor.State() | EditorState.c);
					if (styles != null)
					{
						((CodeEditor)this.editor).e(this.Count);
					}
				}
				this.MarkDirty(0, int.MaxValue);
			}
			finally
			{
				// Runs even when loading throws; without it updateCount would stay raised and
				// silence every later notification.
				this.EndUpdate();
				if (this.editor != null)
				{
					this.editor.EndEdit();
				}
			}
		}
		
		/// <summary>
		/// Appends the separator after each row, then removes the last one; an empty buffer gives
		/// an empty string. Rows "a" and "" give "a\r\n", the text LoadText turns back into those
		/// two rows.
		/// </summary>
		public string GetText()
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (LineSplitter line in this.lines)
			{
				stringBuilder.Append(line.sc() + this.lineSeparator);
			}
			if (this.lines.Count > 0)
			{
				stringBuilder.Remove(stringBuilder.Length - this.lineSeparator.Length, this.lineSeparator.Length);
			}
			return stringBuilder.ToString();
		}
		
		public void SetText(string text)
		{
			this.LoadText(text, null);
		}
		
		protected internal Document GetFormatter()
		{
			return this.formatter;
		}
		
		protected internal void SetFormatter(Document formatter)
		{
			this.formatter = formatter;
		}
		
		public bool GetTrimTrailing()
		{
			return this.trimTrailing;
		}
		
		public void SetTrimTrailing(bool value)
		{
			this.trimTrailing = value;
		}
		
		public IEditorView GetEditor()
		{
			return this.editor;
		}
		
		public string GetLine(int index)
		{
			if (index < 0 || index >= this.Count)
			{
				return string.Empty;
			}
			return ((LineSplitter)this.lines[index]).sc();
		}
		
		/// <summary>
		/// Out-of-range indexes are ignored; like RemoveLineAt, the cg.b bit of the row's sg()
		/// value is cleared.
		/// </summary>
		public void SetLine(int index, string text)
		{
			if (index >= 0 && index < this.lines.Count)
			{
				LineSplitter line = (LineSplitter)this.lines[index];
				line.sd(text);
				line.sh(line.sg() & ~cg.b);
				this.MarkLineDirty(index);
			}
		}
		
		public IEnumerator GetEnumerator()
		{
			return this.lines.GetEnumerator();
		}
		
		public bool IsFixedSize()
		{
			return false;
		}
		
		public bool IsReadOnly()
		{
			return false;
		}
		
		/// <summary>
		/// MoveNext must come first, since Reset leaves the cursor at -1 and Current returns null
		/// outside the rows.
		/// </summary>
		public object Current()
		{
			if (this.enumIndex >= 0 && this.enumIndex < this.Count)
			{
				return ((LineSplitter)this.lines[this.enumIndex]).sc();
			}
			return null;
		}
		
		public bool MoveNext()
		{
			this.enumIndex++;
			return this.enumIndex < this.Count;
		}
		
		public void Reset()
		{
			this.enumIndex = -1;
		}
		
		public int Count
		{
			get
			{
				return this.lines.Count;
			}
		}
		
		public bool IsSynchronized
		{
			get
			{
				return this.lines.IsSynchronized;
			}
		}
		
		public object SyncRoot
		{
			get
			{
				return this.lines.SyncRoot;
			}
		}

		public void CopyTo(Array array, int index) {
			this.lines.CopyTo(array, index);
		}
		
		/// <summary>
		/// Widens the span [start, start+length) outward to the nearest delimiters and reports a
		/// whole word only when neither edge moved. A span that begins at a delimiter (past column
		/// 0) is not widened leftward; one that ends with a delimiter is not widened rightward.
		/// Example: in "a foo bar", start 2 length 3 stays 2..5 and returns true; "oo" at 3 widens
		/// back to 2 and returns false. wordStart and wordEnd then give the enclosing word for the
		/// caller to skip.
		/// </summary>
		private static bool IsWholeWord(Hashtable delimiters, string text, int start, int length, ref int wordStart, ref int wordEnd)
		{
			wordStart = start;
			wordEnd = start + length;
			int textLength = text.Length;
			bool flag = wordStart > 0 && TextBuffer.IsDelimiterAt(delimiters, text, wordStart);
			if (!flag)
			{
				while (wordStart > 0 && !TextBuffer.IsDelimiterAt(delimiters, text, wordStart - 1))
				{
					wordStart--;
				}
			}
			flag = (wordEnd < textLength - 1 && wordEnd > 0 && TextBuffer.IsDelimiterAt(delimiters, text, wordEnd - 1));
			if (!flag)
			{
				while (wordEnd < textLength && !TextBuffer.IsDelimiterAt(delimiters, text, wordEnd))
				{
					wordEnd++;
				}
			}
			return wordStart == start && length == wordEnd - wordStart;
		}
		
		/// <summary>
		/// Adds each earlier row's length plus the separator length, counting rows past the end as
		/// empty, then adds the column clamped to the row. Example: rows "abc" and "de" with "\r\n"
		/// and point (5,1) give 3+2=5, plus min(5,2)=2, so 7.
		/// </summary>
		public static int ToOffset(ILineSource source, Point position, string separator)
		{
			int offset = 0;
			int separatorLength = separator.Length;
			int count = source.Count;
			for (int i = 0; i < position.Y; i++)
			{
				offset += ((i < count) ? source.GetLine(i).Length : 0) + separatorLength;
			}
			if (position.Y < count)
			{
				offset += Math.Min(position.X, source.GetLine(position.Y).Length);
			}
			return offset;
		}
		
		/// <summary>
		/// Walks rows, subtracting each row's length plus the separator, until the rest fits in a
		/// row. Example: 7 with rows "abc" and "de" passes row 0 (7&gt;3, leaving 2) and stops at
		/// (2,1). An offset inside a separator, such as 4, goes negative and ends at column 0 of
		/// the next row.
		/// </summary>
		public static Point ToPoint(ILineSource source, int offset, string separator)
		{
			Point result = new Point(0, 0);
			int separatorLength = separator.Length;
			int count = source.Count;
			while (offset > 0)
			{
				int lineLength = (result.Y < count) ? source.GetLine(result.Y).Length : 0;
				if (offset <= lineLength)
				{
					result.X = offset;
					break;
				}
				result.Y++;
				offset -= lineLength + separatorLength;
			}
			return result;
		}
		
		/// <summary>
		/// Searches from position, forward unless DisplayStyle.e is set, then backward; on success
		/// position holds the match start and length its size. Null or empty text returns false
		/// even when a regex is given. Without a regex and without DisplayStyle.b, both text and
		/// each line are uppercased, so matching ignores case; with a regex, case follows its own
		/// options.
		/// </summary>
		public static bool FindMatch(ILineSource source, Hashtable delimiters, string text, DisplayStyle options, Regex regex, ref Point position, out int length, out Match match)
		{
			int wordStart = 0;
			int wordEnd = 0;
			match = null;
			length = ((text == null) ? 0 : text.Length);
			if (text == null || text == string.Empty)
			{
				return false;
			}
			bool ignoreCase = (options & DisplayStyle.b) == 0 && regex == null;
			if (ignoreCase)
			{
				text = text.ToUpper();
			}
			if ((options & DisplayStyle.e) != 0)
			{
				// A multiline regex runs on the whole text from the position's offset and maps the
				// match index back with ToPoint; zero-length matches count as failures.
				if (regex != null && (regex.Options & RegexOptions.Multiline) != RegexOptions.None)
				{
					int offset = TextBuffer.ToOffset(source, position, source.GetLineSeparator());
					string allText = source.GetText();
					match = regex.Match(allText, Math.Min(offset, allText.Length));
					if (match.Success && match.Length > 0)
					{
						length = match.Length;
						position = TextBuffer.ToPoint(source, match.Index, source.GetLineSeparator());
						return true;
					}
					return false;
				}
				else
				{
					// Clamps the starting row to the last row before walking upward.
					position.Y = Math.Min(position.Y, source.Count - 1);
					while (position.Y >= 0)
					{
						string line = source.GetLine(position.Y);
						// A row is searched only with something left of X, or when it is empty and
						// a regex is given so patterns can match empty rows.
						if (position.X > 0 || (line == string.Empty && position.X == 0 && regex != null))
						{
							if (ignoreCase)
							{
								line = line.ToUpper();
							}
							if (regex != null)
							{
								match = ((line == string.Empty) ? regex.Match(line) : regex.Match(line, Math.Min(position.X, line.Length)));
								if (match.Success)
								{
									length = match.Length;
									position.X = match.Index;
								}
								else
								{
									position.X = -1;
								}
							}
							else if (line != string.Empty)
							{
								position.X = line.LastIndexOf(text, Math.Min(position.X - 1, line.Length - 1));
							}
							else
							{
								position.X = -1;
							}
							if (position.X >= 0 && (options & DisplayStyle.c) != 0 && !TextBuffer.IsWholeWord(delimiters, line, position.X, length, ref wordStart, ref wordEnd))
							{
								// Retries the same row left of the enclosing word; continue skips
								// the move to the previous row. When that word starts at 0, X
								// becomes -1 and the row is left.
								position.X = wordStart - 1;
								continue;
							}
							else if (position.X >= 0)
							{
								return true;
							}
						}
						position.Y--;
						if (position.Y >= 0)
						{
							// On the new row, X starts at its end so the whole row is searched.
							position.X = source.GetLine(position.Y).Length;
						}
					}
					return false;
				}
			}
			else
			{
				if (regex != null && (regex.Options & RegexOptions.Multiline) != RegexOptions.None)
				{
					int offset = TextBuffer.ToOffset(source, position, source.GetLineSeparator());
					string allText = source.GetText();
					if (offset < allText.Length)
					{
						match = regex.Match(allText, offset);
						if (match.Success && match.Length > 0)
						{
							length = match.Length;
							position = TextBuffer.ToPoint(source, match.Index, source.GetLineSeparator());
							return true;
						}
					}
					return false;
				}
				while (position.Y < source.Count)
				{
					string line = source.GetLine(position.Y);
					// A row is searched only when X lies inside it, or when it is empty and a
					// regex is given.
					if (position.X < line.Length || (line == string.Empty && position.X == 0 && regex != null))
					{
						if (ignoreCase)
						{
							line = line.ToUpper();
						}
						// On an empty row this gives -1, but the regex branch then matches the
						// whole empty row instead of using X.
						position.X = Math.Min(position.X, line.Length - 1);
						if (regex != null)
						{
							match = ((line == string.Empty) ? regex.Match(line) : regex.Match(line, position.X));
							if (match.Success)
							{
								length = match.Length;
								position.X = match.Index;
							}
							else
							{
								position.X = -1;
							}
						}
						else if (line != string.Empty)
						{
							position.X = line.IndexOf(text, position.X);
						}
						else
						{
							position.X = -1;
						}
						if (position.X >= 0 && (options & DisplayStyle.c) != 0 && !TextBuffer.IsWholeWord(delimiters, line, position.X, length, ref wordStart, ref wordEnd))
						{
							// Resumes at the end of the enclosing word, or one past X when that
							// end equals X, so the search always moves forward. In "a foo bar", a
							// failed "oo" at 3 resumes at 5.
							position.X = ((position.X == wordEnd) ? (position.X + 1) : wordEnd);
							continue;
						}
						if (position.X >= 0)
						{
							return true;
						}
					}
					// The next row is searched from its first column.
					position.Y++;
					position.X = 0;
				}
			}
			return false;
		}
		
		public bool Find(string text, DisplayStyle options, Regex regex, ref Point position, out int length, out Match match)
		{
			return TextBuffer.FindMatch(this, this.delimiterSet, text, options, regex, ref position, out length, out match);
		}
		
		public bool SaveAs(string fileName)
		{
			return this.SaveAs(fileName, (Encoding)null);
		}
		
		public bool SaveAs(string fileName, cp format)
		{
			return this.SaveAs(fileName, format, null);
		}
		
		public bool SaveAs(string fileName, Encoding encoding)
		{
			return this.SaveAs(fileName, cp.a, encoding);
		}
		
		/// <summary>
		/// FileMode.Create truncates an existing file. The writer is closed before the stream, and
		/// MarkSaved runs only after both closed without error; any exception goes to
		/// ErrorReporter.a and the method returns false.
		/// </summary>
		public bool SaveAs(string fileName, cp format, Encoding encoding)
		{
			bool result;
			try
			{
				Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				try
				{
					StreamWriter streamWriter = (encoding != null) ? new StreamWriter(stream, encoding) : new StreamWriter(stream);
					try
					{
						this.WriteTo(streamWriter, format);
					}
					finally
					{
						streamWriter.Close();
					}
				}
				finally
				{
					stream.Close();
				}
				this.MarkSaved();
			}
			catch (Exception ex)
			{
				ErrorReporter.a(ex);
				result = false;
				return result;
			}
			result = true;
			return result;
		}
		
		/// <summary>
		/// Undo and redo stacks are cleared unless the editor's features include EditorFeatures.e;
		/// af5(false) is then called either way.
		/// </summary>
		public void MarkSaved()
		{
			if (this.editor != null)
			{
				if ((this.editor.Features() & EditorFeatures.e) == 0)
				{
					this.editor.ClearUndoStack();
					this.editor.ClearRedoStack();
				}
				this.editor.af5(false);
			}
		}
		
		public bool WriteTo(TextWriter writer)
		{
			return this.WriteTo(writer, cp.a);
		}
		
		/// <summary>
		/// The first argument to u is the formatter, else the editor's UndoManager(), else null.
		/// </summary>
		public bool WriteTo(TextWriter writer, cp format)
		{
			u renderer = new u((this.formatter != null) ? this.formatter : ((this.editor != null) ? this.editor.UndoManager() : null), this, format);
			return renderer.a(writer);
		}
		
		public bool WriteTo(Stream stream)
		{
			return this.WriteTo(stream, (Encoding)null);
		}
		
		public bool WriteTo(Stream stream, Encoding encoding)
		{
			return this.WriteTo(stream, cp.a, encoding);
		}
		
		public bool WriteTo(Stream stream, cp format)
		{
			return this.WriteTo(stream, format, null);
		}
		
		/// <summary>
		/// Closing the StreamWriter also closes the stream, so callers cannot keep using it
		/// afterwards.
		/// </summary>
		public bool WriteTo(Stream stream, cp format, Encoding encoding)
		{
			TextWriter textWriter = (encoding != null) ? new StreamWriter(stream, encoding) : new StreamWriter(stream);
			bool result;
			try
			{
				bool flag = this.WriteTo(textWriter, format);
				result = flag;
			}
			finally
			{
				textWriter.Close();
			}
			return result;
		}
		
		public bool HasCustomLineSeparator()
		{
			return this.lineSeparator != "\r\n";
		}
		
		public string GetLineSeparator()
		{
			return this.lineSeparator;
		}
		
		/// <summary>
		/// Affects GetText and offset conversion from then on; stored rows are not changed and no
		/// notification is raised.
		/// </summary>
		public void SetLineSeparator(string separator)
		{
			this.lineSeparator = separator;
		}
		
		public bool LoadFile(string fileName)
		{
			return this.LoadFile(fileName, null);
		}
		
		/// <summary>
		/// FileShare.ReadWrite lets other handles keep the file open for writing while it is read.
		/// Any exception, including a missing file, is reported through ErrorReporter.a and gives
		/// false.
		/// </summary>
		public bool LoadFile(string fileName, Encoding encoding)
		{
			bool result;
			try
			{
				Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				try
				{
					StreamReader streamReader = (encoding != null) ? new StreamReader(stream, encoding) : new StreamReader(stream);
					try
					{
						this.ReadFrom(streamReader);
					}
					finally
					{
						streamReader.Close();
					}
				}
				finally
				{
					stream.Close();
				}
			}
			catch (Exception ex)
			{
				ErrorReporter.a(ex);
				result = false;
				return result;
			}
			result = true;
			return result;
		}
		
		/// <summary>
		/// Unlike LoadText, takes no styles and adds no empty row after a final line break. Returns
		/// true whenever it completes; reader exceptions propagate after EndUpdate and EndEdit have
		/// run.
		/// </summary>
		public bool ReadFrom(TextReader reader)
		{
			if (this.editor != null)
			{
				this.editor.BeginEdit(BufferOperation.h);
			}
			this.BeginUpdate();
			try
			{
				this.ClearLines();
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					this.AppendLine(this.TrimLine(line));
				}
				if (this.editor != null)
				{
					this.editor.SetState(this.editor.State() | EditorState.c);
				}
				this.MarkDirty(0, int.MaxValue);
			}
			finally
			{
				this.EndUpdate();
				if (this.editor != null)
				{
					this.editor.EndEdit();
				}
			}
			return true;
		}
		
		public bool ReadFrom(Stream stream)
		{
			return this.ReadFrom(stream, null);
		}
		
		/// <summary>
		/// Closing the reader also closes the stream.
		/// </summary>
		public bool ReadFrom(Stream stream, Encoding encoding)
		{
			TextReader textReader = (encoding != null) ? new StreamReader(stream, encoding) : new StreamReader(stream);
			bool result;
			try
			{
				bool flag = this.ReadFrom(textReader);
				result = flag;
			}
			finally
			{
				textReader.Close();
			}
			return result;
		}
		
		/// <summary>
		/// Returns the first stop greater than column. Past the last stop, stops repeat at the
		/// spacing of the last two, or at the single stop's value. Example with stops {4}: column 3
		/// gives 4, column 4 gives 8, column 9 gives 4+(5/4+1)*4=12. With {4,10}, column 12 gives
		/// 10+(2/6+1)*6=16. An empty array gives EditorConstants.dc.
		/// </summary>
		private int ComputeTabStop(int column)
		{
			int count = this.tabStops.Length;
			if (count == 0)
			{
				return EditorConstants.dc;
			}
			int beyond = column - this.tabStops[count - 1];
			int step = 0;
			if (beyond >= 0)
			{
				if (count == 1)
				{
					step = this.tabStops[0];
				}
				else
				{
					step = this.tabStops[count - 1] - this.tabStops[count - 2];
				}
				return this.tabStops[count - 1] + (beyond / step + 1) * step;
			}
			int index = 0;
			while (column >= this.tabStops[index])
			{
				index++;
			}
			return this.tabStops[index];
		}
		
		/// <summary>
		/// Maps a display column back to a character index by subtracting the extra width of each
		/// tab before it. Example with stops {4} and "a\tb": the tab spans columns 1 to 3, so
		/// position 5 loses 2 and gives 3, and positions 1 to 3 all give 1, the tab itself. With
		/// exact set, a position inside a tab gets no adjustment for that tab.
		/// </summary>
		protected internal int ToCharIndex(string text, int position, bool exact)
		{
			int column = 0;
			int tabWidth = 0;
			int shift = 0;
			string[] parts = text.Split(this.tabSeparators);
			for (int i = 0; i < parts.Length - 1; i++)
			{
				int partLength = parts[i].Length;
				tabWidth = this.GetNextTabColumn(column + partLength) - column - partLength;
				column += partLength + tabWidth;
				if (position < column)
				{
					if (column - position >= tabWidth || exact)
					{
						break;
					}
					shift += tabWidth - (column - position);
					break;
				}
				else
				{
					shift += tabWidth - 1;
				}
			}
			return position - shift;
		}
		
		/// <summary>
		/// Uses as many whole tabs as fit from column and fills the rest with spaces. Example with
		/// stops {4}: width 6 from column 0 takes one tab to 4; the next would reach 8, so the
		/// result is a tab and 2 spaces.
		/// </summary>
		protected internal string MakeIndent(int width, int column, bool useSpaces)
		{
			if (useSpaces)
			{
				return new string(' ', width);
			}
			int filled = 0;
			int tabs = 0;
			while (filled < width)
			{
				int tabWidth = this.GetNextTabColumn(column) - column;
				if (filled + tabWidth > width)
				{
					break;
				}
				filled += tabWidth;
				column += tabWidth;
				tabs++;
			}
			return new string('\t', tabs) + new string(' ', width - filled);
		}
		
		/// <summary>
		/// Replaces each tab with spaces up to the next tab column; with stops {4}, "ab\tc" becomes
		/// "ab  c". Text without tabs leaves text and styles untouched.
		/// </summary>
		protected internal void ExpandTabs(ref string text, ref short[] styles, bool expandStyles)
		{
			if (text == null || text == string.Empty || text.IndexOf('\t') < 0)
			{
				return;
			}
			this.expandBuilder.Length = 0;
			int column = 0;
			int spaces = 0;
			bool first = true;
			string[] parts = text.Split(this.tabSeparators);
			foreach (string part in parts)
			{
				if (first)
				{
					this.expandBuilder.Append(part);
					first = false;
					column = part.Length;
				}
				else
				{
					spaces = this.GetNextTabColumn(column) - column;
					this.expandBuilder.Append(new string(' ', spaces));
					this.expandBuilder.Append(part);
					column += part.Length + spaces;
				}
			}
			text = this.expandBuilder.ToString();
			// styles must hold one entry per original character. sourceIndex follows the original
			// text: the tab's own style fills its spaces, LineSplitter.a is applied at the middle
			// space, and then the following part's styles are copied, skipping the tab by
			// advancing partLength+1.
			if (expandStyles)
			{
				short[] expanded = new short[text.Length];
				column = 0;
				int sourceIndex = 0;
				spaces = 0;
				first = true;
				for (int index = 0; index < parts.Length; index++)
				{
					string part = parts[index];
					if (first)
					{
						first = false;
						column = part.Length;
						sourceIndex = column;
						if (column != 0)
						{
							Array.Copy(styles, 0, expanded, 0, column);
						}
					}
					else
					{
						spaces = this.GetNextTabColumn(column) - column;
						for (int k = column; k < column + spaces; k++)
						{
							expanded[k] = styles[sourceIndex];
						}
						LineSplitter.a(ref expanded, column + spaces / 2, 1, CharFlags.c, true);
						int partLength = part.Length;
						Array.Copy(styles, sourceIndex + 1, expanded, column + spaces, partLength);
						column += partLength + spaces;
						sourceIndex += partLength + 1;
					}
				}
				styles = expanded;
			}
		}
		
		public string GetIndentText(int width, int column)
		{
			return this.MakeIndent(width, column, this.expandTabs);
		}
		
		/// <summary>
		/// int.MaxValue is returned unchanged, since the cache cannot grow that far. Otherwise
		/// every missing entry up to column is computed, so the cache grows linearly with the
		/// largest column asked.
		/// </summary>
		public int GetNextTabColumn(int column)
		{
			if (column == 2147483647)
			{
				return column;
			}
			for (int i = this.tabColumns.Count; i <= column; i++)
			{
				this.tabColumns.Add(this.ComputeTabStop(i));
			}
			return (int)this.tabColumns[column];
		}
		
		/// <summary>
		/// Steps left while the cached next stop stays the same, landing in the previous tab
		/// interval, and returns that interval's stop. Example with stops {4}: column 6 has next 8,
		/// walks to 3 and returns 4; column 2 walks to 0 and returns 0.
		/// </summary>
		public int GetPreviousTabColumn(int column)
		{
			this.GetNextTabColumn(column);
			int next = (int)this.tabColumns[column];
			while (column > 0 && (int)this.tabColumns[column] == next)
			{
				column--;
			}
			if (next < 0 || column <= 0)
			{
				return 0;
			}
			return (int)this.tabColumns[column];
		}
		
		public string ExpandTabsText(string text)
		{
			short[] styles = null;
			this.ExpandTabs(ref text, ref styles, false);
			return text;
		}
		
		/// <summary>
		/// Gives the display width of the first position characters; columns past the text count
		/// one each. Example with stops {4}: "a\tb" at 5 expands the whole text to width 5, plus 2
		/// beyond, so 7. Negative positions come back unchanged.
		/// </summary>
		public int GetExpandedLength(string text, int position)
		{
			if (position < 0)
			{
				return position;
			}
			int beyond = position - text.Length;
			position = this.ExpandTabsText(text.Substring(0, Math.Min(position, text.Length))).Length;
			int result;
			if (beyond > 0)
			{
				result = position + beyond;
			}
			else
			{
				result = position;
			}
			return result;
		}
		
		public int GetCharIndex(string text, int position)
		{
			return this.ToCharIndex(text, position, false);
		}
		
		public virtual void ResetTabStops()
		{
			int[] defaultStops = new int[] { EditorConstants.dc };
			this.SetTabStops(defaultStops);
		}
		
		public virtual void ClearExpandTabs()
		{
			this.SetExpandTabs(false);
		}
		
		public int[] GetTabStops()
		{
			return this.tabStops;
		}
		
		/// <summary>
		/// Copies the array so later changes by the caller have no effect, and clears the cache
		/// because every cached column came from the old stops. Stops that do not rise are reported
		/// through ErrorReporter.a but still stored.
		/// </summary>
		public void SetTabStops(int[] stops)
		{
			this.tabStops = new int[stops.Length];
			Array.Copy(stops, this.tabStops, stops.Length);
			this.tabColumns.Clear();
			int previous = 0;
			foreach (int stop in this.tabStops)
			{
				if (stop <= previous)
				{
					ErrorReporter.a(new Exception(string.Format(CommonLabels.l, stops)));
				}
				previous = stop;
			}
		}
		
		public bool GetExpandTabs()
		{
			return this.expandTabs;
		}
		
		public void SetExpandTabs(bool value)
		{
			this.expandTabs = value;
		}
		
		/// <summary>
		/// Synchronized locks on this instance, so concurrent adds and removes of the delegate do
		/// not interleave.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void AddChangedHandler(EventHandler handler)
		{
			this.changed = (EventHandler)Delegate.Combine(this.changed, handler);
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void RemoveChangedHandler(EventHandler handler)
		{
			this.changed = (EventHandler)Delegate.Remove(this.changed, handler);
		}
		
		/// <summary>
		/// Batches the rows so listeners get one notification; rows are not trimmed and the
		/// editor's BeginEdit is not called.
		/// </summary>
		public void LoadLines(LineCollection source)
		{
			this.BeginUpdate();
			try
			{
				this.ClearLines();
				foreach (string text in source)
				{
					this.AppendLine(text);
				}
			}
			finally
			{
				this.EndUpdate();
			}
		}
		
		/// <summary>
		/// While a batch is open, nothing fires and the range keeps accumulating; otherwise the
		/// range resets after firing, even with no handler attached.
		/// </summary>
		protected void RaiseChanged()
		{
			if (this.updateCount == 0)
			{
				if (this.changed != null)
				{
					this.changed(this, EventArgs.Empty);
				}
				this.dirtyFrom = -1;
				this.dirtyTo = -1;
			}
		}
		
		/// <summary>
		/// Only the outermost call resets the range, so a batch reports just its own changes. Calls
		/// must be paired with EndUpdate: an extra EndUpdate takes the depth below zero, and
		/// RaiseChanged stays silent until it is back at zero.
		/// </summary>
		public int BeginUpdate()
		{
            if (this.updateCount == 0)
			{
				this.dirtyFrom = -1;
				this.dirtyTo = -1;
			}
			return ++this.updateCount;
		}
		
		public int EndUpdate()
		{
			this.updateCount--;
			this.RaiseChanged();
			return this.updateCount;
		}
		
		/// <summary>
		/// Removal works because a delegate made from the same listener and method compares equal
		/// to the one added.
		/// </summary>
		public void AddChangeListener(IEditorListener listener)
        {
            this.changed += new EventHandler(listener.HandleDocumentEvent);
		}
		
		public void RemoveChangeListener(IEditorListener listener)
		{
            this.changed -= new EventHandler(listener.HandleDocumentEvent);
		}
		
		public void NotifyChanged()
		{
			this.RaiseChanged();
		}
		
		public int GetUpdateDepth()
		{
			return this.updateCount;
		}
		
		public int GetDirtyFrom()
		{
			return this.dirtyFrom;
		}
		
		/// <summary>
		/// Sets the value directly, with no notification.
		/// </summary>
		public void SetDirtyFrom(int value)
		{
			this.dirtyFrom = value;
		}
		
		public int GetDirtyTo()
		{
			return this.dirtyTo;
		}
		
		public void SetDirtyTo(int value)
		{
			this.dirtyTo = value;
		}
		
		/// <summary>
		/// Codes 0 to 32, control characters and space, come first, then the given characters.
		/// Example: ".," gives an array of 35 characters.
		/// </summary>
		private void InitDelimiters(char[] chars)
		{
			this.delimiters = new char[((chars != null) ? chars.Length : 0) + 32 + 1];
			for (int i = 0; i <= 32; i++)
			{
				this.delimiters[i] = (char)i;
			}
			if (chars != null)
			{
				for (int i = 0; i < chars.Length; i++)
				{
					this.delimiters[32 + i + 1] = chars[i];
				}
			}
			this.BuildDelimiterTable();
		}
		
		/// <summary>
		/// Rebuilds the lookup from the array; duplicate characters collapse to one key.
		/// </summary>
		private void BuildDelimiterTable()
		{
			this.delimiterSet.Clear();
			char[] array = this.delimiters;
			for (int i = 0; i < array.Length; i++)
			{
				char c = array[i];
				this.delimiterSet[c] = c;
			}
		}
		
		/// <summary>
		/// Returns an inclusive span, so end is the last character. A position equal to the length
		/// is moved to the last character. A delimiter there yields its run of delimiters;
		/// otherwise the run of non-delimiters. Example: "foo bar" at 5 gives start 4, end 6. Empty
		/// text or a position past the length returns false with both at 0.
		/// </summary>
		protected internal bool FindWordBounds(string text, int position, out int start, out int end, Hashtable extraDelimiters)
		{
			int length = text.Length;
			start = 0;
			end = 0;
			if (text != string.Empty && position <= length)
			{
				if (position == length)
				{
					position--;
				}
				if (this.IsDelimiterAt(text, position, extraDelimiters))
				{
					start = position;
					while (start > 0 && this.IsDelimiterAt(text, start - 1, extraDelimiters))
					{
						start--;
					}
					end = position;
					while (end < length - 1 && this.IsDelimiterAt(text, end + 1, extraDelimiters))
					{
						end++;
					}
				}
				else
				{
					start = position;
					while (start > 0 && !this.IsDelimiterAt(text, start - 1, extraDelimiters))
					{
						start--;
					}
					end = position;
					while (end < length - 1 && !this.IsDelimiterAt(text, end + 1, extraDelimiters))
					{
						end++;
					}
				}
				return true;
			}
			return false;
		}
		
		protected internal bool IsDelimiterAt(string text, int index, Hashtable extraDelimiters)
		{
			char c = text[index];
			return this.delimiterSet.ContainsKey(c) || (extraDelimiters != null && extraDelimiters.ContainsKey(c));
		}
		
		public static bool IsDelimiterAt(Hashtable delimiters, string text, int index)
		{
			return delimiters.ContainsKey(text[index]);
		}
		
		public bool IsDelimiterAt(string text, int index)
		{
			return this.delimiterSet.ContainsKey(text[index]);
		}
		
		public bool IsDelimiterAtLine(int line, int index)
		{
			return this.IsDelimiterAt(this.GetLine(line), index);
		}
		
		public bool IsDelimiter(char c)
		{
			return this.delimiterSet.ContainsKey(c);
		}
		
		public bool FindWordBounds(string text, int position, out int start, out int end)
		{
			return this.FindWordBounds(text, position, out start, out end, null);
		}
		
		public bool FindWordBounds(int line, int position, out int start, out int end)
		{
			return this.FindWordBounds(this.GetLine(line), position, out start, out end);
		}
		
		/// <summary>
		/// end is inclusive, hence the +1; a missing row reads as empty and gives an empty string.
		/// </summary>
		public string GetWordAt(int column, int line)
		{
			string text = this.GetLine(line);
			int start;
			int end;
			if (this.FindWordBounds(text, column, out start, out end))
			{
				return text.Substring(start, end - start + 1);
			}
			return string.Empty;
		}
		
		public string GetWordAt(Point position)
		{
			return this.GetWordAt(position.X, position.Y);
		}
		
		public void ResetDelimiters()
		{
			this.SetDelimiters(EditorConstants.bq.ToCharArray());
		}
		
		public char[] GetDelimiters()
		{
			return this.delimiters;
		}
		
		/// <summary>
		/// Replaces the set exactly, without codes 0 to 32, so after ResetDelimiters only the
		/// characters of EditorConstants.bq are delimiters, whereas the constructor and
		/// SetDelimiterText also add codes 0 to 32.
		/// </summary>
		public void SetDelimiters(char[] chars)
		{
			this.delimiters = new char[chars.Length];
			Array.Copy(chars, this.delimiters, chars.Length);
			this.BuildDelimiterTable();
		}
		
		/// <summary>
		/// Skips characters up to space; SetDelimiterText adds codes 0 to 32 back, so the text
		/// round-trips.
		/// </summary>
		public string GetDelimiterText()
		{
			string text = string.Empty;
			char[] array = this.GetDelimiters();
			for (int i = 0; i < array.Length; i++)
			{
				char c = array[i];
				if (c > ' ')
				{
					text = text + c;
				}
			}
			return text;
		}
		
		public void SetDelimiterText(string text)
		{
			this.InitDelimiters(text.ToCharArray());
		}
		
		public Hashtable GetDelimiterSet()
		{
			return this.delimiterSet;
		}
		
		public object CreateSnapshot()
		{
			return new ed(this);
		}
		
		/// <summary>
		/// Expects an object made by CreateSnapshot, cast back to ed and applied to this buffer.
		/// </summary>
		public void RestoreSnapshot(object snapshot)
		{
			((ed)snapshot).a(this);
		}
	}
}
