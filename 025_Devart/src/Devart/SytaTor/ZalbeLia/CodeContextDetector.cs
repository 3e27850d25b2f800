/*
 * Works out the completion context at a caret position by running the SQL parser in partial-parse
 * mode with this object attached as its action target, so grammar actions call DoAction and
 * OnSyntaxError while parsing. Those callbacks build three stacks: identifier contexts with
 * nesting indexes, keyword priority spans, and follow-token entries recording which token ids the
 * grammar expected at each position. Alternative parse branches get separate follow stacks that
 * are merged back in position order. After the parse, DetectContext takes the follow entries at
 * the latest position not after the caret, turns them into keyword or phrase items, picks the
 * innermost identifier context and hands both to the context factory.
 */
using System;
using System.Collections.Generic;
using Antlr.Runtime;
using Devart.Shell;
using Devart.Shell.Common;

using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using System.Drawing;
using Wintellect.PowerCollections;
using System.Linq;

namespace Devart.SytaTor.ZalbeLia
{
	public class CodeContextDetector : ISyntaxActionTargetEx
	{
		/// <summary>
		/// Virtual token id placed first in a follow entry's token set to mark that the rule can
		/// end there; Completed checks for it.
		/// </summary>
		const int EndOfRuleToken = 1;
		private const int PhraseDetectionTokensLimit = 2000;

		/// <summary>
		/// Open identifier contexts, innermost on top; positions never decrease toward the top
		/// because CheckLastContext rejects a start before the current top.
		/// </summary>
		private Stack<CodeContextEntry> identifierContexts = new Stack<CodeContextEntry>();
		/// <summary>
		/// Keyword priority spans; closed ones stay until the next start or until
		/// GetPrioritiesComparer pops past them.
		/// </summary>
		private Stack<KeywordContext> keywordsContexts = new Stack<KeywordContext>();
		/// <summary>
		/// Follow stack used outside any merge; GetAcceptedEntries reads candidates from it.
		/// </summary>
		private FollowStack followTokensTrunk = new FollowStack();
		/// <summary>
		/// One list per open merge level, each holding one follow stack per alternative branch; the
		/// top list belongs to the innermost merge.
		/// </summary>
		private Stack<List<FollowStack>> followTokensBranches = new Stack<List<FollowStack>>();

		private IIocContainer container;
		private IDbLanguageService languageService;
		private IZalbeLiaFactory contextFactory;
		private ISqlParser parser;

		private SqlSyntaxSchema syntaxSchema;

		private bool enableClauseComplete;
		private Point trackedPosition;
		private bool suppressKeywords;
		/// <summary>
		/// When false, confirmed lookahead entries are not prefixed with EndOfRuleToken; reset to
		/// true at each parse.
		/// </summary>
		private bool customCompleteLookeahedTokens = true;
		/// <summary>
		/// Stack that receives new follow entries and errors: the trunk, or the current branch
		/// during a merge.
		/// </summary>
		private FollowStack followTokens;
		/// <summary>
		/// Non-null only inside a merge branch; GetContextIndex pushes onto it and
		/// EndIdentifierContext pops from it instead of reading its index parameter.
		/// </summary>
		private Stack<int> contextIndexes;
		/// <summary>
		/// Set when a lookahead entry was dropped, so the matching ConfirmLookaheadTokens does not
		/// confirm an older entry instead.
		/// </summary>
		private bool skipLookAheadConfirmation;
		private ICodeFormatter formatter;
		private bool advancedKeywords;
		private bool phrasesCompletion;

		static class ActionPrefix
		{
			public const uint CodeContext = 131072u;
		}

		static class ActionType
		{
			public const uint StartKeyPriorityContext = 131073u;
			public const uint EndKeyPriorityContext = 131074u;
			public const uint StartIdentifierContext = 131075u;
			public const uint StartModifiedContext = 131076u;
			public const uint EndIdentifierContext = 131077u;
			public const uint SupportMemberCompletion = 131078u;
			public const uint GetContextIndex = 131079u;
			public const uint EnterFollowTokens = 131080u;
			public const uint SetSuppressKeywords = 131081u;
			public const uint ConfirmLookaheadTokens = 131082u;
			public const uint StopCustomLookaheadCompleteMode = 131083u;
			public const uint StartCustomLookaheadCompleteMode = 131084u;
		}

