/*
 * Scans text with character-dispatched rules layered on the text scanner. For each mode, a
 * CharRuleMap maps characters to rules, and ScanSpan and ScanStyles call the rule found for a
 * character; the rule moves position and returns a style. While suspended, both methods fall back
 * to the base class's ScanSpan and ScanStyles. A tree of highlight runs (document) is searched by
 * row, point or range through the nested comparers and drives the outline, indent and caret
 * methods. ProcessHit fills a CaretState through a lazily created formatter.
 */
#pragma warning disable 1591

namespace VelneNo.Syntax
{
	#region Using directives

	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Text;
	using System;
	using System.Collections;
	using VelneNo.Common;

	#endregion

	[ToolboxItem(false)]
	internal partial class RegexLexerBase : TextScanner, ISyntaxHighlighter, m, SyntaxDefinition, ICaretTracker
	{
		/// <summary>
		/// One CharRuleMap per mode, keyed by the boxed mode number and created on first use.
		/// </summary>
		private Hashtable ruleMaps;
		/// <summary>
		/// The map for the current Mode. OnModeChanged sets it, and Reset3 must refresh it after
		/// clearing ruleMaps or it would still point at a discarded map.
		/// </summary>
		private CharRuleMap currentRuleMap;
		/// <summary>
		/// When true, scanning is delegated to the base class; changing it raises a notification
		/// outside update batches.
		/// </summary>
		private bool suspended;
		private LexerColorScheme colorScheme;
		/// <summary>
		/// Tree of highlight runs that the lookup, outline, entry and indent methods walk from
		/// GetRoot.
		/// </summary>
		private INodeTracker document;
		/// <summary>
		/// Built on the first GetFormatter call and kept afterwards.
		/// </summary>
		private IListProvider formatter;

		/// <summary>
		/// Set to empty arrays in the constructor, never null, so the Has methods report false
		/// until a setter stores a non-empty array.
		/// </summary>
		private char[] prefixChars;
		private char[] suffixChars;
		private char[] operatorChars;
		private char[] wordChars;

		/// <summary>
		/// Comparers for tree lookups and sorting: by row, by point, by full range, and list
		/// members by name.
		/// </summary>
		protected IComparer rowComparer;
		protected IComparer pointComparer;
		protected IComparer rangeComparer;
		protected IComparer textComparer;
		private EventHandler contentChanged;

		/// <summary>
		/// Configures the entry returned by GetRules().Tokens().a3f(). Its name, font style and
		/// flag are always written, and a colour equal to Color.Empty leaves that colour as the
		/// entry had it. The shorter overloads pass Color.Empty, FontStyle.Regular or false for the
		/// arguments they omit.
		/// </summary>
		protected void ApplyStyle(string name, Color foreColor, Color backColor, FontStyle fontStyle, bool flag)
		{
			IEntry style = this.GetRules().Tokens().a3f();
			style.a1s(name);
			style.a10(fontStyle);
			if(foreColor != Color.Empty)
				style.a1w(foreColor);
			if(backColor != Color.Empty)
				style.a1y(backColor);
			style.a13(flag);
		}

		protected void ApplyStyle(string name, Color foreColor, FontStyle fontStyle, bool flag)
		{
			this.ApplyStyle(name, foreColor, Color.Empty, fontStyle, flag);
		}

		protected void ApplyStyle(string name, Color foreColor, FontStyle fontStyle)
		{
			this.ApplyStyle(name, foreColor, Color.Empty, fontStyle, false);
		}

		protected void ApplyStyle(string name, Color foreColor)
		{
			this.ApplyStyle(name, foreColor, Color.Empty, FontStyle.Regular, false);
		}

		protected virtual void SetCopyrightInfo()
		{
			this.GetRules().SetLineComment("Example Software Ltd.");
			this.GetRules().SetStringDelimiter("Copyright (c) 2004, 2005 Example Software Ltd.");
		}

		protected virtual void OnSchemeLoaded()
		{
		}

		protected virtual void OnRulesLoaded()
		{
		}

