/*
 * Holds an editor's text as a list of line objects and provides line editing, loading and saving,
 * search, tab-stop arithmetic and word-separator lookups over it. Each mutation widens a pending
 * dirty line range and calls RaiseChanged. RaiseChanged notifies the changed handlers and resets
 * the range unless a BeginUpdate/EndUpdate pair is open, so a bulk operation produces one
 * notification covering every touched line. When an owning host is given, line creation, edit
 * grouping, undo clearing and output highlighting go through it; without one the buffer works
 * alone with plain Line objects. Tab expansion and all column conversions derive from NextTabStop,
 * which caches a stop per column until the tab stops change.
 */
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
namespace VelneNo.Editor
{
	[DefaultMember("Item")]
	internal partial class IEditorSettings : ITextBuffer, ISearchTarget, ICollection, IEnumerable, HighlightedPair, ICaretTracker, IClipboardTarget, IEditorDocument, IStepper, IEditorView2, ISelectionHost, ISettingsHost, ISerializable
	{
		/// <summary>
		/// Attaches an owning host; the chained parameterless constructor runs first, so the lists
		/// and separators exist before host is set.
		/// </summary>
		public IEditorSettings(SourceEditor owner) : this()
		{
			this.host = owner;
		}

		/// <summary>
		/// Creates empty line storage and the tab-stop cache, then builds the separator set from
		/// characters 0 through 32 plus the default punctuation characters.
		/// </summary>
		public IEditorSettings()
		{
			this.lines = new ArrayList();
			this.tabStopCache = new ArrayList();
			this.builder = new StringBuilder();
			this.separatorSet = new Hashtable();
			this.InitSeparators(Defaults.PunctuationChars.ToCharArray());
		}

		~IEditorSettings()
		{
			this.separatorSet.Clear();
		}

		/// <summary>
		/// Every line this class stores is made here: the host, when present, supplies the line
		/// object; otherwise a plain Line is built from the text.
		/// </summary>
		public virtual LineContent CreateLine(string text)
		{
			bool flag = this.host != null;
			LineContent result;
			if (flag)
			{
				result = this.host.CreateLine(text);
			}
			else
			{
				result = new Line(text);
			}
			return result;
		}