		/// <summary>
		/// Expands keywords into phrase items gathered by the accumulator. A single phrase replaces
		/// the keyword in place; several are inserted after it sorted by text, and the bare keyword
		/// is removed unless a flag keeps it. Example: [A, B] with two phrases for A becomes [A,
		/// P1, P2, B], then [P1, P2, B]; i goes to -1, then 1 after adding 2, and the loop
		/// increment lands on B.
		/// </summary>
		private void ProcessPhrases(KeywordItemList list, PhraseAccumulator accumulator, TextCase keywordCase)
		{
			PhraseByFirstToken curPhrases;
			for (int i = 0; i < list.Count; i++)
			{
				if (accumulator.TryGetValue(list[i].Token, out curPhrases) && curPhrases.CanHavePhrases)
				{
					if (curPhrases.Count == 1 && !curPhrases.LeaveSingleKeyword)
						list[i] = CreateKeywordItem(keywordCase, curPhrases.First().Tokens);
					else
					{
						int added = 0;
						bool leaveSingleKeyword = false;
						int alternatives = 0;
						// Select is lazy: added and leaveSingleKeyword change only when
						// InsertRange enumerates the ordered sequence, which happens before the
						// test below reads them.
						var entries = curPhrases.Select(p =>
							{
								added++;
								// Compares the second token of each phrase, so phrases must have
								// at least two tokens. If every phrase agrees on that second
								// token, leaveSingleKeyword stays false and the bare keyword is
								// dropped.
								if (alternatives == 0)
									alternatives = p.Tokens[1];
								else
									leaveSingleKeyword |= alternatives != p.Tokens[1];
								return CreateKeywordItem(keywordCase, p.Tokens);
							});
						list.InsertRange(i + 1, entries.OrderBy(f => f.Text));
						if (!curPhrases.LeaveSingleKeyword && !leaveSingleKeyword)
						{
							list.RemoveAt(i);
							i--;
						}
						// Skips past the inserted phrases so they are not expanded again.
						i += added;
					}
				}
			}
		}

		/// <summary>
		/// Lets HashSet compare phrases by content, so the same ids in the same order count once.
		/// The hash is cached on first use, so Tokens must not change afterwards.
		/// </summary>
		class IntArrayWithHash
		{
			int? hash;

			public IntArrayWithHash(int[] tokens)
			{
				Tokens = tokens;
			}

			public int[] Tokens { get; private set; }

			public override int GetHashCode()
			{
				if (hash != null)
					return hash.Value;
				// Starts from the length and folds each id in with multiplier 314159; in the
				// default unchecked context overflow wraps.
				int res = Tokens.Length;
				for (int i = 0; i < Tokens.Length; i++)
					res = res * 314159 + Tokens[i];
				hash = res;
				return res;
			}

			public override bool Equals(object obj)
			{
				if (ReferenceEquals(this, obj))
					return true;
				IntArrayWithHash right = obj as IntArrayWithHash;
				return right != null && right.Tokens.Length == Tokens.Length && Tokens.SequenceEqual(right.Tokens);
			}
		}

		/// <summary>
		/// Phrases starting with one keyword token. CanHavePhrases turns false for good once any
		/// accepted entry offers the token without phrases, after which AddPhrase ignores input and
		/// ProcessPhrases skips the token.
		/// </summary>
		class PhraseByFirstToken : HashSet<IntArrayWithHash>
		{
			public PhraseByFirstToken()
			{
				CanHavePhrases = true;
			}

			public bool CanHavePhrases { get; set; }
			public bool LeaveSingleKeyword { get; set; }

			public void AddPhrase(int[] phrase)
			{
				if (CanHavePhrases)
					Add(new IntArrayWithHash(phrase));
			}
		}

		/// <summary>
		/// Collects phrases per first token across all accepted entries, cutting each before
		/// filterToken, the first token after the caret as passed by DetectKeywords.
		/// </summary>
		class PhraseAccumulator : Dictionary<int, PhraseByFirstToken>
		{
			int filterToken;

			public PhraseAccumulator(int filterToken)
			{
				this.filterToken = filterToken;
			}

			/// <summary>
			/// PhrasesSource must be sorted by first element for the binary search. The search can
			/// land on any match, so the loop walks back to the first one; a miss or a null table
			/// gives a negative index and disables phrases for the token.
			/// </summary>
			public void Add(FollowTokensEntry entry, int token)
			{
				int index = entry.PhrasesSource == null ? -1 : Array.BinarySearch(entry.PhrasesSource, new int[] { token }, PhraseByFirstItemComparer.Comparer);
				for (; index - 1 >= 0; index--)
					if (entry.PhrasesSource[index - 1][0] != token)
						break;

				PhraseByFirstToken curPhrases = Get(token);
				if (index < 0)
				{
					curPhrases.CanHavePhrases = false;
					return;
				}

				int idx = index;
				while (idx < entry.PhrasesSource.Length)
				{
					var phrase = entry.PhrasesSource[idx];
					if (phrase[0] != token)
						break;
					// The filter's position decides the cut: -1 or 0 keeps the whole phrase; for
					// {A, B, C}, filter C gives 2 and adds {A, B}, while filter B gives 1, which
					// would leave one word, so the bare keyword is kept instead.
					int pos = Algorithms.FirstIndexOf<int>(phrase, filterToken);
					if (pos <= 0)
						curPhrases.AddPhrase(phrase);
					else if (pos > 1)
						curPhrases.AddPhrase(phrase.Take(pos).ToArray());
					else if (pos == 1)
						curPhrases.LeaveSingleKeyword = true;
					idx++;
				}
			}