		/// <summary>
		/// The reset calls run virtual methods during construction, so overrides execute before a
		/// derived constructor body. Reset3 runs last, so rule registration sees the reset scheme
		/// and character sets.
		/// </summary>
		public RegexLexerBase()
		{
			this.ruleMaps = new System.Collections.Hashtable();
			this.document = new NodeTracker();
			this.rowComparer = new RowComparer();
			this.pointComparer = new PointComparer();
			this.textComparer = new TextComparer(this);
			this.rangeComparer = new RangeComparer();

			this.ResetColorScheme();
			this.ResetPrefixChars();
			this.ResetSuffixChars();
			this.ResetWordChars();
			this.ResetOperatorChars();

			this.Reset3();
		}

		/// <summary>
		/// Returns the mode's map, creating and storing an empty one when the mode has none yet.
		/// </summary>
		private CharRuleMap GetCharRuleMap(int mode)
		{
			RegexLexerBase.CharRuleMap map = (RegexLexerBase.CharRuleMap)ruleMaps[mode];
			if(map == null)
			{
				map = new RegexLexerBase.CharRuleMap();
				ruleMaps[mode] = map;
			}
			return map;
		}

		/// <summary>
		/// Returns '\0' once position is at or past the end of the line.
		/// </summary>
		protected char PeekChar()
		{
			if(this.position >= this.currentLine.Length)
				return '\0';
			return this.currentLine[this.position];
		}

		/// <summary>
		/// Consumes the current character unconditionally, then every following character up to and
		/// including the space code. position ends on the first character above space, or at the
		/// line end. Example: "a  b" from position 0 stops at 3.
		/// </summary>
		protected virtual void SkipWhitespace()
		{
			this.position++;
			int length = this.currentLine.Length;
			while(this.position < length)
			{
				char ch = this.currentLine[this.position];
				if((ch < '\0') || (ch > ' '))
				{
					break;
				}
				this.position++;
			}
		}

		/// <summary>
		/// Consumes the current character, then ASCII letters, digits and underscore; any other
		/// character, including non-ASCII letters, ends the identifier.
		/// </summary>
		protected virtual void SkipIdentifier()
		{
			this.position++;
			int length = this.currentLine.Length;
			while(this.position < length)
			{
				char ch = this.currentLine[this.position];
				if((ch < 'a' || ch > 'z') && (ch < 'A' || ch > 'Z') && (ch < '0' || ch > '9') && (ch != '_'))
				{
					break;
				}
				this.position++;
			}
		}

		/// <summary>
		/// Consumes the current character, then only ASCII digits 0 to 9.
		/// </summary>
		protected virtual void SkipDigits()
		{
			this.position++;
			int length = this.currentLine.Length;
			while(this.position < length)
			{
				char ch = this.currentLine[this.position];
				if((ch < '0') || (ch > '9'))
				{
					break;
				}
				this.position++;
			}
		}

		/// <summary>
		/// Clears every mode's rules, then runs the virtual hooks in which subclasses register
		/// rules.
		/// </summary>
		protected virtual void Reset3()
		{
			ruleMaps.Clear();
			this.SetCopyrightInfo();
			OnSchemeLoaded();
			OnRulesLoaded();
			// ruleMaps was just cleared, so currentRuleMap is refetched as a fresh map for the
			// current mode.
			this.OnModeChanged();
		}

		protected override void OnModeChanged()
		{
			this.currentRuleMap = this.GetCharRuleMap(this.Mode);
		}

		/// <summary>
		/// Rule used for any character in this mode that has no mapping of its own.
		/// </summary>
		protected void AddRule(int mode, b1 rule)
		{
			this.GetCharRuleMap(mode).SetDefaultRule(rule);
		}

		protected void AddRule(int mode, char[] chars, b1 rule)
		{
			this.GetCharRuleMap(mode).MapChars(chars, rule);
		}

		protected void AddRule(int mode, char ch, b1 rule)
		{
			this.AddRule(mode, new char[] { ch }, rule);
		}