		/// <summary>
		/// Cuts the slice of a per-character color string that lines up with one line and widens
		/// each char to a short. Returns null when start is at or past the end; a slice running
		/// past the end is shortened, so a 5-character string with start 3 and length 4 yields the
		/// last 2 values.
		/// </summary>
		private short[] ExtractColors(string colors, int start, int length)
		{
			bool flag = start < colors.Length;
			short[] result;
			if (flag)
			{
				bool flag2 = start + length < colors.Length;
				if (flag2)
				{
					colors = colors.Substring(start, length);
				}
				else
				{
					colors = colors.Substring(start);
				}
				short[] array = new short[colors.Length];
				for (int i = 0; i < colors.Length; i++)
				{
					array[i] = (short)colors[i];
				}
				result = array;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Colors reach the line through px only when there is exactly one value per character;
		/// otherwise the line is added without them. Marks just the new line dirty and returns its
		/// index.
		/// </summary>
		protected virtual int AddLine(string text, short[] colors)
		{
			LineContent line = this.CreateLine(text);
			bool flag = colors != null && colors.Length == text.Length;
			if (flag)
			{
				line.px(colors);
			}
			int num = this.lines.Add(line);
			this.MarkLineDirty(num);
			return num;
		}

		/// <summary>
		/// Appends a line without colors, marks only that line dirty and returns its index.
		/// </summary>
		public int AddText(string text)
		{
			int num = this.lines.Add(this.CreateLine(text));
			this.MarkDirty(num, num);
			return num;
		}

		/// <summary>
		/// Marks 0 to int.MaxValue dirty, so listeners treat every line as changed.
		/// </summary>
		public void ClearLines()
		{
			this.lines.Clear();
			this.MarkDirty(0, int.MaxValue);
		}

		/// <summary>
		/// Exact, case-sensitive comparison against each line's pu() string; stops at the first
		/// hit.
		/// </summary>
		public bool ContainsLine(string text)
		{
			foreach (Line line in this.lines)
			{
				bool flag = line.pu().Equals(text);
				if (flag)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Index of the first line whose pu() string equals text exactly, or -1 when none does.
		/// </summary>
		public int IndexOfLine(string text)
		{
			for (int i = 0; i < this.Count; i++)
			{
				bool flag = ((Line)this.lines[i]).pu().Equals(text);
				if (flag)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Marks from index to the end dirty because every later line shifts down by one. An index
		/// outside 0..Count makes ArrayList.Insert throw.
		/// </summary>
		public void InsertLine(int index, string text)
		{
			this.lines.Insert(index, this.CreateLine(text));
			this.MarkDirty(index, 2147483647);
		}

		public void RemoveLine(string text)
		{
			int num = this.IndexOfLine(text);
			bool flag = num >= 0;
			if (flag)
			{
				this.RemoveLineAt(num);
			}
		}

		/// <summary>
		/// Out-of-range indices are ignored. After removal, the line that moved up into index has
		/// bit 0 of its flags cleared by the 254 mask, and everything from index on is marked dirty
		/// since later lines shift up.
		/// </summary>
		public void RemoveLineAt(int index)
		{
			bool flag = index >= 0 && index < this.Count;
			if (flag)
			{
				this.lines.RemoveAt(index);
				bool flag2 = index < this.Count;
				if (flag2)
				{
					Line line = (Line)this.lines[index];
					line.pz((LineFlags)((int)line.py() & 254));
				}
				this.MarkDirty(index, 2147483647);
			}
		}

		/// <summary>
		/// An out-of-range index gets a new empty line from CreateLine that is not stored, so
		/// callers always receive an object, but edits to it never reach the buffer.
		/// </summary>
		public LineContent GetLine(int index)
		{
			bool flag = index < 0 || index >= this.Count;
			LineContent result;
			if (flag)
			{
				result = this.CreateLine(string.Empty);
			}
			else
			{
				result = (LineContent)this.lines[index];
			}
			return result;
		}

		/// <summary>
		/// Returns 0 for an out-of-range index instead of throwing.
		/// </summary>
		public int LineLength(int index)
		{
			bool flag = index < 0 || index >= this.Count;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				result = ((Line)this.lines[index]).pu().Length;
			}
			return result;
		}

		/// <summary>
		/// Widens the pending dirty range; a dirtyStart of -1 means no range is open, so first is
		/// taken as is. Inside an update, MarkDirty(5, 5) then MarkDirty(2, 3) leaves the range at
		/// 2..5. RaiseChanged then notifies at once unless an update is open.
		/// </summary>
		public void MarkDirty(int first, int last)
		{
			bool flag = this.dirtyStart == -1;
			if (flag)
			{
				this.dirtyStart = first;
			}
			else
			{
				this.dirtyStart = Math.Min(this.dirtyStart, first);
			}
			this.dirtyEnd = Math.Max(this.dirtyEnd, last);
			this.RaiseChanged();
		}

		public void MarkLineDirty(int index)
		{
			this.MarkDirty(index, index);
		}

		/// <summary>
		/// Builds a new list of each line's pu() string in order; later edits to the buffer do not
		/// change it.
		/// </summary>
		public IList ToList()
		{
			ArrayList arrayList = new ArrayList(this.Count);
			foreach (Line line in this.lines)
			{
				arrayList.Add(line.pu());
			}
			return arrayList;
		}

		public string[] ToArray()
		{
			string[] array = new string[this.Count];
			for (int i = 0; i < this.Count; i++)
			{
				array[i] = this.GetLineText(i);
			}
			return array;
		}

		public char CharAtPoint(Point position)
		{
			return this.CharAt(position.X, position.Y);
		}

		/// <summary>
		/// Any column or line outside the text yields the NUL character rather than throwing, since
		/// GetLine returns an empty line for a bad line index.
		/// </summary>
		public char CharAt(int column, int lineIndex)
		{
			LineContent line = this.GetLine(lineIndex);
			bool flag = line != null && column >= 0 && column < line.pu().Length;
			char result;
			if (flag)
			{
				result = line.pu()[column];
			}
			else
			{
				result = '\0';
			}
			return result;
		}

		/// <summary>
		/// Y must be a valid line index, as the ArrayList indexer throws otherwise. Returns the
		/// stored color value minus one, so a stored 3 gives 2; -1 comes back when the line has no
		/// color array or X is outside it.
		/// </summary>
		public int CodeAt(Point position)
		{
			short[] array = ((Line)this.lines[position.Y]).pw();
			int result;
			if (array == null || position.X < 0 || position.X >= array.Length)
			{
				result = -1;
			}
			else
			{
				result = (int)(array[position.X] - 1);
			}
			return result;
		}

		/// <summary>
		/// An empty char array makes TrimEnd strip trailing white space. Applied only while
		/// trimTrailing is set; SetText and ReadFrom pass every incoming line through it.
		/// </summary>
		public string TrimLine(string text)
		{
			bool flag = this.trimTrailing;
			string result;
			if (flag)
			{
				result = text.TrimEnd(new char[0]);
			}
			else
			{
				result = text;
			}
			return result;
		}

		/// <summary>
		/// Both conversions use this buffer's newLine, so each line break counts newLine.Length
		/// characters.
		/// </summary>
		public int PointToOffset(Point position)
		{
			return IEditorSettings.PositionToOffset(this, position, this.newLine);
		}

		public Point OffsetToPoint(int offset)
		{
			return IEditorSettings.OffsetToPosition(this, offset, this.newLine);
		}

		/// <summary>
		/// Replaces all content inside one host edit and one update, so listeners get a single
		/// notification. With colors, the color string is indexed by character offset in text, so
		/// the running offset num must step over line breaks exactly.
		/// </summary>
		public void SetText(string text, string colors)
		{
			bool flag = this.host != null;
			if (flag)
			{
				this.host.BeginEdit(EditAction.h);
			}
			this.BeginUpdate();
			try
			{
				this.ClearLines();
				bool flag2 = text != null && text != string.Empty;
				if (flag2)
				{
					StringReader stringReader = new StringReader(text);
					int num = 0;
					for (;;)
					{
						string line = stringReader.ReadLine();
						bool flag3 = line == null;
						if (flag3)
						{
							break;
						}
						bool flag4 = colors != null;
						if (flag4)
						{
							string trimmed = this.TrimLine(line);
							this.AddLine(trimmed, this.ExtractColors(colors, num, trimmed.Length));
							// num advances over the untrimmed line, then over one break: CR LF
							// counts 2, a lone CR or LF counts 1. For text ab, CR, LF, cd the
							// second line's colors start at offset 4.
							num += line.Length;
							bool flag5 = num < text.Length - 1 && text[num] == '\r' && text[num + 1] == '\n';
							if (flag5)
							{
								num += 2;
							}
							else
							{
								bool flag6 = num < text.Length && (text[num] == '\r' || text[num] == '\n');
								if (flag6)
								{
									num++;
								}
							}
						}
						else
						{
							this.AddText(this.TrimLine(line));
						}
					}
					// ReadLine gives no empty line after a final break, so one is added here; ab
					// followed by LF becomes the lines ab and an empty line, which GetText turns
					// back into ab plus newLine.
					char c = text[text.Length - 1];
					bool flag7 = c == '\r' || c == '\n';
					if (flag7)
					{
						this.AddText(string.Empty);
					}
				}
				bool flag8 = this.host != null;
				if (flag8)
				{
					// ORs EditEventKind.c into the host's edit state; when colors were given, the
					// host is cast to SourceEditor for the e call, so it must be one.
					this.host.SetEditState(this.host.GetEditState() | EditEventKind.c);
					bool flag9 = colors != null;
					if (flag9)
					{
						((SourceEditor)this.host).e(this.Count);
					}
				}
				this.MarkDirty(0, 2147483647);
			}
			finally
			{
				// EndUpdate and EndEdit run even if loading throws, keeping the update depth and
				// the host's edit grouping balanced.
				this.EndUpdate();
				bool flag10 = this.host != null;
				if (flag10)
				{
					this.host.EndEdit();
				}
			}
		}

		/// <summary>
		/// Joins lines with newLine and removes the break after the last line: lines a and b with
		/// CR LF give a, CR, LF, b. An empty buffer gives an empty string.
		/// </summary>
		[SpecialName]
		public string GetText()
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (Line line in this.lines)
			{
				stringBuilder.Append(line.pu() + this.newLine);
			}
			bool flag = this.lines.Count > 0 && !string.IsNullOrEmpty(this.newLine);
			if (flag)
			{
				stringBuilder.Remove(stringBuilder.Length - this.newLine.Length, this.newLine.Length);
			}
			return stringBuilder.ToString();
		}

		[SpecialName]
		public void AssignText(string text)
		{
			this.SetText(text, null);
		}

		/// <summary>
		/// formatHost, when set, takes precedence over the host's highlight service in
		/// WriteToWriter.
		/// </summary>
		[SpecialName]
		protected internal EditorHost2 GetFormatHost()
		{
			return this.formatHost;
		}

		[SpecialName]
		protected internal void SetFormatHost(EditorHost2 value)
		{
			this.formatHost = value;
		}

		[SpecialName]
		public bool GetTrimTrailing()
		{
			return this.trimTrailing;
		}

		[SpecialName]
		public void SetTrimTrailing(bool value)
		{
			this.trimTrailing = value;
		}

		[SpecialName]
		public IEditorHost GetHost()
		{
			return this.host;
		}

		/// <summary>
		/// An out-of-range index gives an empty string instead of throwing.
		/// </summary>
		[SpecialName]
		public string GetLineText(int index)
		{
			bool flag = index < 0 || index >= this.Count;
			string result;
			if (flag)
			{
				result = string.Empty;
			}
			else
			{
				result = ((Line)this.lines[index]).pu();
			}
			return result;
		}

		/// <summary>
		/// Updates the line object in place through pv, clears bit 0 of its flags and marks only
		/// that line dirty; out-of-range indices are ignored.
		/// </summary>
		[SpecialName]
		public void ReplaceLine(int index, string text)
		{
			bool flag = index >= 0 && index < this.lines.Count;
			if (flag)
			{
				Line line = (Line)this.lines[index];
				line.pv(text);
				line.pz((LineFlags)((int)line.py() & 254));
				this.MarkLineDirty(index);
			}
		}

		/// <summary>
		/// Enumerates the stored line objects, not their strings as ToList does.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return this.lines.GetEnumerator();
		}

		[SpecialName]
		public bool IsReadOnly()
		{
			return false;
		}

		[SpecialName]
		public bool IsModified()
		{
			return false;
		}

		/// <summary>
		/// CurrentItem, MoveNextItem and ResetEnumerator share one cursor, enumIndex, which starts
		/// at -1, so MoveNextItem must be called before the first CurrentItem. The cursor belongs
		/// to the instance, so two walks at once move each other. Outside the lines the result is
		/// null.
		/// </summary>
		[SpecialName]
		public object CurrentItem()
		{
			bool flag = this.enumIndex >= 0 && this.enumIndex < this.Count;
			object result;
			if (flag)
			{
				result = ((Line)this.lines[this.enumIndex]).pu();
			}
			else
			{
				result = null;
			}
			return result;
		}

		public bool MoveNextItem()
		{
			this.enumIndex++;
			return this.enumIndex < this.Count;
		}

		public void ResetEnumerator()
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

		public void CopyTo(Array array, int index)
		{
			this.lines.CopyTo(array, index);
		}

		/// <summary>
		/// Tests whether start..start+length is a whole word: wordStart grows left and wordEnd
		/// grows right over non-separator characters, and the result is true only when neither end
		/// moved. The left end stays when the character at start is a separator; the right end
		/// stays when the last matched character is a separator before the final position. With
		/// space as separator, the span at 4 of length 3 in cat catalog grows wordEnd to 11, so
		/// false, and wordEnd tells forward search where to resume.
		/// </summary>
		private static bool IsWholeWord(Hashtable separators, string text, int start, int length, ref int wordStart, ref int wordEnd)
		{
			wordStart = start;
			wordEnd = start + length;
			int textLength = text.Length;
			bool flag = wordStart > 0 && IEditorSettings.IsSeparatorAt(separators, text, wordStart);
			if (!flag)
			{
				while (wordStart > 0 && !IEditorSettings.IsSeparatorAt(separators, text, wordStart - 1))
				{
					wordStart--;
				}
			}
			flag = (wordEnd < textLength - 1 && wordEnd > 0 && IEditorSettings.IsSeparatorAt(separators, text, wordEnd - 1));
			if (!flag)
			{
				while (wordEnd < textLength && !IEditorSettings.IsSeparatorAt(separators, text, wordEnd))
				{
					wordEnd++;
				}
			}
			bool result;
			if (wordStart == start)
			{
				result = (length == wordEnd - wordStart);
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Sums each earlier line's length plus the newline length, with lines at or past Count
		/// counting as empty, then adds X clamped to the line's length. With lines abc and de and a
		/// 2-character newline, point (1, 1) gives 3 + 2 + 1 = 6.
		/// </summary>
		public static int PositionToOffset(ISearchTarget target, Point position, string newLine)
		{
			int num = 0;
			int length = newLine.Length;
			int count = target.Count;
			for (int i = 0; i < position.Y; i++)
			{
				num += ((i < count) ? target.GetLineText(i).Length : 0) + length;
			}
			bool flag = position.Y < count;
			if (flag)
			{
				num += Math.Min(position.X, target.GetLineText(position.Y).Length);
			}
			return num;
		}

		/// <summary>
		/// Walks line by line, subtracting length plus newline until the rest fits. Offset 6 on
		/// lines abc and de maps back to (1, 1); an offset equal to a line's length stays at that
		/// line's end, one inside a line break lands at column 0 of the next line, and zero or
		/// negative gives (0, 0).
		/// </summary>
		public static Point OffsetToPosition(ISearchTarget target, int offset, string newLine)
		{
			Point result = new Point(0, 0);
			int length = newLine.Length;
			int count = target.Count;
			while (offset > 0)
			{
				int num = (result.Y < count) ? target.GetLineText(result.Y).Length : 0;
				bool flag = offset <= num;
				if (flag)
				{
					result.X = offset;
					break;
				}
				result.Y++;
				offset -= num + length;
			}
			return result;
		}

		/// <summary>
		/// Searches from position for a plain pattern or, when regex is given, for the regex,
		/// moving position to the match start and setting length on success. Option bit e selects
		/// the backward branch and bit c demands a whole word. Plain searches ignore case when bit
		/// b is clear by upper-casing pattern and line; a regex's own options govern its case. A
		/// null or empty pattern fails even when a regex is given.
		/// </summary>
		public static bool FindNextMatch(ISearchTarget target, Hashtable separators, string pattern, LineEndingKind options, Regex regex, ref Point position, out int length, out Match match)
		{
			match = null;
			length = ((pattern != null) ? pattern.Length : 0);
			bool flag = pattern == null || pattern == string.Empty;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				bool flag2 = (options & LineEndingKind.b) == 0 && regex == null;
				if (flag2)
				{
					pattern = pattern.ToUpper();
				}
				string text = null;
				int wordStart = 0;
				int wordEnd = 0;
				bool flag3 = (options & LineEndingKind.e) != 0;
				if (flag3)
				{
					// A backward search takes the regex right to left, so that it matches before the
					// position and a rejected word is not found again.
					if (regex != null && (regex.Options & RegexOptions.RightToLeft) == RegexOptions.None)
					{
						regex = new Regex(regex.ToString(), regex.Options | RegexOptions.RightToLeft);
					}
					// A Multiline regex scans the whole GetText string once from the position's
					// offset, converting offsets both ways; a zero-length match counts as no
					// match.
					bool flag4 = regex != null && (regex.Options & RegexOptions.Multiline) != RegexOptions.None;
					if (flag4)
					{
						int offset = IEditorSettings.PositionToOffset(target, position, target.GetNewLine());
						string allText = target.GetText();
						match = regex.Match(allText, Math.Min(offset, allText.Length));
						bool flag5 = match.Success && match.Length > 0;
						if (flag5)
						{
							length = match.Length;
							position = IEditorSettings.OffsetToPosition(target, match.Index, target.GetNewLine());
							return true;
						}
						return false;
					}
					else
					{
						// Line-by-line backward walk: Y is clamped to the last line and X marks
						// where to search before. A line is skipped when X is 0, except an empty
						// line tested with a regex.
						position.Y = Math.Min(position.Y, target.Count - 1);
						while (position.Y >= 0)
						{
							text = target.GetLineText(position.Y);
							bool flag6 = position.X > 0 || (text == string.Empty && position.X == 0 && regex != null);
							if (flag6)
							{
								bool flag7 = flag2;
								if (flag7)
								{
									text = text.ToUpper();
								}
								bool flag8 = regex != null;
								if (flag8)
								{
									match = ((text == string.Empty) ? regex.Match(text) : regex.Match(text, Math.Min(position.X, text.Length)));
									bool success = match.Success;
									if (success)
									{
										length = match.Length;
										position.X = match.Index;
									}
									else
									{
										position.X = -1;
									}
								}
								else
								{
									bool flag9 = text != string.Empty;
									if (flag9)
									{
										// Searches backward from column X - 1, clamped to the
										// line, for the last occurrence of the pattern.
										position.X = text.LastIndexOf(pattern, Math.Min(position.X - 1, text.Length - 1));
									}
									else
									{
										position.X = -1;
									}
								}
								bool flag10 = position.X >= 0;
								if (flag10)
								{
									// A match that is not a whole word sends X just before the
									// word's start and retries the same line; once X is 0 or less,
									// the walk moves to the previous line.
									bool flag11 = (options & LineEndingKind.c) != 0 && !IEditorSettings.IsWholeWord(separators, text, position.X, length, ref wordStart, ref wordEnd);
									if (flag11)
									{
										position.X = wordStart - 1;
										continue;
									}
								}
								bool flag12 = position.X >= 0;
								if (flag12)
								{
									return true;
								}
							}
							// Moving up a line starts its search from that line's end.
							position.Y--;
							bool flag13 = position.Y >= 0;
							if (flag13)
							{
								position.X = target.GetLineText(position.Y).Length;
							}
						}
					}
				}
				else
				{
					// Forward Multiline regex: one match over the whole text from the offset; an
					// offset at or past the end, or a zero-length match, fails.
					bool flag14 = regex != null && (regex.Options & RegexOptions.Multiline) != RegexOptions.None;
					if (flag14)
					{
						int offset2 = IEditorSettings.PositionToOffset(target, position, target.GetNewLine());
						string allText2 = target.GetText();
						bool flag15 = offset2 < allText2.Length;
						if (flag15)
						{
							match = regex.Match(allText2, offset2);
							bool flag16 = match.Success && match.Length > 0;
							if (flag16)
							{
								length = match.Length;
								position = IEditorSettings.OffsetToPosition(target, match.Index, target.GetNewLine());
								return true;
							}
						}
						return false;
					}
					// Forward walk: each line is searched from X; a line is skipped when X is at
					// or past its end, except an empty line tested with a regex, so patterns
					// matching empty input can hit it.
					while (position.Y < target.Count)
					{
						text = target.GetLineText(position.Y);
						bool flag17 = position.X < text.Length || (text == string.Empty && position.X == 0 && regex != null);
						if (flag17)
						{
							bool flag18 = flag2;
							if (flag18)
							{
								text = text.ToUpper();
							}
							// For an empty line this makes X -1, but that case uses the regex
							// overload without a start index.
							position.X = Math.Min(position.X, text.Length - 1);
							bool flag19 = regex != null;
							if (flag19)
							{
								match = ((text == string.Empty) ? regex.Match(text) : regex.Match(text, position.X));
								bool success2 = match.Success;
								if (success2)
								{
									length = match.Length;
									position.X = match.Index;
								}
								else
								{
									position.X = -1;
								}
							}
							else
							{
								bool flag20 = text != string.Empty;
								if (flag20)
								{
									position.X = text.IndexOf(pattern, position.X);
								}
								else
								{
									position.X = -1;
								}
							}
							bool flag21 = position.X >= 0;
							if (flag21)
							{
								bool flag22 = (options & LineEndingKind.c) != 0 && !IEditorSettings.IsWholeWord(separators, text, position.X, length, ref wordStart, ref wordEnd);
								if (flag22)
								{
									// After a rejected partial word the search resumes at the
									// word's end, or one further when the match already began
									// there, so the loop always advances; in the cat catalog case
									// it resumes at 11.
									position.X = ((position.X == wordEnd) ? (position.X + 1) : wordEnd);
									continue;
								}
							}
							bool flag23 = position.X >= 0;
							if (flag23)
							{
								return true;
							}
						}
						// Each following line is searched from column 0.
						position.Y++;
						position.X = 0;
					}
				}
				result = false;
			}
			return result;
		}

		public bool Find(string pattern, LineEndingKind options, Regex regex, ref Point position, out int length, out Match match)
		{
			return IEditorSettings.FindNextMatch(this, this.separatorSet, pattern, options, regex, ref position, out length, out match);
		}

		/// <summary>
		/// The Save variants all end in SaveFile; FileFormat.a is used when no format is given, and
		/// a null encoding leaves StreamWriter's default, UTF-8 without a byte-order mark.
		/// </summary>
		public bool Save(string fileName)
		{
			return this.SaveWithEncoding(fileName, null);
		}

		public bool SaveWithEncodingMode(string fileName, FileFormat format)
		{
			return this.SaveFile(fileName, format, null);
		}

		public bool SaveWithEncoding(string fileName, Encoding encoding)
		{
			return this.SaveFile(fileName, FileFormat.a, encoding);
		}

		/// <summary>
		/// Creates or truncates the file and writes through WriteToWriter. FinishSave runs only
		/// when writing completes; any exception goes to ErrorLog.a and makes the result false, so
		/// callers must check it.
		/// </summary>
		public bool SaveFile(string fileName, FileFormat format, Encoding encoding)
		{
			bool result = true;
			try
			{
				Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				try
				{
					StreamWriter streamWriter = (encoding != null) ? new StreamWriter(stream, encoding) : new StreamWriter(stream);
					try
					{
						this.WriteToWriter(streamWriter, format);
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
				this.FinishSave();
			}
			catch (Exception exception)
			{
				ErrorLog.a(exception);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Runs after a successful save: unless FontChoice.e is set in the host's edit flags, the
		/// undo and redo stacks are cleared; the overwrite flag is reset either way. Without a host
		/// nothing happens.
		/// </summary>
		public void FinishSave()
		{
			bool flag = this.host != null;
			if (flag)
			{
				bool flag2 = (this.host.GetEditFlags() & FontChoice.e) == 0;
				if (flag2)
				{
					this.host.ClearUndoStack();
					this.host.ClearRedoStack();
				}
				this.host.SetOverwriteFlag(false);
			}
		}

		public bool WriteTo(TextWriter writer)
		{
			return this.WriteToWriter(writer, FileFormat.a);
		}

		/// <summary>
		/// Output goes through a FormatTransfer built from formatHost if set, else the host's
		/// highlight service, else null, together with this buffer and the format; its result is
		/// returned.
		/// </summary>
		public bool WriteToWriter(TextWriter writer, FileFormat format)
		{
			FormatTransfer transfer = new FormatTransfer((this.formatHost != null) ? this.formatHost : ((this.host != null) ? this.host.GetHighlightService() : null), this, format);
			return transfer.WriteTo(writer);
		}

		public bool SaveToStream(Stream stream)
		{
			return this.SaveToStreamWithEncoding(stream, null);
		}

		public bool SaveToStreamWithEncoding(Stream stream, Encoding encoding)
		{
			return this.SaveToStreamFull(stream, FileFormat.a, encoding);
		}

		public bool SaveToStreamWithMode(Stream stream, FileFormat format)
		{
			return this.SaveToStreamFull(stream, format, null);
		}

		/// <summary>
		/// Closing the writer also closes the caller's stream, so the stream cannot be used after
		/// this returns.
		/// </summary>
		public bool SaveToStreamFull(Stream stream, FileFormat format, Encoding encoding)
		{
			TextWriter textWriter = (encoding != null) ? new StreamWriter(stream, encoding) : new StreamWriter(stream);
			bool result;
			try
			{
				result = this.WriteToWriter(textWriter, format);
			}
			finally
			{
				textWriter.Close();
			}
			return result;
		}

		/// <summary>
		/// True when the line break used for offsets and GetText is anything other than CR LF.
		/// </summary>
		public bool UsesCustomNewLine()
		{
			return this.newLine != "\r\n";
		}

		[SpecialName]
		public string GetNewLine()
		{
			return this.newLine;
		}

		/// <summary>
		/// Changes how offsets count and GetText writes line breaks; loading still splits on CR, LF
		/// or CR LF through ReadLine.
		/// </summary>
		[SpecialName]
		public void SetNewLine(string value)
		{
			this.newLine = value;
		}

		public bool Load(string fileName)
		{
			return this.LoadFile(fileName, null);
		}

		/// <summary>
		/// Opens the file for reading while letting others read and write it. Byte-order marks are
		/// checked first; the given encoding applies only when none is found, and a null one falls
		/// back to StreamReader's UTF-8 default. Failures go to ErrorLog.a and return false; if
		/// opening fails, the current content is untouched.
		/// </summary>
		public bool LoadFile(string fileName, Encoding encoding)
		{
			bool result = true;
			try
			{
				Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				try
				{
					StreamReader streamReader = (encoding != null) ? new StreamReader(stream, encoding, true) : new StreamReader(stream, true);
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
			catch (Exception exception)
			{
				ErrorLog.a(exception);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Unlike SetText, no colors are read and no empty line is added after a final break. Lines
		/// pass through TrimLine. Always returns true; reader errors propagate, while the finally
		/// block still balances EndUpdate and EndEdit.
		/// </summary>
		public bool ReadFrom(TextReader reader)
		{
			bool flag = this.host != null;
			if (flag)
			{
				this.host.BeginEdit(EditAction.h);
			}
			this.BeginUpdate();
			try
			{
				this.ClearLines();
				for (;;)
				{
					string text = reader.ReadLine();
					bool flag2 = text == null;
					if (flag2)
					{
						break;
					}
					this.AddText(this.TrimLine(text));
				}
				bool flag3 = this.host != null;
				if (flag3)
				{
					this.host.SetEditState(this.host.GetEditState() | EditEventKind.c);
				}
				this.MarkDirty(0, 2147483647);
			}
			finally
			{
				this.EndUpdate();
				bool flag4 = this.host != null;
				if (flag4)
				{
					this.host.EndEdit();
				}
			}
			return true;
		}

		public bool LoadStream(Stream stream)
		{
			return this.ReadStream(stream, null);
		}

		/// <summary>
		/// Closing the reader closes the caller's stream as well.
		/// </summary>
		public bool ReadStream(Stream stream, Encoding encoding)
		{
			TextReader textReader = (encoding != null) ? new StreamReader(stream, encoding) : new StreamReader(stream);
			bool result;
			try
			{
				result = this.ReadFrom(textReader);
			}
			finally
			{
				textReader.Close();
			}
			return result;
		}

		/// <summary>
		/// Returns the first tab stop strictly after column. Before the last configured stop, the
		/// first larger stop in the list is used; past it, stops repeat at the last gap, or at the
		/// single stop's value when only one is set. With stops 4 and 10, column 7 gives 10 and
		/// column 12 gives 16; with 4 alone, column 5 gives 8. No stops gives
		/// Defaults.DefaultTabSize.
		/// </summary>
		private int CalculateTabStop(int column)
		{
			int num = this.tabStops.Length;
			bool flag = num == 0;
			int result;
			if (flag)
			{
				result = Defaults.DefaultTabSize;
			}
			else
			{
				int delta = column - this.tabStops[num - 1];
				int step = 0;
				bool flag2 = delta >= 0;
				if (flag2)
				{
					bool flag3 = num == 1;
					if (flag3)
					{
						step = this.tabStops[0];
					}
					else
					{
						step = this.tabStops[num - 1] - this.tabStops[num - 2];
					}
					result = this.tabStops[num - 1] + (delta / step + 1) * step;
				}
				else
				{
					step = 0;
					while (column >= this.tabStops[step])
					{
						step++;
					}
					result = this.tabStops[step];
				}
			}
			return result;
		}

		/// <summary>
		/// Maps a display column, where each tab spans to the next stop, back to a character index.
		/// Each whole tab before the column removes padding - 1; a column inside a tab's padding
		/// maps onto the tab character, unless inside is true, which leaves it unshifted for that
		/// tab. With stop 4, in a, tab, b columns 1 to 3 map to 1 and column 4 maps to 2.
		/// </summary>
		protected internal int OffsetFromColumn(string text, int column, bool inside)
		{
			int num = 0;
			int padding = 0;
			int shift = 0;
			string[] array = text.Split(this.tabChars);
			for (int i = 0; i < array.Length - 1; i++)
			{
				int length = array[i].Length;
				padding = this.NextTabStop(num + length) - num - length;
				num += length + padding;
				bool flag = column < num;
				if (flag)
				{
					bool flag2 = num - column >= padding || inside;
					if (flag2)
					{
						break;
					}
					shift += padding - (num - column);
					break;
				}
				else
				{
					shift += padding - 1;
				}
			}
			return column - shift;
		}

		/// <summary>
		/// Builds whitespace covering width columns from column: all spaces when useSpaces is set,
		/// otherwise as many whole tabs as fit, then spaces. With stop 4, width 7 from column 2
		/// gives two tabs covering 6 columns, then one space.
		/// </summary>
		protected internal string TabPadding(int width, int column, bool useSpaces)
		{
			bool flag = useSpaces;
			string result;
			if (flag)
			{
				result = new string(' ', width);
			}
			else
			{
				int num = 0;
				int tabs = 0;
				while (num < width)
				{
					int step = this.NextTabStop(column) - column;
					bool flag2 = num + step > width;
					if (flag2)
					{
						break;
					}
					num += step;
					column += step;
					tabs++;
				}
				result = new string('\t', tabs) + new string(' ', width - num);
			}
			return result;
		}

		/// <summary>
		/// Replaces each tab with spaces up to the next stop, reusing the shared builder. Null,
		/// empty or tab-free text is left alone, colors included. colors must hold at least one
		/// value per original character when withColors is set.
		/// </summary>
		protected internal void ExpandTabs(ref string text, ref short[] colors, bool withColors)
		{
			bool flag = text == null || text == string.Empty || text.IndexOf('\t') < 0;
			if (!flag)
			{
				this.builder.Length = 0;
				int num = 0;
				int padding = 0;
				bool flag2 = true;
				string[] array = text.Split(this.tabChars);
				for (int i = 0; i < array.Length; i++)
				{
					string str = array[i];
					bool flag3 = flag2;
					if (flag3)
					{
						this.builder.Append(str);
						flag2 = false;
						num = str.Length;
					}
					else
					{
						padding = this.NextTabStop(num) - num;
						this.builder.Append(new string(' ', padding));
						this.builder.Append(str);
						num += str.Length + padding;
					}
				}
				text = this.builder.ToString();
				bool flag4 = withColors;
				if (flag4)
				{
					// source indexes the original colors and num the expanded text. For a, tab, b
					// with stop 4, the tab's color fills cells 1 to 3, Line.a gets cell 2 with
					// TokenKind.ControlChar, and b's color moves from 2 to 4.
					short[] array2 = new short[text.Length];
					num = 0;
					int source = 0;
					padding = 0;
					flag2 = true;
					string[] array3 = array;
					for (int i = 0; i < array3.Length; i++)
					{
						string part = array3[i];
						bool flag5 = flag2;
						if (flag5)
						{
							flag2 = false;
							num = part.Length;
							source = num;
							bool flag6 = num != 0;
							if (flag6)
							{
								Array.Copy(colors, 0, array2, 0, num);
							}
						}
						else
						{
							padding = this.NextTabStop(num) - num;
							for (int pos = num; pos < num + padding; pos++)
							{
								array2[pos] = colors[source];
							}
							Line.a(ref array2, num + padding / 2, 1, TokenKind.ControlChar, true);
							int length = part.Length;
							Array.Copy(colors, source + 1, array2, num + padding, length);
							num += length + padding;
							source += length + 1;
						}
					}
					colors = array2;
				}
			}
		}

		public string PaddingFor(int width, int column)
		{
			return this.TabPadding(width, column, this.expandTabs);
		}

		/// <summary>
		/// Fills tabStopCache up to column on demand and reads the stop from it, so the cache grows
		/// to column + 1 entries. int.MaxValue is returned unchanged, which keeps the fill loop
		/// from running that far; a negative column makes the cache read throw.
		/// </summary>
		public int NextTabStop(int column)
		{
			bool flag = column == 2147483647;
			int result;
			if (flag)
			{
				result = column;
			}
			else
			{
				for (int i = this.tabStopCache.Count; i <= column; i++)
				{
					this.tabStopCache.Add(this.CalculateTabStop(i));
				}
				result = (int)this.tabStopCache[column];
			}
			return result;
		}

		/// <summary>
		/// Returns the largest tab stop at or below column, or 0: it steps back while the cached
		/// next stop stays the same, then reads the next stop of the column it reached. With stop
		/// 4, column 6 gives 4, column 8 gives 8 and column 3 gives 0.
		/// </summary>
		public int PreviousTabStop(int column)
		{
			this.NextTabStop(column);
			int num = (int)this.tabStopCache[column];
			while (column > 0 && (int)this.tabStopCache[column] == num)
			{
				column--;
			}
			bool flag = num < 0 || column <= 0;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				result = (int)this.tabStopCache[column];
			}
			return result;
		}

		public string ExpandedText(string text)
		{
			short[] array = null;
			this.ExpandTabs(ref text, ref array, false);
			return text;
		}

		/// <summary>
		/// Converts a character index to a display column by expanding the text before it; an index
		/// past the end adds one column per missing character. For a, tab, b with stop 4, index 2
		/// gives 4 and index 5 gives 7. Negative indices come back unchanged.
		/// </summary>
		public int ExpandedColumn(string text, int column)
		{
			bool flag = column < 0;
			int result;
			if (flag)
			{
				result = column;
			}
			else
			{
				int num = column - text.Length;
				int expanded = this.ExpandedText(text.Substring(0, Math.Min(column, text.Length))).Length;
				bool flag2 = num > 0;
				if (flag2)
				{
					result = expanded + num;
				}
				else
				{
					result = expanded;
				}
			}
			return result;
		}

		/// <summary>
		/// Display column to character index, with columns inside a tab mapped onto the tab.
		/// </summary>
		public int ColumnAt(string text, int column)
		{
			return this.OffsetFromColumn(text, column, false);
		}

		/// <summary>
		/// Restores a single stop of Defaults.DefaultTabSize; SetTabStops also clears the cache.
		/// </summary>
		public virtual void ResetTabStops()
		{
			int[] array = new int[]
			{
				Defaults.DefaultTabSize
			};
			this.SetTabStops(array);
		}

		public virtual void ResetExpandTabs()
		{
			this.SetExpandTabs(false);
		}

		[SpecialName]
		public int[] GetTabStops()
		{
			return this.tabStops;
		}

		/// <summary>
		/// Stores a copy, so later changes to value do not reach this buffer, and clears
		/// tabStopCache because every cached stop depends on the list. Stops that are not strictly
		/// increasing are passed to ErrorLog.a but still kept.
		/// </summary>
		[SpecialName]
		public void SetTabStops(int[] value)
		{
			this.tabStops = new int[value.Length];
			Array.Copy(value, this.tabStops, value.Length);
			this.tabStopCache.Clear();
			int num = 0;
			foreach (int stop in this.tabStops)
			{
				bool flag = stop <= num;
				if (flag)
				{
					ErrorLog.a(new Exception(string.Format(CommonResources.l, value.ToString())));
				}
				num = stop;
			}
		}

		[SpecialName]
		public bool GetExpandTabs()
		{
			return this.expandTabs;
		}

		[SpecialName]
		public void SetExpandTabs(bool value)
		{
			this.expandTabs = value;
		}

		/// <summary>
		/// Handlers are added and removed under the instance lock.
		/// </summary>
		[SpecialName]
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void AddChanged(EventHandler handler)
		{
			this.changed = (EventHandler)Delegate.Combine(this.changed, handler);
		}

		[SpecialName]
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void RemoveChanged(EventHandler handler)
		{
			this.changed = (EventHandler)Delegate.Remove(this.changed, handler);
		}

		/// <summary>
		/// Copies the source's lines as given, without TrimLine or a host edit, inside one update
		/// so listeners see a single change.
		/// </summary>
		public void SetLines(ITextBuffer source)
		{
			this.BeginUpdate();
			try
			{
				this.ClearLines();
				foreach (string text in source.GetLines())
				{
					this.AddText(text);
				}
			}
			finally
			{
				this.EndUpdate();
			}
		}

		/// <summary>
		/// Notifies only when no update is open; handlers can read the dirty range during the call,
		/// and it is reset to -1 afterwards. Inside an update the range keeps growing until the
		/// outermost EndUpdate.
		/// </summary>
		protected void RaiseChanged()
		{
			bool flag = this.updateCount == 0;
			if (flag)
			{
				bool flag2 = this.changed != null;
				if (flag2)
				{
					this.changed(this, EventArgs.Empty);
				}
				this.dirtyStart = -1;
				this.dirtyEnd = -1;
			}
		}

		/// <summary>
		/// Nesting counter; only the outermost call starts a fresh dirty range, and each call needs
		/// a matching EndUpdate.
		/// </summary>
		public int BeginUpdate()
		{
			bool flag = this.updateCount == 0;
			if (flag)
			{
				this.dirtyStart = -1;
				this.dirtyEnd = -1;
			}
			this.updateCount++;
			return this.updateCount;
		}

		/// <summary>
		/// The notification fires when the count returns to 0 even if nothing was marked, in which
		/// case the range reads -1 to -1.
		/// </summary>
		public int EndUpdate()
		{
			this.updateCount--;
			this.RaiseChanged();
			return this.updateCount;
		}

		/// <summary>
		/// Removal builds a new delegate for the same listener method; delegate equality compares
		/// target and method, so it removes the one added here.
		/// </summary>
		public void AddListener(IChangeListener listener)
		{
			this.changed = (EventHandler)Delegate.Combine(this.changed, new EventHandler(listener.OnDocumentChanged));
		}

		public void RemoveListener(IChangeListener listener)
		{
			this.changed = (EventHandler)Delegate.Remove(this.changed, new EventHandler(listener.OnDocumentChanged));
		}

		public void Flush()
		{
			this.RaiseChanged();
		}

		[SpecialName]
		public int GetUpdateDepth()
		{
			return this.updateCount;
		}

		[SpecialName]
		public int GetDirtyStart()
		{
			return this.dirtyStart;
		}

		[SpecialName]
		public void SetDirtyStart(int value)
		{
			this.dirtyStart = value;
		}

		[SpecialName]
		public int GetDirtyEnd()
		{
			return this.dirtyEnd;
		}

		[SpecialName]
		public void SetDirtyEnd(int value)
		{
			this.dirtyEnd = value;
		}

		/// <summary>
		/// The separator array always starts with characters 0 through 32, covering control
		/// characters and space, followed by the given characters; the lookup set is then rebuilt.
		/// </summary>
		private void InitSeparators(char[] chars)
		{
			this.separators = new char[((chars != null) ? chars.Length : 0) + 32 + 1];
			for (int i = 0; i <= 32; i++)
			{
				this.separators[i] = (char)i;
			}
			bool flag = chars != null;
			if (flag)
			{
				for (int i = 0; i < chars.Length; i++)
				{
					this.separators[32 + i + 1] = chars[i];
				}
			}
			this.RebuildSeparatorSet();
		}

		/// <summary>
		/// The Hashtable serves as a set keyed by character; duplicates in the array collapse into
		/// one key.
		/// </summary>
		private void RebuildSeparatorSet()
		{
			this.separatorSet.Clear();
			foreach (char key in this.separators)
			{
				this.separatorSet[key] = key;
			}
		}

		/// <summary>
		/// Finds the run around position of characters in the same class, separator or not, as
		/// IsWordCharAt judges; end is inclusive. A position equal to the length moves back one, so
		/// a caret after the last character picks the last run. Empty text or a position past the
		/// end returns false with 0, 0. With dot as separator, position 5 in foo.bar gives 4 to 6.
		/// </summary>
		protected internal bool FindWordBounds(string text, int position, out int start, out int end, Hashtable extraSeparators)
		{
			int length = text.Length;
			start = 0;
			end = 0;
			bool flag = text != string.Empty && position <= length;
			bool result;
			if (flag)
			{
				bool flag2 = position == length;
				if (flag2)
				{
					position--;
				}
				bool flag3 = this.IsWordCharAt(text, position, extraSeparators);
				if (flag3)
				{
					start = position;
					while (start > 0 && this.IsWordCharAt(text, start - 1, extraSeparators))
					{
						start--;
					}
					end = position;
					while (end < length - 1 && this.IsWordCharAt(text, end + 1, extraSeparators))
					{
						end++;
					}
				}
				else
				{
					start = position;
					while (start > 0 && !this.IsWordCharAt(text, start - 1, extraSeparators))
					{
						start--;
					}
					end = position;
					while (end < length - 1 && !this.IsWordCharAt(text, end + 1, extraSeparators))
					{
						end++;
					}
				}
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// True when the character is in the separator set, or in extraSeparators when given;
		/// FindWordBounds only uses it to tell the two classes apart.
		/// </summary>
		protected internal bool IsWordCharAt(string text, int position, Hashtable extraSeparators)
		{
			char key = text[position];
			bool flag = !this.separatorSet.ContainsKey(key);
			bool result;
			if (flag)
			{
				bool flag2 = extraSeparators != null;
				if (flag2)
				{
					result = extraSeparators.ContainsKey(key);
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// position must lie within text, as the string indexer throws otherwise.
		/// </summary>
		public static bool IsSeparatorAt(Hashtable separators, string text, int position)
		{
			return separators.ContainsKey(text[position]);
		}

		/// <summary>
		/// True exactly when the character at position is in the separator set.
		/// </summary>
		public bool IsWordCharInText(string text, int position)
		{
			return this.separatorSet.ContainsKey(text[position]);
		}

		public bool IsWordCharInLine(int lineIndex, int position)
		{
			return this.IsWordCharInText(this.GetLineText(lineIndex), position);
		}

		public bool IsSeparator(char value)
		{
			return this.separatorSet.ContainsKey(value);
		}

		public bool GetWordBounds(string text, int position, out int start, out int end)
		{
			return this.FindWordBounds(text, position, out start, out end, null);
		}

		public bool GetWordBoundsInLine(int lineIndex, int position, out int start, out int end)
		{
			return this.GetWordBounds(this.GetLineText(lineIndex), position, out start, out end);
		}

		/// <summary>
		/// Returns the run found by GetWordBounds, which may be a run of separators; a column past
		/// the line's end gives an empty string.
		/// </summary>
		public string WordAt(int column, int lineIndex)
		{
			string text = this.GetLineText(lineIndex);
			int start;
			int end;
			bool flag = this.GetWordBounds(text, column, out start, out end);
			string result;
			if (flag)
			{
				result = text.Substring(start, end - start + 1);
			}
			else
			{
				result = string.Empty;
			}
			return result;
		}

		public string WordAtPoint(Point position)
		{
			return this.WordAt(position.X, position.Y);
		}

		/// <summary>
		/// Unlike InitSeparators, SetSeparators stores the punctuation characters alone, without
		/// characters 0 through 32.
		/// </summary>
		public void ResetSeparators()
		{
			this.SetSeparators(Defaults.PunctuationChars.ToCharArray());
		}

		[SpecialName]
		public char[] GetSeparators()
		{
			return this.separators;
		}

		[SpecialName]
		public void SetSeparators(char[] value)
		{
			this.separators = new char[value.Length];
			Array.Copy(value, this.separators, value.Length);
			this.RebuildSeparatorSet();
		}

		/// <summary>
		/// Lists the separators above space, dropping control characters and space itself.
		/// </summary>
		[SpecialName]
		public string GetNonBlankChars()
		{
			string text = string.Empty;
			foreach (char c in this.GetSeparators())
			{
				bool flag = c > ' ';
				if (flag)
				{
					text += c;
				}
			}
			return text;
		}

		/// <summary>
		/// Goes through InitSeparators, so characters 0 through 32 are placed ahead of the given
		/// ones.
		/// </summary>
		[SpecialName]
		public void SetSeparatorString(string value)
		{
			this.InitSeparators(value.ToCharArray());
		}

		[SpecialName]
		public Hashtable GetSeparatorSet()
		{
			return this.separatorSet;
		}

		/// <summary>
		/// A snapshot is an EditorOptionsProxy built from this buffer; RestoreSnapshot accepts only
		/// those, since any other object fails the cast.
		/// </summary>
		[SpecialName]
		public object CreateSnapshot()
		{
			return new EditorOptionsProxy(this);
		}

		[SpecialName]
		public void RestoreSnapshot(object snapshot)
		{
			((EditorOptionsProxy)snapshot).Attach(this);
		}

		/// <summary>
		/// Line objects made by CreateLine, one per line of text.
		/// </summary>
		private ArrayList lines;

		private IEditorHost host;

		private EditorHost2 formatHost;

		/// <summary>
		/// BeginUpdate nesting depth; notifications are held while it is above 0.
		/// </summary>
		private int updateCount;

		private bool trimTrailing;

		private int enumIndex = -1;

		/// <summary>
		/// Scratch buffer reused by every ExpandTabs call.
		/// </summary>
		private StringBuilder builder;

		/// <summary>
		/// Line break used for offsets and GetText; loading does not consult it.
		/// </summary>
		private string newLine = "\r\n";

		private int[] tabStops = new int[]
		{
			Defaults.DefaultTabSize
		};

		private char[] tabChars = new char[]
		{
			'\t'
		};

		/// <summary>
		/// Indexed by column, holding that column's next tab stop; cleared by SetTabStops.
		/// </summary>
		private ArrayList tabStopCache;

		private bool expandTabs;

		/// <summary>
		/// Start of the pending dirty range; -1 when nothing is pending.
		/// </summary>
		private int dirtyStart = -1;

		private int dirtyEnd = -1;

		private EventHandler changed;

		/// <summary>
		/// Separator characters in order; separatorSet mirrors them for lookup.
		/// </summary>
		private char[] separators;

		private Hashtable separatorSet;
	}
}