			/// <summary>
			/// Returns the set for token, creating and storing an empty one on first request.
			/// </summary>
			public PhraseByFirstToken Get(int token)
			{
				PhraseByFirstToken curPhrases;
				if (!TryGetValue(token, out curPhrases))
					Add(token, curPhrases = new PhraseByFirstToken());
				return curPhrases;
			}

			/// <summary>
			/// Orders phrases by first token only, which lets the binary search find any phrase
			/// starting with the searched token.
			/// </summary>
			class PhraseByFirstItemComparer : IComparer<int[]>
			{
				static PhraseByFirstItemComparer comparer = new PhraseByFirstItemComparer();

				PhraseByFirstItemComparer()
				{
				}

				public static PhraseByFirstItemComparer Comparer
				{
					get { return comparer; }
				}

				public int Compare(int[] x, int[] y)
				{
					return x[0] - y[0];
				}
			}
		}

		/// <summary>
		/// Creates its own parser and formatter from the language service. Feature flags come from
		/// the global ServiceManager container, while the injected container supplies the keyword
		/// priority manager later.
		/// </summary>
		public CodeContextDetector(IIocContainer container, IZalbeLiaFactory contextFactory, IDbLanguageService languageService)
		{
			this.container = container;
			this.contextFactory = contextFactory;
			this.languageService = languageService;
			this.parser = languageService.CreateParser();
			this.formatter = languageService.CreateFormatter();
			this.syntaxSchema = (SqlSyntaxSchema)languageService.SyntaxSchema;

			followTokens = followTokensTrunk;

			advancedKeywords = ServiceManager.Container.IsRegistered<IFeature>("AdvancedKeywordCompletion");
			phrasesCompletion = ServiceManager.Container.IsRegistered<IFeature>("PhraseCompletion");
		}

		/// <summary>
		/// Runs the parse, builds keywords from the follow entries at the caret and fills a new
		/// context. The innermost identifier context is used only when identifiers can follow or
		/// the feature is a member list; otherwise the context name is empty.
		/// </summary>
		public ICodeContext DetectContext(ITokenStreamEx cuttedStream, ITokenStreamEx tokensAfter, Point positionInText, bool isIdentifierTyping, bool ansiQuotes, ZalbeLiaFeature feature)
		{
			ParseText(positionInText, cuttedStream, ansiQuotes);

			var keywordItemList = DetectKeywords(positionInText, tokensAfter.LA(1), feature);

			CodeContextEntry currentIdentifierContext = identifierContexts.Count > 0 && 
				(keywordItemList.IdentifiersAllowed || feature == ZalbeLiaFeature.MemberList) ? identifierContexts.Peek() : null;

			string currentContext = currentIdentifierContext != null ? currentIdentifierContext.Context : string.Empty;

			var context = contextFactory.CreateContext(currentContext);
			context.Keywords = Algorithms.TypedAs<ICompletionItem>(keywordItemList);
			context.SetProperty("Supported", IsContextSupported(keywordItemList));
			context.SetProperty("SupportsClauseComplete", enableClauseComplete && !isIdentifierTyping);
			// Only a true value is written, and only when the context does not already report it.
			if (keywordItemList.DeclarationExpected && !context.GetFlag("DeclarationExpected"))
				context.SetProperty("DeclarationExpected", keywordItemList.DeclarationExpected);
			if (currentIdentifierContext != null && currentIdentifierContext.AdditionalType != null)
				((CodeContext)context).AddType(currentIdentifierContext.AdditionalType, null, null, 
					currentIdentifierContext.LocalOwnersMask);

			// Resets per-call state so the next detection does not see contexts from this parse.
			identifierContexts.Clear();
			enableClauseComplete = false;

			return context;
		}