		/// <summary>
		/// Maps an inclusive range: 'a' to 'c' fills an array of three characters. last must not be
		/// below first, or the array size would be negative.
		/// </summary>
		protected void AddRule(int mode, char first, char last, b1 rule)
		{
			char[] chars = new char[last - first + 1];
			for(char ch = first; ch <= last; ch++)
				chars[ch - first] = ch;
			this.AddRule(mode, chars, rule);
		}

		/// <summary>
		/// Hook applied only in ScanStyles to a rule's result; ScanSpan reports that result
		/// unmapped.
		/// </summary>
		protected virtual int MapState(int state)
		{
			return state;
		}

		/// <summary>
		/// Skips characters that have no rule, then runs the first rule found, with position and
		/// tokenStart at start; length is how far the rule moved position. Example: "  foo" with
		/// rules only on letters moves start from 0 to 2, and a rule ending at 5 gives length 3.
		/// </summary>
		public override int ScanSpan(int state, int line, string text, ref int start, ref int length, ref int style)
		{
			if(this.suspended)
				return base.ScanSpan(state, line, text, ref start, ref length, ref style);

			this.Mode = state;
			this.lineIndex = line;
			this.currentLine = text;
			int textLength = text.Length;

			b1 rule = null;
			while(start < textLength)
			{
				rule = this.currentRuleMap.GetRule(text[start]);
				if(rule != null)
				{
					break;
				}
				start++;
			}

			// When no character in the rest of the line has a rule, start ends at text.Length, and
			// length and style keep the values the caller passed.
			if(rule != null)
			{
				this.position = start;
				this.tokenStart = start;
				style = rule();
				length = this.position - start;
			}

			// Returns Mode, which the rule may have changed, as the state for the next span.
			return this.Mode;
		}

		/// <summary>
		/// Unruled characters get 0. Each rule's characters from index to the position it reached
		/// get MapState(result) + 1, so MapState returning -1 also yields 0.
		/// </summary>
		public override int ScanStyles(int state, int line, string text, ref short[] styles)
		{
			if(this.suspended)
				return base.ScanStyles(state, line, text, ref styles);

			this.Mode = state;
			this.lineIndex = line;
			this.currentLine = text;
			int textLength = text.Length;

			int index = 0;
			while(index < textLength)
			{
				b1 rule = this.currentRuleMap.GetRule(text[index]);
				if(rule == null)
				{
					styles[index] = 0;
					index++;
				}
				else
				{
					this.position = index;
					this.tokenStart = index;

					// Each rule must move position past index, otherwise index never advances.
					// Positions beyond the line end are clipped by Math.Min.
					int tokenStyle = this.MapState(rule());
					for(int i = index; i < Math.Min(this.position, textLength); i++)
						styles[i] = (byte)(tokenStyle + 1);
					index = this.position;
				}
			}

			this.OnStyleRequested(text, ref styles);

			return this.Mode;
		}

		protected virtual void EnsureEngine()
		{
			if (this.Lines == null)
				this.Lines = new LineList();
		}

		protected virtual void ReleaseEngine()
		{
			this.RaiseContentChanged();
		}

		public bool Validate(string fileName)
		{
			return this.ValidateText(fileName, null);
		}

		/// <summary>
		/// ReleaseEngine runs in finally, so contentChanged is raised whether the load succeeds,
		/// returns false or throws. The reader and stream overloads follow the same pattern.
		/// </summary>
		public bool ValidateText(string fileName, Encoding encoding)
		{
			this.EnsureEngine();
			try
			{
				return this.Lines.LoadFileWithEncoding(fileName, encoding);
			}
			finally
			{
				this.ReleaseEngine();
			}
		}

		public bool ValidateReader(TextReader reader)
		{
			this.EnsureEngine();
			try
			{
				return this.Lines.ReadFrom(reader);
			}
			finally
			{
				this.ReleaseEngine();
			}
		}

		public bool ValidateStream(Stream stream)
		{
			return this.ValidateStreamEncoded(stream, null);
		}

		public bool ValidateStreamEncoded(Stream stream, Encoding encoding)
		{
			this.EnsureEngine();
			try
			{
				return this.Lines.LoadStreamWithEncoding(stream, encoding);
			}
			finally
			{
				this.ReleaseEngine();
			}
		}

		/// <summary>
		/// Adds a SyntaxSegment for each run flagged Import2. It spans from bt() of its a95()
		/// range, or the SnippetStrings.u token's position when present, to bv(), and its caption
		/// is the SnippetStrings.r token's value or "...". The level rises only below flagged runs,
		/// so an Import2 run under two unflagged runs still gets level 0.
		/// </summary>
		protected virtual void CollectItems(IList items, HighlightRun run, int level)
		{
			if((run.bar() & NodeFlags.Import2) != 0)
			{
				Point start = run.a95().bt();

				Token token = run.a90(SnippetStrings.u);
				if(token != null)
					start = token.ba8();
				token = run.a90(SnippetStrings.r);

				items.Add(new SyntaxSegment(start, run.a95().bv(), level, token != null ? (string)token.ba6() : "..."));
				level++;
			}
			if(run.bao())
			{
				foreach(HighlightRun child in run.bal())
					this.CollectItems(items, child, level);
			}
		}

		/// <summary>
		/// Builds name/index pairs, sorts them without regard to case and searches for text. index
		/// is mapped back to the item's position in items. Empty text returns false with index -1.
		/// </summary>
		protected virtual bool FindItemIndex(string text, IListMembers items, out int index)
		{
			index = -1;
			if(text == string.Empty)
				return false;

			VelneNo.Common.GeometryHelper pairs = new VelneNo.Common.GeometryHelper();
			for(int i = 0; i < items.Count; i++)
				pairs.Add(new NameIndexPair(items.GetItemAt(i).a7b(), i));
			IgnoreCaseComparer comparer = new IgnoreCaseComparer();
			pairs.Sort(comparer);

			while(true)
			{
				if(comparer.TryFindIndex(pairs, text, out index))
				{
					// The hit counts as unique only when it is the last sorted pair or the next
					// pair differs from text by ComparePrefix.
					bool unique = index == pairs.Count - 1 || comparer.ComparePrefix(text, pairs[index + 1]) != 0;

					index = ((NameIndexPair)pairs[index]).Index;
					return unique;
				}

				// Without a hit, the text loses one character at a time. A hit on a shorter prefix
				// still sets index but returns false. Example: "abx" with no hit tries "ab", then
				// "a", and ends with -1 if neither matches.
				text = text.Substring(0, text.Length - 1);
				if(text != string.Empty && comparer.TryFindIndex(pairs, text, out index))
				{
					index = ((NameIndexPair)pairs[index]).Index;
					return false;
				}

				if(text == string.Empty)
					break;
			}

			index = -1;
			return false;
		}

		/// <summary>
		/// Flattens the entries of every run into items, depth first, with a parent's entries
		/// before its children's.
		/// </summary>
		protected virtual void CollectEntries(IList items, HighlightRun run)
		{
			if(run.baq())
			{
				foreach(LineEntry entry in run.ban())
					items.Add(entry);
			}
			if(run.bao())
			{
				foreach(HighlightRun child in run.bal())
					this.CollectEntries(items, child);
			}
		}

		/// <summary>
		/// True only when both arrays have the same length and the same character at every index.
		/// </summary>
		protected internal bool EqualChars(char[] first, char[] second)
		{
			bool equal = first.Length == second.Length;
			if(equal)
			{
				for(int i = 0; i < first.Length; i++)
				{
					equal = first[i] == second[i];
					if(!equal)
						break;
				}
			}
			return equal;
		}

		protected virtual IRootListMembers CreateTextList()
		{
			return new RootListMembers();
		}

		protected virtual IListMembers CreateTokenList()
		{
			return new ListMembersCollection();
		}

		/// <summary>
		/// The list must implement IItemCollection. Names are sorted case-insensitively unless
		/// IsCaseSensitive returns true.
		/// </summary>
		protected virtual void SortTokens(IListMembers items)
		{
			((IItemCollection)items).Sort(this.textComparer);
		}

		/// <summary>
		/// Appends to items, so the returned count includes anything the list already held.
		/// </summary>
		public virtual int FillItems(IList items)
		{
			this.CollectItems(items, this.document.GetRoot(), 0);
			return items.Count;
		}