		/// <summary>
		/// An accepted entry containing any of these ids sets IdentifiersAllowed.
		/// </summary>
		bool IsIdentifier(int token)
		{
			switch (token)
			{
				case 13:
				case 17:
				case 44:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Resets per-parse flags, then parses in partial mode with this object registered as
		/// action target; the finally block unregisters it even when parsing throws.
		/// </summary>
		private void ParseText(Point positionInText, ITokenStreamEx cuttedStream, bool ansiQuotes)
		{
			trackedPosition = positionInText;
			suppressKeywords = false;
			customCompleteLookeahedTokens = true;

			// The cast requires the language service to return a SqlParser.
			SqlParser sqlParser = (SqlParser)parser;
			sqlParser.ScriptState.AnsiQuotes = ansiQuotes;
			sqlParser.TokenStream = cuttedStream;
			ParseOptions parseOptions = ParseOptions.Default;
			parseOptions.Mode = ParseMode.PartialParse;
			parseOptions.Request = ParseRequest.TokenStream;
			parser.AddActionTarget(this);
			try
			{
				parser.Parse(sqlParser.ScriptState, parseOptions);
			}
			finally
			{
				parser.RemoveActionTarget(this);
			}
		}

		/// <summary>
		/// Pops keyword spans until one covers the caret: started at or before it and either ended
		/// at or after it or still open. Spans popped on the way are discarded. Returns null when
		/// none covers it or no priority manager is registered.
		/// </summary>
		private IComparer<int> GetPrioritiesComparer(Point positionInText)
		{
			KeywordContext kwPriorityContext = null;

			while (keywordsContexts.Count > 0)
			{
				var nextCtx = keywordsContexts.Pop();
				if (PointComparer.ComparePoints(nextCtx.Start, positionInText) <= 0 &&
					(PointComparer.ComparePoints(nextCtx.End, positionInText) >= 0 || !nextCtx.IsClosed))
				{
					kwPriorityContext = nextCtx;
					break;
				}
			}

			IComparer<int> comparer = null;

			if (kwPriorityContext != null && container.IsRegistered<IKeywordsPriorityManager>())
				comparer = container.Resolve<IKeywordsPriorityManager>().GetComparer(kwPriorityContext.ContextId);

			return comparer;
		}

		/// <summary>
		/// One StartEntry/EndEntry bracket per accepted entry. Keywords and phrases are gathered
		/// only for Regular and Syntax features, phrases only for Regular with phrase completion
		/// on; identifier and declaration flags are computed for every feature.
		/// </summary>
		private KeywordItemList DetectKeywords(Point positionInText, int filterToken, ZalbeLiaFeature feature)
		{
			var entries = GetAcceptedEntries(positionInText);

			var comparer = GetPrioritiesComparer(positionInText);
			KeywordItemList keywords = new KeywordItemList(contextFactory, comparer);

			TextCase keywordsCase = formatter.Options.GetValue<TextCase>("TextCase_Keyword");

			bool addPriorityKeywords = feature == ZalbeLiaFeature.Regular || feature == ZalbeLiaFeature.Syntax;

			PhraseAccumulator phraseAccum = phrasesCompletion && feature == ZalbeLiaFeature.Regular ?
				new PhraseAccumulator(filterToken) : null;

			foreach (FollowTokensEntry info in entries)
			{
				int[] tokens = info.Tokens;
				keywords.StartEntry();

				foreach (var token in tokens)
				{
					if (addPriorityKeywords)
					{
						if (phraseAccum != null)
							phraseAccum.Add(info, token);
						// Hidden tokens and ids already listed are skipped, so a keyword offered
						// by several entries appears once.
						if (syntaxSchema.IsKeyword(token) && !syntaxSchema.IsHidden(token) && !keywords.IsItemExists(token))
							keywords.AddItem(CreateKeywordItem(keywordsCase, token));
					}

					keywords.IdentifiersAllowed |= IsIdentifier(token);
					keywords.DeclarationExpected |= token == 45;
				}

				keywords.EndEntry();
			}

			keywords.Finish();

			if (phraseAccum != null)
				ProcessPhrases(keywords, phraseAccum, keywordsCase);

			return keywords;
		}

		/// <summary>
		/// Pops the trunk newest first, dropping entries after the caret, and keeps those at the
		/// first position found; it stops at a keyword-suppressing entry or a different position.
		/// With entries on rows 1, 2, 2, 3 and the caret on row 2 after them, the two row-2 entries
		/// are returned. The active stack is cleared afterwards, even on exceptions.
		/// </summary>
		private List<FollowTokensEntry> GetAcceptedEntries(Point positionInText)
		{
			try
			{
				Point? firstEntryPoint = null;

				List<FollowTokensEntry> entries = new List<FollowTokensEntry>();
				while (followTokensTrunk.Count > 0)
				{
					var followInfo = followTokensTrunk.Pop();
					if (followInfo.Position.Y < positionInText.Y ||
						(followInfo.Position.Y == positionInText.Y && followInfo.Position.X <= positionInText.X))
					{
						if (followInfo.SuppressKeywords)
							break;
						if (firstEntryPoint == null)
							firstEntryPoint = followInfo.Position;
						else if (followInfo.Position != firstEntryPoint.Value)
						{
							break;
						}

						entries.Add(followInfo);
					}
				}

				return entries;
			}
			finally
			{
				followTokens.Clear();
			}
		}

		bool IsTokenEntryAfterPosition(FollowTokensEntry entry, Point tokenPos)
		{
			Point pos = entry.Position;
			return pos.Y > tokenPos.Y || (pos.Y == tokenPos.Y && pos.X > tokenPos.X);
		}

		/// <summary>
		/// Several tokens become a PhraseItem only when phrase completion is on; otherwise only the
		/// first token is used. Words are ANTLR token names with quotes trimmed and cased by the
		/// formatter; categories come from the first token.
		/// </summary>
		private KeywordItem CreateKeywordItem(TextCase keywordCase, params int[] phrase)
		{
			if (phrasesCompletion && phrase.Length > 1)
			{
				var keywordsRaw = new string[phrase.Length];
				for (int i = 0; i < phrase.Length; i++)
					keywordsRaw[i] = formatter.FormatWordCase(syntaxSchema.AntlrTokenNames[phrase[i]].Trim('\''), keywordCase);
				return new PhraseItem(phrase[0], keywordsRaw, syntaxSchema.GetTokenCategories(phrase[0]));
			}
			else
				return new KeywordItem(phrase[0],
					formatter.FormatWordCase(syntaxSchema.AntlrTokenNames[phrase[0]].Trim('\''), keywordCase),
					syntaxSchema.GetTokenCategories(phrase[0]));
		}

		/// <summary>
		/// Clamps a position to the caret, so contexts and follow entries from tokens past the
		/// caret collapse onto it.
		/// </summary>
		private Point GetOriginalTextEndPoint(Point tokenEnd)
		{
			if (PointComparer.ComparePoints(tokenEnd, trackedPosition) <= 0)
				return tokenEnd;

			return trackedPosition;
		}

		/// <summary>
		/// True when position is at or before the caret, rows compared first.
		/// </summary>
		private bool CheckBorderPoint(Point position)
		{
			return position.Y < trackedPosition.Y ||
				(position.Y == trackedPosition.Y && position.X <= trackedPosition.X);
		}

		/// <summary>
		/// Outputs the top context and reports whether position is not before its start; an empty
		/// stack passes.
		/// </summary>
		private bool CheckLastContext(Point position, out CodeContextEntry lastContext)
		{
			lastContext = null;
			if (identifierContexts.Count > 0)
				lastContext = identifierContexts.Peek();
			bool res = lastContext == null ||
				(lastContext.Position.Y < position.Y || (lastContext.Position.Y == position.Y && lastContext.Position.X <= position.X));
			return res;
		}

		/// <summary>
		/// Index is the nesting depth: 1 for a context started on an empty stack, otherwise one
		/// more than the top; the bit sets are filled only by StartModifiedContext.
		/// </summary>
		class CodeContextEntry
		{
			public Point Position;
			public string Context;
			public Devart.Shell.Common.BitSet AdditionalType;
			public Devart.Shell.Common.BitSet LocalOwnersMask;
			public int Index = -1;

			public CodeContextEntry(Point position, string contextIdentifier, int index)
			{
				Position = position;
				Context = contextIdentifier;
				Index = index;
			}

			public override string ToString()
			{
				return Context;
			}
		}

		/// <summary>
		/// Returns the top context's index, or 0 with none open, for the grammar to pass back to
		/// EndIdentifierContext; inside a merge branch the value is also pushed for that call to
		/// pop.
		/// </summary>
		int GetContextIndex()
		{
			int index = identifierContexts.Count > 0 ? identifierContexts.Peek().Index : 0;
			if (contextIndexes != null)
				contextIndexes.Push(index);
			return index;
		}

		/// <summary>
		/// Closed spans on top are dropped first, so open enclosing spans stay beneath the new one.
		/// </summary>
		private void StartKeywordsPriorityContext(string contextKeyword, Point position)
		{
			//clean old kw contexts
			while (keywordsContexts.Count > 0 && keywordsContexts.Peek().IsClosed)
				keywordsContexts.Pop();
			keywordsContexts.Push(new KeywordContext(contextKeyword, position));
		}

		private void EndKeywordsPriorityContext(Point position)
		{
			if (keywordsContexts.Count > 0)
			{
				var ctx = keywordsContexts.Peek();
				ctx.End = position;
				ctx.IsClosed = true;
			}
		}

		/// <summary>
		/// Pushes only when the position is at or before the caret and not before the current top;
		/// otherwise the call is ignored. An empty stack gives index 1; a top with index 2 gives 3.
		/// </summary>
		private void StartIdentifierContext(string contextIdentifier, Point position)
		{
			CodeContextEntry lastContext = null;
			if (CheckBorderPoint(position) && CheckLastContext(position, out lastContext))
			{
				int index = lastContext != null ? lastContext.Index + 1 : 1;

				lastContext = new CodeContextEntry(position, contextIdentifier, index);
				identifierContexts.Push(lastContext);
			}
		}

		/// <summary>
		/// Pushes a copy of the top context's name at a later position with the next index,
		/// optionally with bit sets from parameters[1] and parameters[2]; other types become null
		/// through the as casts. Does nothing when no context is open.
		/// </summary>
		private void StartModifiedContext(object[] parameters)
		{
			Point editorLastTokenPos = GetOriginalTextEndPoint((Point)parameters[0]);
			CodeContextEntry lastContext = null;
			if (CheckBorderPoint(editorLastTokenPos)
				&& identifierContexts.Count > 0
				&& CheckLastContext(editorLastTokenPos, out lastContext))
			{
				int index = lastContext.Index + 1;
				var entry = new CodeContextEntry(editorLastTokenPos, lastContext.Context, index);
				if (parameters.Length > 1)
				{
					entry.AdditionalType = parameters[1] as Devart.Shell.Common.BitSet;
					if (parameters.Length > 2)
						entry.LocalOwnersMask = parameters[2] as Devart.Shell.Common.BitSet;
				}
				identifierContexts.Push(entry);
			}
		}

		/// <summary>
		/// Without toIndex, pops just the top. Otherwise pops until the top index is at most index,
		/// and with includeIndex also pops the equal one: indexes 1, 2, 3 with index 1 leave [1],
		/// or nothing with includeIndex. A negative index pops nothing.
		/// </summary>
		private void EndIdentifierContexts(bool toIndex, int index, bool includeIndex)
		{
			if (identifierContexts.Count > 0)
			{
				if (!toIndex)
				{
					identifierContexts.Pop();
					return;
				}

				if (index >= 0)
				{
					CodeContextEntry context = null;
					while (identifierContexts.Count > 0)
					{
						context = identifierContexts.Peek();
						if (context.Index <= index && (!includeIndex || context.Index != index))
							break;
						identifierContexts.Pop();
					}
				}
			}
		}

		/// <summary>
		/// With parameters, the index comes from contextIndexes inside a merge branch or from
		/// parameters[0] outside, with parameters[1] as includeIndex; without parameters only the
		/// top context is popped.
		/// </summary>
		private void EndIdentifierContexts(object[] parameters)
		{
			bool toIndex = parameters.Length > 0;
			bool includeIndex = false;

			if (toIndex)
			{
				var realIndex = contextIndexes != null ? contextIndexes.Pop() : (int)parameters[0];
				if (parameters.Length > 1)
					includeIndex = (bool)parameters[1];
				EndIdentifierContexts(toIndex, realIndex, includeIndex);
			}
			else if (identifierContexts.Count > 0)
			{
				var localIndex = identifierContexts.Peek().Index - 1;
				EndIdentifierContexts(toIndex, localIndex, includeIndex);
			}
		}

		/// <summary>
		/// Row, then column; used by a stable sort so entries at the same point keep their merge
		/// order.
		/// </summary>
		class FollowTokensByPositionComparer : IComparer<FollowTokensEntry>
		{
			public int Compare(FollowTokensEntry x, FollowTokensEntry y)
			{
				int ret = x.Position.Y - y.Position.Y;
				if (ret == 0)
					ret = x.Position.X - y.Position.X;

				return ret;
			}
		}

		/// <summary>
		/// Confirms the newest entry when it is a lookahead at this position. Unless already
		/// completed or custom completion is off, EndOfRuleToken is prepended: {7, 9} becomes {1,
		/// 7, 9}. Unconfirmed lookaheads without errors beneath it are then popped, and the entry
		/// goes back on top.
		/// </summary>
		private void ConfirmLookAheadTokens(Point position, bool completeLookeahedTokens)
		{
			if (skipLookAheadConfirmation)
				return;

			//confirm last entry
			var left = followTokens.Peek();

			if (left.LookAhead && left.Position == position)
			{
				followTokens.Pop();
				left.LookAhead = false;

				//for identifier tokens findings of lookAheads we complete virtual token $EndOfRule,
				//because those tokens (like ID) can't be complete by any token after
				if (!left.Completed && completeLookeahedTokens && customCompleteLookeahedTokens)
				{
					int len = left.Tokens.Length;
					int[] newTokens = new int[len + 1];
					Array.Copy(left.Tokens, 0, newTokens, 1, len);
					newTokens[0] = EndOfRuleToken;
					left.Tokens = newTokens;
				}

				if (followTokens.Count > 0)
					GetPreviousTokens(true, followTokens);
				followTokens.Push(left);
			}
		}

		/// <summary>
		/// Token ids the grammar accepted at Position; PhrasesSource must be sorted by first token
		/// for PhraseAccumulator.
		/// </summary>
		class FollowTokensEntry
		{
			public Point Position { get; private set; }
			public int[] Tokens { get; set; }
			public IError Error { get; set; }
			public bool LookAhead { get; set; }
			public bool SuppressKeywords { get; set; }

			public FollowTokensEntry(Point position, int[] tokens, bool lookAhead, bool suppressKeywords, int[][] phraseSource)
			{
				Position = position;
				Tokens = tokens;
				LookAhead = lookAhead;
				SuppressKeywords = suppressKeywords;
				PhrasesSource = phraseSource;
			}

			public int[][] PhrasesSource { get; private set; }

			public bool Completed
			{
				get { return Tokens.Length == 0 || Tokens[0] == EndOfRuleToken; }
			}
		}

		/// <summary>
		/// For a non-lookahead entry, pending lookaheads without errors are popped first. The new
		/// entry is dropped when the previous one lies after it, or at the same point while
		/// incomplete or marked with an error; a dropped lookahead also skips its confirmation.
		/// </summary>
		private void TrackFollowTokens(Point position, int[] tokens, bool lookAhead, int[][] phrases)
		{
			skipLookAheadConfirmation = false;
			var prevTokens = GetPreviousTokens(!lookAhead, followTokens);

			if (!IgnoreTokens(prevTokens, position))
			{
				var entry = new FollowTokensEntry(position, tokens, lookAhead, suppressKeywords, phrases);
				followTokens.Push(entry);
			}
			else
				skipLookAheadConfirmation = lookAhead;
		}

		private bool IgnoreTokens(FollowTokensEntry prevTokens, Point curPos)
		{
			if (prevTokens == null)
				return false;
			Point pos = prevTokens.Position;
			if (pos.Y <= curPos.Y)
			{
				if (pos.Y != curPos.Y || pos.X <= curPos.X)
					return pos == curPos && IgnoreTokensInSamePosition(prevTokens);
			}
			return true;
		}

		private bool IgnoreTokensInSamePosition(FollowTokensEntry prevTokens)
		{
			return !prevTokens.Completed || followTokens.HasErrorInPoint(prevTokens.Position);
		}

		/// <summary>
		/// Returns the top entry, after popping unconfirmed error-free lookaheads when asked; null
		/// when the stack is or becomes empty. The pops change the passed stack.
		/// </summary>
		private FollowTokensEntry GetPreviousTokens(bool popLookAheads, FollowStack followTokens)
		{
			if (followTokens.Count == 0)
				return null;

			var prevTokens = followTokens.Peek();
			if (popLookAheads)
				while (prevTokens.LookAhead && prevTokens.Error == null)
				{
					followTokens.Pop();
					if (followTokens.Count > 0)
						prevTokens = followTokens.Peek();
					else
					{
						prevTokens = null;
						break;
					}
				}

			return prevTokens;
		}

		public uint Prefix
		{
			get { return ActionPrefix.CodeContext; }
		}

		/// <summary>
		/// Opens a merge level; each StartNewActionsBranch adds a branch stack to it until
		/// EndMergeActions.
		/// </summary>
		public void BeginMergeActions()
		{
			followTokensBranches.Push(new List<FollowStack>());
		}

		/// <summary>
		/// Seeds a fresh follow stack with the parent's latest confirmed entry: the trunk at the
		/// outer level, or the enclosing merge's last branch when nested. Each branch gets its own
		/// contextIndexes.
		/// </summary>
		public void StartNewActionsBranch(string branchName)
		{
			if (contextIndexes != null)
				contextIndexes.Clear();
			contextIndexes = new Stack<int>();

			FollowStack root = followTokensTrunk;
			if (followTokensBranches.Count > 1)
			{
				//find prev tokens in last action branch
				var prev = followTokensBranches.Pop();
				var lastBranch = followTokensBranches.Peek();
				root = lastBranch[lastBranch.Count - 1];
				followTokensBranches.Push(prev);
			}

			var prevTokens = GetPreviousTokens(true, root);

			followTokens = new FollowStack();
			followTokensBranches.Peek().Add(followTokens);

			if (prevTokens != null)
				followTokens.Push(prevTokens);
		}

		/// <summary>
		/// Restores the parent stack, takes what each branch added above its seed, sorts by
		/// position and pushes it onto the parent, then a terminator at the last position holding
		/// EndOfRuleToken if a branch reaching the furthest point ended completed, else 0.
		/// </summary>
		public void EndMergeActions()
		{
			if (contextIndexes != null)
				contextIndexes.Clear();
			contextIndexes = null;
			var branches = followTokensBranches.Pop();

			if (followTokensBranches.Count > 0)
			{
				var lastBranch = followTokensBranches.Peek();
				followTokens = lastBranch[lastBranch.Count - 1];
			}
			else
				followTokens = followTokensTrunk;

			List<FollowTokensEntry> list = new List<FollowTokensEntry>(followTokensBranches.Count * 2);
			// A non-empty parent means each branch was seeded from it, so every branch's bottom
			// entry is skipped.
			int lastProcessedLevel = followTokens.Count > 0 ? 1 : 0;

			//merge branches to single continuous tokens flow
			bool lastCompleted = false;
			Point pos = Point.Empty;
			// pos tracks the furthest branch top; a new furthest point resets lastCompleted. Tops
			// at column 5 (completed) and column 8 (not) on one row end with lastCompleted false.
			foreach (var tokens in branches)
				if (tokens.Count > lastProcessedLevel)
				{
					int first = list.Count;
					var entry = tokens.Pop();
					Point curPos = entry.Position;

					if (pos.Y < curPos.Y || (pos.Y == curPos.Y && pos.X < curPos.X))
					{
						pos = curPos;
						lastCompleted = false;
					}
					lastCompleted |= pos == curPos && entry.Completed;

					list.Add(entry);
					bool errorsInSamePoint = entry.Error != null;
					// Deeper entries are inserted before the top to keep branch order; one at the
					// same point counts as completed only while every entry above it there had an
					// error.
					while (tokens.Count > lastProcessedLevel)
					{
						entry = tokens.Pop();
						lastCompleted |= pos == entry.Position && entry.Completed && errorsInSamePoint;
						errorsInSamePoint &= entry.Error != null && pos == entry.Position;
						list.Insert(first, entry);
					}

					if (lastProcessedLevel > 0)
						lastCompleted |= tokens.Peek().Completed;
				}

			//finally sort, preserve in-tokset order
			Algorithms.StableSortInPlace<FollowTokensEntry>(list, new FollowTokensByPositionComparer());

			foreach (var followInfo in list)
				followTokens.Push(followInfo);

			if (list.Count > 0)
			{
				//add empty tokens followInfo for processing rule termination
				var end = new FollowTokensEntry(list[list.Count - 1].Position, lastCompleted ? new int[] { EndOfRuleToken } : new int[1], false, suppressKeywords, list[list.Count - 1].PhrasesSource);
				followTokens.Push(end);
			}
		}

		/// <summary>
		/// Ids outside ActionType return null without effect. Positions are clamped to the caret
		/// first, except in StartModifiedContext, which clamps its own. EnterFollowTokens reads the
		/// lookahead flag from parameters[2] only with four parameters.
		/// </summary>
		public object DoAction(uint actionId, object[] parameters)
		{
			object result = null;
			switch (actionId)
			{
				case ActionType.StartKeyPriorityContext:
					StartKeywordsPriorityContext((string)parameters[0].ToString(), GetOriginalTextEndPoint((Point)parameters[1]));
					break;
				case ActionType.EndKeyPriorityContext:
					EndKeywordsPriorityContext(GetOriginalTextEndPoint((Point)parameters[0]));
					break;
				case ActionType.GetContextIndex:
					result = GetContextIndex();
					break;
				case ActionType.StartIdentifierContext:
					StartIdentifierContext((string)parameters[0].ToString(), GetOriginalTextEndPoint((Point)parameters[1]));
					break;
				case ActionType.StartModifiedContext:
					StartModifiedContext(parameters);
					break;
				case ActionType.EndIdentifierContext:
					EndIdentifierContexts(parameters);
					break;
				case ActionType.EnterFollowTokens:
					TrackFollowTokens(GetOriginalTextEndPoint((Point)parameters[0]), (int[])parameters[1], parameters.Length == 4 ? (bool)parameters[2] : false, (int[][])parameters[3]);
					break;
				case ActionType.ConfirmLookaheadTokens:
					ConfirmLookAheadTokens(GetOriginalTextEndPoint((Point)parameters[0]), (bool)parameters[1]);
					break;
				case ActionType.StartCustomLookaheadCompleteMode:
					customCompleteLookeahedTokens = true;
					break;
				case ActionType.StopCustomLookaheadCompleteMode:
					customCompleteLookeahedTokens = false;
					break;
				case ActionType.SetSuppressKeywords:
					// The suppress request is ignored when advanced keyword completion is on; the
					// current value is returned either way.
					if (!advancedKeywords && parameters.Length > 0)
						suppressKeywords = (bool)parameters[0];
					result = suppressKeywords;
					break;
				case ActionType.SupportMemberCompletion:
					enableClauseComplete = (bool)parameters[0];
					break;
			}
			return result;
		}

		/// <summary>
		/// Follow entries plus a set of positions whose entries carry errors, so HasErrorInPoint is
		/// a set lookup; errors must arrive through SetError or be present at Push.
		/// </summary>
		class FollowStack
		{
			private Stack<FollowTokensEntry> innerStack = new Stack<FollowTokensEntry>();
			private SortedSet<Point> wrongEntries = new SortedSet<Point>(new PointComparer());

			public int Count
			{
				get { return innerStack.Count; }
			}

			public void Push(FollowTokensEntry entry)
			{
				if (entry.Error != null)
					wrongEntries.Add(entry.Position);
				innerStack.Push(entry);
			}

			public FollowTokensEntry Pop()
			{
				var entry = innerStack.Pop();
				if (entry.Error != null)
					wrongEntries.Remove(entry.Position);
				return entry;
			}

			public FollowTokensEntry Peek()
			{
				return innerStack.Peek();
			}

			public bool HasErrorInPoint(Point position)
			{
				return wrongEntries.Contains(position);
			}

			public void Clear()
			{
				innerStack.Clear();
				wrongEntries.Clear();
			}

			public void SetError(IError error)
			{
				var entry = innerStack.Peek();
				entry.Error = error;
				wrongEntries.Add(entry.Position);
			}

			public FollowTokensEntry[] ToArray()
			{
				return innerStack.ToArray();
			}
		}

		/// <summary>
		/// Marks the active stack's newest entry, which then is no longer popped as a pending
		/// lookahead; ignored when the stack is empty.
		/// </summary>
		public void OnSyntaxError(IError error)
		{
			if (followTokens.Count > 0)
				followTokens.SetError(error);
		}

		public Point StartPosition { get; private set;}

		/// <summary>
		/// Advanced keyword completion always reports support; otherwise some keyword or an allowed
		/// identifier is needed.
		/// </summary>
		private bool IsContextSupported(KeywordItemList keywords)
		{
			return advancedKeywords || (keywords.Count > 0 || keywords.IdentifiersAllowed);
		}

		/// <summary>
		/// Keyword priority span; End is meaningful only once IsClosed is set.
		/// </summary>
		class KeywordContext
		{
			public KeywordContext(string contextId, Point start)
			{
				ContextId = contextId;
				Start = start;
			}

			public string ContextId { get; private set; }
			public Point Start { get; private set; }
			public Point End { get; set; }
			public bool IsClosed { get; set; }
		}
	}
}