		/// <summary>
		/// Walks down from the root through run.a9z(line, rowComparer) and stops at a non-root run
		/// whose a97().Y equals line. Each run flagged Final2 without NodeFlags.c or NodeFlags.d
		/// adds one level, starting from 1; runs flagged c or d become the block but add nothing.
		/// Example: two nested Final2 runs give 2, and with no such run the result stays -1.
		/// </summary>
		public virtual int ComputeIndent(int line, bool raw)
		{
			int indent = -1;
			HighlightRun run = this.document.GetRoot();
			HighlightRun block = null;
			while(run != null)
			{
				if((run.bar() & NodeFlags.Final2) != 0 || (run.bar() & NodeFlags.c) != 0 || (run.bar() & NodeFlags.d) != 0)
				{
					if((run.bar() & NodeFlags.c) == 0 && (run.bar() & NodeFlags.d) == 0)
						indent = indent < 0 ? 1 : indent + 1;
					block = run;
				}
				if(run.a97().Y == line && run != this.document.GetRoot())
				{
					break;
				}
				run = run.a9z(line, this.rowComparer);
			}
			// Unless raw, the last recorded block's a91 adjusts the count for the line.
			if(!raw && indent >= 0 && block != null)
				indent = block.a91(line, indent);

			return indent;
		}

		public virtual string TransformText(int line, string text, short[] styles)
		{
			return text;
		}

		/// <summary>
		/// The formatter receives the case setting and the document current at its first creation.
		/// </summary>
		public virtual IListProvider CreateFormatter()
		{
			return new ListBuilder(this.IsCaseSensitive(), this.GetDocument());
		}

		public virtual cb GetStyleKind(CaretState state)
		{
			return state.kind;
		}

		public virtual bool TryGetTooltip(Point point, out string text)
		{
			text = string.Empty;
			return false;
		}

		/// <summary>
		/// Fills state for a caret request. For cb.b, cb.c, cb.d and cb.g it finds the run at point
		/// and builds a list in state.anchor; cb.e produces a single text hint and cb.f the root
		/// node list. A kind of 0 skips the switch and leaves state.kind unchanged.
		/// </summary>
		public virtual void ProcessHit(string text, Point point, CaretState state)
		{
			cb kind = this.GetStyleKind(state);
			if(kind != 0)
			{
				switch(kind)
				{
					case VelneNo.Syntax.cb.b:
					case VelneNo.Syntax.cb.c:
					case VelneNo.Syntax.cb.d:
					case VelneNo.Syntax.cb.g:
					{
						// origin keeps the caller's point, because the formatter calls below take
						// point by ref and may move it.
						Point origin = point;
						HighlightRun run;
						// The bool that TryGetItemAt returns is ignored here; only its out run is
						// used.
						if(state.isActive)
							this.TryGetItemAt(point, out run, kind);
						else
							run = this.GetItem(point);
						if(run != null)
						{
							IListMembers list = null;
							RequestKind flags = RequestKind.a;

							Point endPoint = new Point(-1, -1);
							string name = string.Empty;
							if(kind == VelneNo.Syntax.cb.d)
							{
								int start, length;
								object selection = this.GetFormatter().GetSelectionRange(text, run, ref name, ref point, ref endPoint, out start, out length, out flags);
								if(selection != null)
								{
									list = this.CreateTextList();
									list.SetShowInherited(true);
									list.SetShowFields(false);

									this.GetFormatter().RebuildFrom(list, selection, name, start, flags);
								}
								state.flagG = true;
							}
							else
							{
								object info;

								if (kind == VelneNo.Syntax.cb.g)
									info = this.GetFormatter().GetTooltipInfo(text, run, ref name, ref point, ref endPoint, out flags);
								else
									info = this.GetFormatter().GetHoverInfo(text, run, ref name, ref point, ref endPoint, out flags);

								bool isText = false;
								if(info != null)
								{
									// Flag RequestKind.g picks a text list; otherwise a token list is
									// built.
									isText = (flags & RequestKind.g) != 0;
									if(isText)
									{
										list = this.CreateTextList();
										list.SetShowInherited(true);
										list.SetShowFields(false);
									}
									else
									{
										list = this.CreateTokenList();
										list.cu(true);
										list.SetShowProperties(false);
										list.SetShowFields(false);
									}

									int selected = -1;

									this.GetFormatter().BuildList(run, point, list, info, name, flags, ref selected);

									// The selected item is remembered by reference before sorting
									// and found again afterwards, since SortTokens reorders the
									// list.
									object selectedItem = selected >= 0 && selected < list.Count ? list.GetItemAt(selected) : null;

									this.SortTokens(list);

									if (selectedItem != null)
									{
										for (int i = 0; i < list.Count; i++)
										{
											if (object.ReferenceEquals(list.GetItemAt(i), selectedItem))
											{
												selected = i;
												break;
											}
										}
									}

									if (!isText && list.Count > 0)
									{
										// FindItemIndex runs only when nothing is selected. A
										// partial or non-unique hit still sets found, so cw gets
										// that index even though state.index stays unchanged; a
										// failed search passes -1. state.index is set only for
										// cb.b, and then only when an item is selected or the
										// point moved from origin.
										int found = 0;

										if (selected >= 0 || this.FindItemIndex(name, list, out found))
											if (kind == VelneNo.Syntax.cb.b)
												if (selected >= 0 || !point.Equals(origin))
													state.index = selected >= 0 ? selected : found;

										list.cw(selected >= 0 ? selected : found);
									}
								}
								state.flagG = isText;
							}

							// The points are recorded from point as the formatter left it, and
							// endPoint stays (-1, -1) unless a formatter call set it.
							state.startPoint = point;
							state.anchorPoint = point;
							state.endPoint = endPoint;
							state.anchor = list;
						}
						break;
					}
					case VelneNo.Syntax.cb.e:
					{
						HighlightRun target;
						if(state.isActive)
							this.TryGetItemAt(point, out target, kind);
						else
							target = this.GetItem(point);
						if(target != null)
						{
							object value = this.GetFormatter().ResolveAtPoint(text, target, point);
							if(value != null)
							{
								// A HighlightRun result passes the target run along; any other
								// value passes null. Only a non-empty hint creates the
								// StringValueList anchor.
								string hint = this.GetFormatter().RaiseTextRequest(this.CreateTokenList(), value is HighlightRun ? target : null, value, SnippetStrings.ak, true);
								if(hint != null && hint != string.Empty)
								{
									state.anchor = new StringValueList();
									state.flagG = true;
									((StringValueList)state.anchor).SetValue(hint);
								}
							}
						}
						break;
					}
					case VelneNo.Syntax.cb.f:
					{
						state.anchor = this.GetRootNode();
						break;
					}
				}

				state.kind = kind;
			}
			// These lines run for every kind, including 0, so flagF also reflects an anchor that
			// was already on state.
			state.count = SnippetStrings.a4;
			state.flagF = state.anchor != null && state.anchor.Count > 0;
		}

		public virtual int FillEntries(IList items)
		{
			this.CollectEntries(items, this.document.GetRoot());
			return items.Count;
		}

		public virtual string GetCaption()
		{
			return string.Empty;
		}

		/// <summary>
		/// Clears the run tree after the base restart, so lookups see no runs until the tree is
		/// rebuilt.
		/// </summary>
		public override void Restart()
		{
			base.Restart();
			this.document.Reset();
		}

		public virtual HighlightRun HitTestItem(Point point, out Point itemPoint)
		{
			itemPoint = Point.Empty;
			return null;
		}

		public virtual bool CanEdit(HighlightRun run)
		{
			return false;
		}

		public virtual HighlightRun FindItemAt(Point point)
		{
			return this.GetDocument().FindDeepest(point, this.pointComparer);
		}

		public object EvaluateAt(string text, Point point)
		{
			HighlightRun run = this.FindItemAt(point);
			if(run == null)
				return null;

			return this.GetFormatter().ResolveAtPoint(text, run, point);
		}

		public virtual int MeasureItem(HighlightRun run, ElementList elements)
		{
			return this.GetFormatter().FillSingle(run, elements);
		}

		public virtual bool IsOverItem(Point point)
		{
			return false;
		}

		/// <summary>
		/// Returns IsOverItem's answer, while run comes from FindItemAt regardless of that answer.
		/// </summary>
		public virtual bool TryGetItemAt(Point point, out HighlightRun run, cb kind)
		{
			bool over = this.IsOverItem(point);
			run = this.FindItemAt(point);
			return over;
		}

		public virtual void RaiseContentChanged()
		{
			if(this.contentChanged != null)
				this.contentChanged(this, EventArgs.Empty);
		}

		public virtual HighlightRun GetItem(Point point)
		{
			return this.FindItemAt(point);
		}

		public virtual bool IsLineFolded(int line)
		{
			return false;
		}

		public virtual void ResetColorScheme()
		{
			this.SetColorScheme(LexerColorScheme.a);
		}

		public virtual void ResetPrefixChars()
		{
			this.SetPrefixChars(new char[0]);
		}

		public virtual void ResetSuffixChars()
		{
			this.SetSuffixChars(new char[0]);
		}

		public virtual void ResetWordChars()
		{
			this.SetWordChars(new char[0]);
		}

		public virtual void ResetOperatorChars()
		{
			this.SetOperatorChars(new char[0]);
		}

		public virtual bool HasPrefixChars()
		{
			return this.prefixChars.Length != 0;
		}
		public virtual bool HasSuffixChars()
		{
			return this.suffixChars.Length != 0;
		}
		public virtual bool HasOperatorChars()
		{
			return this.operatorChars.Length != 0;
		}
		public virtual bool HasWordChars()
		{
			return this.wordChars.Length != 0;
		}

		public virtual LexerColorScheme GetColorScheme()
		{
			return this.colorScheme;
		}
		public virtual void SetColorScheme(LexerColorScheme value)
		{
			this.colorScheme = value;
		}

		public INodeTracker GetDocument()
		{
			return this.document;
		}
		public void SetDocument(INodeTracker value)
		{
			this.document = value;
		}

		public virtual bool IsCaseSensitive()
		{
			return false;
		}

		public bool GetSuspended()
		{
			return this.suspended;
		}
		/// <summary>
		/// Only an actual change triggers NotifyIfIdle.
		/// </summary>
		public void SetSuspended(bool value)
		{
			if(this.suspended != value)
			{
				this.suspended = value;
				this.NotifyIfIdle();
			}
		}

		/// <summary>
		/// Creates the formatter through the virtual CreateFormatter on first use and returns the
		/// same instance afterwards, until SetFormatter replaces it.
		/// </summary>
		public virtual IListProvider GetFormatter()
		{
			if(this.formatter == null)
				this.formatter = this.CreateFormatter();

			return this.formatter;
		}
		public virtual void SetFormatter(IListProvider value)
		{
			this.formatter = value;
		}

		public INodeList GetRootNode()
		{
			return this.GetFormatter().FindItem(this.GetRules().FileExtension());
		}

		public char[] GetPrefixChars()
		{
			return this.prefixChars;
		}
		public void SetPrefixChars(char[] value)
		{
			this.prefixChars = value;
		}

		public char[] GetSuffixChars()
		{
			return this.suffixChars;
		}
		public void SetSuffixChars(char[] value)
		{
			this.suffixChars = value;
		}

		public char[] GetOperatorChars()
		{
			return this.operatorChars;
		}
		public void SetOperatorChars(char[] value)
		{
			this.operatorChars = value;
		}

		public char[] GetWordChars()
		{
			return this.wordChars;
		}
		public void SetWordChars(char[] value)
		{
			this.wordChars = value;
		}

		public override string GetText()
		{
			return base.GetText();
		}
		/// <summary>
		/// OnSchemeLoaded runs after the base load returns, even when that load swallowed an error.
		/// </summary>
		public override void SetText(string value)
		{
			base.SetText(value);
			this.OnSchemeLoaded();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void AddContentChanged(EventHandler handler)
		{
			this.contentChanged += handler;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void RemoveContentChanged(EventHandler handler)
		{
			this.contentChanged -= handler;
		}

		#region 'Embedded classes'
		/// <summary>
		/// Maps a character to its rule, with defaultRule for characters that have no entry.
		/// MapChars overwrites an earlier mapping for the same character. Clear empties only the
		/// character table and keeps defaultRule.
		/// </summary>
		private class CharRuleMap
		{
			private Hashtable rules;
			private b1 defaultRule;

			public CharRuleMap()
			{
				rules = new Hashtable();
			}

			public void MapChars(char[] chars, b1 rule)
			{
				foreach (char ch in chars)
					rules[ch] = rule;
			}

			public b1 GetRule(char ch)
			{
				b1 rule = (b1)rules[ch];
				if (rule == null)
					rule = this.defaultRule;
				return rule;
			}

			public void Clear()
			{
				rules.Clear();
			}
			public Hashtable GetRuleMap()
			{
				return rules;
			}
			public b1 GetDefaultRule()
			{
				return defaultRule;
			}
			public void SetDefaultRule(b1 rule)
			{
				defaultRule = rule;
			}
		}

		private class RowComparer : IComparer
		{
			#region IComparer Members

			/// <summary>
			/// Returns 0 when row lies from bt().Y to bv().Y inclusive; the bt() row itself gives 0
			/// through the subtraction. Otherwise it returns bt().Y minus row. Example: rows 3 to 7
			/// give 0 for rows 3 and 5, 1 for row 2 and -6 for row 9.
			/// </summary>
			public int Compare(Object x, Object y)
			{
				VelneNo.Common.CellRange range = ((HighlightRun)x).a95();
				int row = (int)y;

				if (row > range.bt().Y && row <= range.bv().Y)
					return 0;

				return range.bt().Y - row;
			}

			#endregion
		}

		private class PointComparer : IComparer
		{
			#region IComparer Members

			/// <summary>
			/// Returns 0 when the point lies between bt() and bv() inclusive, comparing the row
			/// first and then the column. Otherwise the sign comes from bt() against the point, by
			/// row and then by column. A point equal to bt() but past bv() gets 1.
			/// </summary>
			public int Compare(Object x, Object y)
			{
				VelneNo.Common.CellRange range = ((HighlightRun)x).a95();
				Point point = (Point)y;

				if (point.Y > range.bt().Y || (point.Y == range.bt().Y && point.X >= range.bt().X))
				{
					if (point.Y < range.bv().Y || (point.Y == range.bv().Y && point.X <= range.bv().X))
						return 0;
				}

				if (!point.Equals(range.bt()))
				{
					if (range.bt().Y != point.Y)
						return range.bt().Y - point.Y;

					return range.bt().X - point.X;
				}

				return 1;
			}

			#endregion
		}

		private class RangeComparer : IComparer
		{
			#region IComparer Members

			/// <summary>
			/// Orders runs by bt() row, then bt() column, then bv() row, then bv() column, so runs
			/// starting at the same point sort by where they end.
			/// </summary>
			public int Compare(Object x, Object y)
			{
				VelneNo.Common.CellRange first = ((HighlightRun)x).a95();
				VelneNo.Common.CellRange second = ((HighlightRun)y).a95();

				int result = first.bt().Y - second.bt().Y;
				if(result == 0)
					result = first.bt().X - second.bt().X;

				if(result == 0)
					result = first.bv().Y - second.bv().Y;

				if(result == 0)
					result = first.bv().X - second.bv().X;

				return result;
			}

			#endregion
		}

		private class TextComparer : IComparer
		{
			private ISyntaxHighlighter owner;
			public TextComparer(ISyntaxHighlighter owner)
			{
				this.owner = owner;
			}
			#region IComparer Members

			/// <summary>
			/// Compares a7b() values with string.Compare, ignoring case whenever the owner's
			/// IsCaseSensitive returns false at the time of the call.
			/// </summary>
			public int Compare(Object x, Object y)
			{
				IListMember first = (IListMember)x;
				IListMember second = (IListMember)y;

				return string.Compare(first.a7b(), second.a7b(), !this.owner.IsCaseSensitive());
			}

			#endregion
		}
		#endregion
	}
}

#pragma warning restore 1591
