/*
 * Collects what may be typed at a cursor position in a SQL script. It runs the parser in
 * actions-only mode with this object registered as its action target, then turns the recorded
 * actions into a keyword list and a code context. While Parse runs, the parser calls DoAction with
 * numeric codes. These codes push ParseAction records of expected tokens onto an ActionStack, push
 * ContextItem entries for keyword lists and clause levels, and track named operation modes.
 * BeginMergeActions, StartNewActionsBranch and EndMergeActions give each parse branch its own
 * stack and fold the branches back in location order. ntij drives a run: ParseActions fills the
 * stacks, CollectKeywords takes the actions at the last location at or before the cursor and may
 * expand keywords into phrases, and the top context item shapes the returned context. Every
 * position the parser reports is clamped to the cursor, so nothing after it moves the recorded
 * locations past it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.Shell;
using Wintellect.PowerCollections;
using Devart.SytaTor.ZalbeLia.Core;
using KeywordItem = Devart.SytaTor.ZalbeLia.Core.Features.Common.KeywordItem;
using ZalbeLiaOptionGroup = Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.ZalbeLiaOptionGroup;
using Devart.SytaTor.CodeDom;

namespace KEzE
{
	class Ytip : ISyntaxActionTargetEx, IDelayedSyntaxActionTarget
	{
		#region Nested types
		/// <summary>
		/// One entry on the contextItems stack: a code context opened at a location with a nesting
		/// level, optional type bit sets from ClauseLevelInc, and a keyword token set by
		/// KeywordOverwrite. The closing token type must be the next lookahead token before
		/// TryPopContextItem removes the entry; 0 lets it go at once.
		/// </summary>
		sealed class ContextItem
		{
			Devart.Shell.Common.BitSet types;
			readonly CodeContexts context;
			SqlToken keywordToken;
			int closingToken;
			readonly int level;
			Devart.Shell.Common.BitSet additionalTypes;
			readonly System.Drawing.Point location;

			public ContextItem(Point startPosition, CodeContexts context, int childLevel)
			{
				location = startPosition;
				this.context = context;
				level = childLevel;
			}

			public Devart.Shell.Common.BitSet GetTypes()
			{
				return types;
			}
			public void SetTypes(Devart.Shell.Common.BitSet value)
			{
				types = value;
			}

			public CodeContexts GetContext()
			{
				return context;
			}

			public SqlToken GetKeywordToken()
			{
				return keywordToken;
			}
			public void SetKeywordToken(SqlToken value)
			{
				keywordToken = value;
			}

			public int GetClosingToken()
			{
				return closingToken;
			}
			public void SetClosingToken(int value)
			{
				closingToken = value;
			}

			public int GetLevel()
			{
				return level;
			}

			public Devart.Shell.Common.BitSet GetAdditionalTypes()
			{
				return additionalTypes;
			}
			public void SetAdditionalTypes(Devart.Shell.Common.BitSet value)
			{
				additionalTypes = value;
			}

			public Point GetLocation()
			{
				return location;
			}
		}
		/// <summary>
		/// Wraps an int[] phrase so it can be a HashSet key by element-wise equality rather than by
		/// array reference.
		/// </summary>
		class TokenSequence
		{
			public TokenSequence(int[] item)
			{
				SetTokens(item);
			}

			
			/// <summary>
			/// The hash is cached on first use, so the wrapped array must not change afterwards or
			/// equal sequences would fall into different buckets.
			/// </summary>
			int? hashCode = null;
			int[] tokens { set; get; }


			
			public int[] GetTokens()
			{
				return tokens;
			}
			void SetTokens(int[] item)
			{
				tokens = item;
			}
			public override int GetHashCode()
			{
				if (hashCode.HasValue)
				{
					return hashCode.Value;
				}
				// The hash starts from the length and folds in each token: for {5} it is 1 *
				// 314159 + 5 = 314164.
				int hash = GetTokens().Length;
				for (int i = 0; i < GetTokens().Length; i++)
				{
					hash = hash * 314159 + GetTokens()[i];
				}
				hashCode = hash;
				return hash;
			}

			public override bool Equals(object obj)
			{
				if (ReferenceEquals(this, obj))
				{
					return true;
				}
				TokenSequence other = obj as TokenSequence;
				// Equal only when lengths and all tokens match in order, so {5,7} and {7,5} are
				// different sequences.
				return other != null && other.GetTokens().Length == GetTokens().Length && other.GetTokens().SequenceEqual(GetTokens());
			}
		}
		/// <summary>
		/// Candidate phrases gathered for one keyword across all actions. Enabled starts true; once
		/// it is cleared, AddSequence ignores further phrases and ExpandPhrases leaves the keyword
		/// alone. KeepsOriginal means the bare keyword must stay in the list next to its phrases.
		/// </summary>
		class SequenceSet : HashSet<TokenSequence>
		{
			Boolean enabled { set; get; }
			Boolean keepsOriginal { set; get; }

			public SequenceSet()
			{
				SetEnabled(true);
			}
			
			public Boolean IsEnabled()
			{
				return enabled;
			}
			public void SetEnabled(Boolean value)
			{
				enabled = value;
			}
			
			public Boolean KeepsOriginal()
			{
				return keepsOriginal;
			}
			public void SetKeepsOriginal(Boolean value)
			{
				keepsOriginal = value;
			}

			public void AddSequence(int[] item)
			{
				if (IsEnabled())
					Add(new TokenSequence(item));
			}
		}
		/// <summary>
		/// Maps a keyword token type to its SequenceSet. firstToken is the token type that
		/// GetCurrentTokenType found at the cursor, and stored phrases are cut off just before it.
		/// </summary>
		class PhraseMap : Dictionary<int, SequenceSet>
		{
			readonly int firstToken;

			public PhraseMap(int firstToken)
			{
				this.firstToken = firstToken;
			}


			/// <summary>
			/// The entry is created before the null test, so one action with no stored phrases for
			/// this keyword disables phrase expansion for that keyword for every action, not only
			/// for this one.
			/// </summary>
			public void AddPossibilities(ParseAction action, int keyword)
			{
				IEnumerable<int[]> posibilities = action.GetPossibilities(keyword);
				SequenceSet combinedPosibilities = GetOrAdd(keyword);
				if (posibilities == null)
				{
					combinedPosibilities.SetEnabled(false);
					return;
				}
				foreach (int[] possibility in posibilities)
				{
					if (possibility[0] != keyword)
					{
						break;
					}
					// FirstIndexOf gives -1 when firstToken is absent. With firstToken 9: {4,6} is
					// kept whole (-1), {4,6,9,2} is cut to {4,6} (index 2), and {4,9} only sets
					// KeepsOriginal (index 1), because cutting it would leave the bare keyword.
					// Index 0 means the keyword itself equals firstToken, and the whole sequence
					// is kept.
					int kwIndex = Algorithms.FirstIndexOf(possibility, firstToken);
					if (kwIndex <= 0)
					{
						combinedPosibilities.AddSequence(possibility);
					}
					else if (kwIndex > 1)
					{
						combinedPosibilities.AddSequence(possibility.Take(kwIndex).ToArray());
					}
					else if (kwIndex == 1)
					{
						combinedPosibilities.SetKeepsOriginal(true);
					}
				}
			}
			public SequenceSet GetOrAdd(int keyword)
			{
				SequenceSet combinedPosibilities;
				if (!TryGetValue(keyword, out combinedPosibilities))
				{
					Add(keyword, combinedPosibilities = new SequenceSet());
				}
				return combinedPosibilities;
			}
		}
		/// <summary>
		/// A named span that runs from OperationStart to OperationFinish. The end point means
		/// something only once finished is set. GetKeywordComparer picks the mode that covers the
		/// cursor to choose keyword priority.
		/// </summary>
		class OperationMode
		{
			readonly string name;
			readonly Point from;
			Point to;
			Boolean finished;

			public OperationMode(string expected, Point scriptFrom)
			{
				name = expected;
				from = scriptFrom;
			}

			
			public String GetName()
			{
				return name;
			}
			
			public Point GetFrom()
			{
				return from;
			}
			
			public Point GetTo()
			{
				return to;
			}
			public void SetTo(System.Drawing.Point value)
			{
				to = value;
			}
			
			public Boolean IsFinished()
			{
				return finished;
			}
			public void SetFinished(Boolean value)
			{
				finished = value;
			}
		}
		/// <summary>
		/// One expectation recorded at a location. Tokens holds the expected token types and also
		/// serves as a mask, Operators holds literal completions for operator actions, and
		/// possibilities groups multi-token phrases under their first token.
		/// </summary>
		class ParseAction
		{
			public readonly System.Drawing.Point Location;
			/// <summary>
			/// Not readonly because CloseOneOf replaces it with a widened copy.
			/// </summary>
			public int[] Tokens;
			public readonly string[] Operators;
			/// <summary>
			/// Set through ActionStack.SetError. A non-null Error stops GetLastAction from dropping
			/// a delayed action.
			/// </summary>
			public Devart.Shell.IError Error = null;
			public Boolean IsDelayed = false;
			public readonly Boolean AnsiQuotes;
			SortedDictionary<int, List<int[]>> possibilities = null;

			public ParseAction(Point a_location, int[] keyword, Boolean delayed, Boolean ansiQuotes, int[][] posibilities)
			{
				Location = a_location;
				Tokens = keyword;
				IsDelayed = delayed;
				AnsiQuotes = ansiQuotes;
				AddPossibilities(posibilities);
			}
			/// <summary>
			/// Used by EndMergeActions for its marker action. It keeps the source location and
			/// assigns the same possibilities dictionary reference, so both actions see later
			/// additions.
			/// </summary>
			public ParseAction(ParseAction actionForCopy, int[] keyword, Boolean delayed, Boolean ansiQuotes)
			{
				Location = actionForCopy.Location;
				Tokens = keyword;
				IsDelayed = delayed;
				AnsiQuotes = ansiQuotes;
				possibilities = actionForCopy.possibilities;
			}
			/// <summary>
			/// Operator action: its empty Tokens makes it unrestricted, and it has no phrases.
			/// </summary>
			public ParseAction(Point a_location, string[] _OPERATOR)
			{
				Tokens = new int[0];
				Location = a_location;
				Operators = _OPERATOR;
			}

			
			/// <summary>
			/// Returns null both when no phrases were stored and when none start with keyword;
			/// PhraseMap reads null as "disable".
			/// </summary>
			public IEnumerable<int[]> GetPossibilities(int keyword)
			{
				List<int[]> posibilities;
				if (possibilities == null || !possibilities.TryGetValue(keyword, out posibilities))
				{
					return null;
				}
				return posibilities;
			}
			
			public Boolean IsUnrestricted()
			{
				return IsUnrestrictedMask(Tokens);
			}

			/// <summary>
			/// Without a mask, every phrase is stored under its first token. An empty input or an
			/// unrestricted mask stores nothing, and the dictionary is created only when something
			/// may be added.
			/// </summary>
			public void AddPossibilities(int[][] posibilities, int[] mask =null)
			{
				if (posibilities == null || posibilities.Length == 0 || (mask != null && IsUnrestrictedMask(mask)))
				{
					return;
				}
				possibilities = possibilities ?? new SortedDictionary<int, List<int[]>>();
				foreach (int[] posibility in posibilities)
				{
					int keyword = posibility[0];
					// BinarySearch requires both Tokens and mask to be sorted ascending. With a
					// mask, a phrase is kept only when its first token is in Tokens and its second
					// is not in mask. Example: Tokens {5,9} and mask {7} keep {5,6} and drop
					// {5,7,8} and {3,6}.
					if (mask == null || Array.BinarySearch(Tokens, keyword)>=0 && Array.BinarySearch(mask, posibility[1])<0)
					{
						List<int[]> list;
						if (possibilities.TryGetValue(keyword, out list))
						{
							list.Add(posibility);
						}
						else
						{
							possibilities.Add(keyword, new List<int[]>(){posibility});
						}
					}
				}
			}

			/// <summary>
			/// An empty array, or one whose first element is 1 or 48, counts as unrestricted.
			/// CloseOneOf and EndMergeActions put a leading 1 on a mask to mark it unrestricted.
			/// </summary>
			static bool IsUnrestrictedMask(int[] targetType)
			{
				return targetType.Length == 0 || targetType[0] == 1 || targetType[0] == 48;
			}
		}
		/// <summary>
		/// A stack of ParseActions paired with a sorted set of the locations that hold an action
		/// with an error. Push, Pop, SetError and Clear keep the set in step, so HasErrorAt needs
		/// no scan.
		/// </summary>
		class ActionStack
		{
			readonly Stack<ParseAction> actions = new Stack<ParseAction>();
			/// <summary>
			/// Point has no ordering of its own, so PointComparer supplies the one the sorted set
			/// needs.
			/// </summary>
			readonly SortedSet<Point> errorLocations = new SortedSet<Point>(new PointComparer());

			public int Count()
			{
				return actions.Count;
			}

			public void Push(ParseAction action)
			{
				if (action.Error != null)
				{
					errorLocations.Add(action.Location);
				}
				actions.Push(action);
			}

			public ParseAction Pop()
			{
				ParseAction res = actions.Pop();
				if (res.Error != null)
				{
					errorLocations.Remove(res.Location);
				}
				return res;
			}
			public ParseAction Peek()
			{
				return actions.Peek();
			}
			public Boolean HasErrorAt(Point location)
			{
				return errorLocations.Contains(location);
			}
			public void Clear()
			{
				actions.Clear();
				errorLocations.Clear();
			}

			public void SetError(Devart.Shell.IError error)
			{
				// Only missing-item, expected-token and general error categories are attached; any
				// other category is ignored. Peek throws on an empty stack, so callers check Count
				// first, as OnSyntaxError does.
				if ((error.Category == Devart.Shell.ErrorCategory.MissingItem)
				        || (error.Category == Devart.Shell.ErrorCategory.ExpectedTokens)
				        || (error.Category == Devart.Shell.ErrorCategory.Error))
				{
					ParseAction current = actions.Peek();
					current.Error = error;
					errorLocations.Add(current.Location);
				}
			}

			public ParseAction[] ToArray()
			{
				return actions.ToArray();
			}
		}
		#endregion

		#region Fields
		/// <summary>
		/// Action codes the parser passes to DoAction: Prefix plus the offsets 1 through 15.
		/// </summary>
		const uint SqlActionPrefix = 131072;
		const uint OperationStart = 131073;
		const uint OperationFinish = 131074;
		const uint KeywordList = 131075;
		const uint ClauseLevelInc = 131076;
		const uint ClauseLevelDec = 131077;
		const uint ClauseComplete = 131078;
		const uint ClauseStart = 131079;
		const uint SqlError = 131080;
		const uint AnsiQuotedIdentifier = 131081;
		const uint OneOfClose = 131082;
		const uint ListMultiple = 131083;
		const uint ListSingle = 131084;
		const uint ClauseOperator = 131085;
		const uint KeywordOverwrite = 131086;
		const uint StandardCompleteFinish = 131087;

		/// <summary>
		/// EofTokenType is -1, the lookahead value Antlr returns at end of input.
		/// </summary>
		const int EofTokenType = -1;
		const int IdentifierToken = 15;
		const int QuotedIdentifierToken = 20;
		const int EndOfScriptToken = 44;
		const int DeclareToken = 55;

		readonly IIocContainer container;
		readonly IZalbeLiaWindowHost windowHost;
		readonly SqlSyntaxSchema syntaxSchema;
		readonly ZalbeLiaOptionGroup options;
		private bool clauseCompleteSupported;

		/// <summary>
		/// Filled by KeywordList and ClauseLevelInc during a parse. ntij reads the top entry and
		/// then clears the stack.
		/// </summary>
		readonly Stack<ContextItem> contextItems = new Stack<ContextItem>();
		readonly Stack<OperationMode> operationModes = new Stack<OperationMode>();
		/// <summary>
		/// Receives actions recorded outside any merge. After the parse, TakeActions pops the
		/// latest of them.
		/// </summary>
		readonly ActionStack rootActions = new ActionStack();
		/// <summary>
		/// One list per open merge. Each list holds the ActionStack of every branch started in that
		/// merge, and the last one is the branch in progress.
		/// </summary>
		readonly Stack<List<ActionStack>> mergeBranches = new Stack<List<ActionStack>>();
		SqlParser parser;
		ICodeContextsFactory contextsFactory;
		/// <summary>
		/// Set by ListSingle and ListMultiple. CloseOneOf widens a mask only while this is true.
		/// </summary>
		Boolean singleList = true;
		/// <summary>
		/// The cursor position for the current run. ClampToStart and IsBeforeStart compare reported
		/// positions against it.
		/// </summary>
		System.Drawing.Point limitPosition;
		Boolean ansiQuotes;
		readonly ICodeFormatter codeFormatter;
		readonly bool advancedKeywordCompletion;
		readonly bool phraseCompletion;
		/// <summary>
		/// Where new actions go: rootActions, or the latest branch stack while a merge is open.
		/// </summary>
		ActionStack currentActions;
		/// <summary>
		/// Non-null only between StartNewActionsBranch and EndMergeActions. During that span
		/// StartClause pushes levels here, and DecreaseClauseLevel pops them instead of using its
		/// own argument.
		/// </summary>
		Stack<int> clauseLevels = null;
		System.Drawing.Point startPosition;
		/// <summary>
		/// Set when a delayed error action was hidden by the previous one, so the OneOfClose that
		/// follows does nothing.
		/// </summary>
		bool skipOneOfClose;
		/// <summary>
		/// Once StandardCompleteFinish arrives, a hiding action no longer takes in phrases from the
		/// action it hides.
		/// </summary>
		bool standardCompleteFinished;
		readonly System.Threading.CancellationToken cancellationToken;
		#endregion

		#region Constructors
		/// <summary>
		/// currentActions starts at rootActions so that actions outside any merge land there. The
		/// option group and feature flags are read once here, so this instance keeps the values it
		/// saw at construction.
		/// </summary>
		public Ytip(IIocContainer builder, IZalbeLiaWindowHost window, System.Threading.CancellationToken cancellationToken)
		{
			container = builder;
			windowHost = window;
			this.cancellationToken = cancellationToken;
			
			options = (ZalbeLiaOptionGroup)ServiceManager.Options.GetOptionGroup("ZalbeLiaOptions");
			codeFormatter = builder.Resolve<ICodeFormatter>();
			syntaxSchema = (SqlSyntaxSchema)builder.Resolve<ISyntaxSchema>();
			currentActions = rootActions;
			advancedKeywordCompletion = ServiceManager.Features.IsAvailable("AdvancedKeywordCompletion");
			phraseCompletion = ServiceManager.Features.IsAvailable("PhraseCompletion");
		}
		#endregion

		SqlParser GetParser(ISqlScriptState scriptState)
		{
			IServerInformation serverInfo = ((IDbEditorSource)windowHost.EditorSource).ServerInformation;
			// Empty and null both mean plain SQL, so an empty string takes the ISqlParser branch
			// below.
			string injectionLanguage = string.IsNullOrEmpty(scriptState.InjectionLanguage) ? null : scriptState.InjectionLanguage;
			// A parser is rebuilt when there is none, when its language name differs, when the
			// injection language in its script state differs, or when a non-null server info
			// differs from its own. A null server info does not force a rebuild by itself.
			if (parser == null || parser.LanguageName != injectionLanguage
				|| injectionLanguage != null && injectionLanguage != parser.ScriptState.InjectionLanguage
				|| serverInfo != null && parser.ServerInformation != serverInfo)
			{
				parser = injectionLanguage == null ? (SqlParser)ServiceManager.GetService<ILanguageService>().Resolve<ISqlParser>(serverInfo, (object)null)
				                              : (SqlParser)ServiceManager.GetService<ILanguageService>().Resolve<IInjectionParser>(serverInfo, injectionLanguage, (object)null);
				parser.ServerInformation = serverInfo;
				// The contexts factory is resolved again along with the parser so that both follow
				// the same server info.
				contextsFactory = ServiceManager.GetService<ILanguageService>().Resolve<ICodeContextsFactory>(serverInfo, container);
			}
			return parser;
		}

		ICodeContextsFactory GetContextsFactory()
		{
			IServerInformation serverInfo = ((IDbEditorSource)windowHost.EditorSource).ServerInformation;
			if (contextsFactory == null)
			{
				contextsFactory = ServiceManager.GetService<ILanguageService>().Resolve<ICodeContextsFactory>(serverInfo, container);
			}
			return contextsFactory;
		}

		/// <summary>
		/// The order is required: ParseActions fills the stacks that CollectKeywords and the
		/// context lookup read. The top context item is used only when UseContextItem accepts it;
		/// otherwise context 0 goes to the factory and no types are added.
		/// </summary>
		public ICodeContext ntij(ITokenStreamEx current, ITokenStreamEx previous, Point startPosition, Boolean clauseComplete, ISqlScriptState scriptState, ZalbeLiaFeature a_feature)
		{
			this.ParseActions(startPosition, current, scriptState);
			// The token at the cursor, used to cut phrases, is read from the previous stream, not
			// from the stream that was just parsed.
			ytPP keywords = this.CollectKeywords(startPosition, GetCurrentTokenType(previous, startPosition), a_feature);
			Ytip.ContextItem AllowedTokens = null;
			if (contextItems.Count > 0)
			{
				Ytip.ContextItem curr = contextItems.Peek();
				if (UseContextItem(a_feature, keywords, curr))
				{
					AllowedTokens = curr;
				}
			}
			var codeContexts = AllowedTokens == null ? 0 : AllowedTokens.GetContext();

			ICodeContext res = GetContextsFactory().CreateContext(codeContexts);
			res.Keywords = keywords;
			res.SetProperty("Supported", (Object)IsSupported(keywords));
			// Clause completion is offered only when the parser reported it through ClauseComplete
			// and the caller is not already running clause completion.
			res.SetProperty("SupportsClauseComplete", this.clauseCompleteSupported && !clauseComplete);

			if (AllowedTokens?.GetKeywordToken() != null)
			{
				// Declaration is expected when the overwritten keyword token is EOF or ends after
				// the cursor. Example: an end at (12,3) with the cursor at (5,3) is on the same
				// line with a greater X, so the flag is set.
				var keywordPlace = AllowedTokens.GetKeywordToken().TextSpan.End;
				if (AllowedTokens.GetKeywordToken().Type == EofTokenType
					|| keywordPlace.Y > startPosition.Y || (keywordPlace.Y == startPosition.Y && keywordPlace.X > startPosition.X))
				{
					res.SetProperty("DeclarationExpected", true);
				}
			}

			// This only raises the flag; a true value from the keyword-token test is not lowered
			// here.
			if (keywords.IsDeclarationExpected && !res.GetFlag("DeclarationExpected"))
				res.SetProperty("DeclarationExpected", keywords.IsDeclarationExpected);

			if (AllowedTokens != null && AllowedTokens.GetTypes() != null)
			{
				((CodeContext)res).AddType(AllowedTokens.GetTypes(), null, null, AllowedTokens.GetAdditionalTypes(), null);
			}

			// Reset so the next call starts with no context items and no clause completion
			// support.
			contextItems.Clear();
			this.clauseCompleteSupported = false;
			return res;
		}

		/// <summary>
		/// Returns the type of the first lookahead token. When that type is positive and the cursor
		/// lies inside the token, the type of the token after it (LA(2)) is returned instead,
		/// skipping the token under the cursor.
		/// </summary>
		static int GetCurrentTokenType(ITokenStreamEx current, Point startPosition)
		{
			SqlToken currentToken = current.LT(1) as SqlToken;
			if (currentToken.Type <= 0 || currentToken.TextSpan.Contains(startPosition) != TextPositionRange.Intersection)
			{
				return currentToken.Type;
			}
			return current.LA(2);
		}

		private static bool UseContextItem(ZalbeLiaFeature a_feature, ytPP res, ContextItem AllowedTokens)
		{
			// The top context item counts when an identifier is expected, for RecommendedEndings,
			// when functions are expected in a FunctionExpected context, or for the two raw
			// context values tested here, one of them only under StepOrder.
			return res.IsIdentifierExpected || a_feature == ZalbeLiaFeature.RecommendedEndings ||
			       (res.ExpectedFunctionsNumber > 0 && AllowedTokens.GetContext() == CodeContexts.FunctionExpected) ||
			       ((int)AllowedTokens.GetContext() == 0xcf && a_feature == ZalbeLiaFeature.StepOrder) || ((int)AllowedTokens.GetContext() == 0xce);
		}

		Boolean IsIdentifierToken(int code)
		{
			return code == IdentifierToken || code == QuotedIdentifierToken;
		}
		private void ParseActions(Point startPosition, ITokenStreamEx current, ISqlScriptState scriptState)
		{
			// Per-run flags are reset before parsing, because DoAction changes them while Parse
			// runs.
			cancellationToken.ThrowIfCancellationRequested();
			this.limitPosition = startPosition;
			this.ansiQuotes = false;
			this.singleList = true;
			this.standardCompleteFinished = false;
			SqlParser scriptParser = GetParser(scriptState);

			scriptParser.ScriptState.AnsiQuotes = scriptState.AnsiQuotes;
			scriptParser.TokenStream = current;
			var po = ParseOptions.Default;
			// The cancellation token is handed to the parser too, so a long parse stops when it
			// fires.
			po.CancellationToken = cancellationToken;
			po.Mode = ParseMode.Global;
			po.Request = ParseRequest.ActionsOnly;
			po.StartRule = ((IDbEditorSource)windowHost.EditorSource).StartParseRule;
			// Registered only for this parse and removed in finally, so an exception or a
			// cancellation inside Parse does not leave this object receiving actions from later
			// parses.
			scriptParser.AddActionTarget(this);
			try
			{
				scriptParser.Parse(scriptParser.ScriptState, po);
				
			}
			finally
			{
				
				scriptParser.RemoveActionTarget(this);
			}
		}
		/// <summary>
		/// Pops modes until one started at or before the cursor and either is unfinished or
		/// finished at or after it. Modes popped on the way are discarded. With no such mode, or no
		/// IKeywordsPriorityManager registered, null is passed to ytPP.
		/// </summary>
		IComparer<int> GetKeywordComparer(Point startPosition)
		{
			OperationMode mode = null;
			while (operationModes.Count > 0)
			{
				var currmode = operationModes.Pop();
				if (PointComparer.ComparePoints(currmode.GetFrom(), startPosition) <= 0 && (PointComparer.ComparePoints(currmode.GetTo(), startPosition) >= 0 || !currmode.IsFinished()))
				{
					mode = currmode;
					break;
				}
			}
			IComparer<int> comparerInt = null;
			if (mode != null && container.IsRegistered<IKeywordsPriorityManager>())
			{
				comparerInt = container.Resolve<IKeywordsPriorityManager>().GetComparer(mode.GetName());
			}
			return comparerInt;
		}
		ytPP CollectKeywords(Point startPosition, int current, ZalbeLiaFeature a_feature)
		{
			// Must run first: it pops the actions that the loop below walks through.
			List<ParseAction> actions = this.TakeActions(startPosition);
			IComparer<int> comparerInt = this.GetKeywordComparer(startPosition);
			var keywords = new ytPP(container, this.options, comparerInt);
			var textCase = codeFormatter.Options.GetValue<TextCase>("TextCase_Keyword");
			// Keywords and operators are added only for plain completion or AlterCreate. Other
			// features get only the counters and flags below, which are filled for every feature.
			var isBeginOperation = a_feature == ZalbeLiaFeature.None || a_feature == ZalbeLiaFeature.AlterCreate;
			PhraseMap keywordPossibilities = null;
			// Phrases are gathered only for plain completion, and only when the PhraseCompletion
			// feature is available.
			if (phraseCompletion && a_feature == ZalbeLiaFeature.None)
			{
				keywordPossibilities = new PhraseMap(current);
			}
			foreach (ParseAction action in actions)
			{
				cancellationToken.ThrowIfCancellationRequested();
				int[] possibilities = action.Tokens;
				keywords.YtPi();
				foreach (int t in possibilities)
				{
					cancellationToken.ThrowIfCancellationRequested();
					if (isBeginOperation)
					{
						if (keywordPossibilities != null)
						{
							keywordPossibilities.AddPossibilities(action, t);
						}
						// Keywords are offered only when the schema says the token is a keyword;
						// the end-of-script token is never offered.
						if (syntaxSchema.IsKeyword(t) && !keywords.PtPU(t) && t != EndOfScriptToken)
						{
							keywords.QtPS(CreateKeywordItem(textCase, t));
						}
					}
					// Each expected data type and function token adds one to its counter, and a
					// single DeclareToken or identifier token is enough to raise its flag.
					keywords.ExpectedDataTypesNumber += syntaxSchema.IsDataType(t) ? 1 : 0;
					keywords.ExpectedFunctionsNumber += syntaxSchema.IsFunction(t, true) ? 1 : 0;
					keywords.IsDeclarationExpected |= (t == DeclareToken);
					keywords.IsIdentifierExpected |= IsIdentifierToken(t);
				}

				if (isBeginOperation && action.Operators != null)
				{
					foreach (string s in action.Operators)
					{
						keywords.QtPS( new StringCompletionItem(s));
					}
				}
				keywords.itPD();
			}
			keywords.FtP6();
			if (keywordPossibilities != null)
			{
				ExpandPhrases(keywords, keywordPossibilities, textCase);
			}

			return keywords;
		}

		/// <summary>
		/// Pops root actions from the newest down. Those located after the cursor are skipped. The
		/// first one at or before it fixes the location, and collecting stops at the next one with
		/// a different location. Example: with the cursor at (8,3) and tops at (12,3), (4,3),
		/// (4,3), (2,1), the first is skipped, both (4,3) are taken and (2,1) ends the scan.
		/// </summary>
		List<ParseAction> TakeActions(Point startPosition)
		{
			try
			{
				Point? sameLocationFor = null;
				List<ParseAction> actions = new List<ParseAction>();
				while(rootActions.Count() > 0)
				{
					cancellationToken.ThrowIfCancellationRequested();
					ParseAction item = rootActions.Pop();
					if (item.Location.Y > startPosition.Y ||
						(item.Location.Y == startPosition.Y && item.Location.X > startPosition.X))
					{
						continue;
					}
					else
					{
						// An action recorded under ANSI quotes ends the scan and is not taken.
						if (item.AnsiQuotes)
						{
							break;
						}
						if (sameLocationFor == null)
						{
							sameLocationFor = item.Location;
						}
						else if (item.Location != sameLocationFor)
						{
							break;
						}
					}
					actions.Add(item);
				}
				return actions;
			}
			finally
			{
				// Runs even on cancellation, so actions left by an aborted run are not read by the
				// next call.
				currentActions.Clear();
			}
		}

		KeywordItem CreateKeywordItem(TextCase a_textCase, params int[] phrase)
		{
			// Multi-token phrases become an LtPL holding one cased word per token. Anything else
			// becomes a plain KeywordItem from the first token. A token name such as 'SELECT' has
			// its quotes trimmed before the case is applied.
			if (phraseCompletion && phrase.Length > 1)
			{
				string[] stringValues = new string[phrase.Length];
				for (int i = 0; i < phrase.Length; i++)
				{
					stringValues[i] = codeFormatter.FormatWordCase(syntaxSchema.AntlrTokenNames[phrase[i]].Trim('\''), a_textCase);
				}
				return new LtPL(phrase[0], stringValues, syntaxSchema.GetTokenCategories(phrase[0]));
			}
			return new KeywordItem(phrase[0], codeFormatter.FormatWordCase(syntaxSchema.AntlrTokenNames[phrase[0]].Trim('\''), a_textCase), syntaxSchema.GetTokenCategories(phrase[0]));
		}

		Point ClampToStart(Point location)
		{
			// A position after the cursor is replaced by the cursor, so (20,5) becomes (7,5) when
			// the cursor is at (7,5).
			return PointComparer.ComparePoints(location, this.limitPosition) > 0 ? this.limitPosition : location;
		}

		Boolean IsBeforeStart(Point location)
		{
			// Inclusive: the cursor position itself counts as before the start.
			return (location.Y < this.limitPosition.Y || (location.Y == this.limitPosition.Y && location.X <= this.limitPosition.X));
		}

		Boolean IsAfterParent(Point location, out ContextItem parentItem)
		{
			parentItem = null;
			if (contextItems.Count > 0)
			{
				parentItem = contextItems.Peek();
			}
			// With no parent, any location qualifies. Otherwise the location must not come before
			// the parent's.
			return (parentItem != null ) ? (parentItem.GetLocation().Y < location.Y || (parentItem.GetLocation().Y == location.Y && parentItem.GetLocation().X <= location.X)) : true;
		}

		int StartClause()
		{
			// Returns the level of the top context item, or 0 when there is none, and records it
			// while a merge branch is open.
			int childLevel = (contextItems.Count > 0) ? contextItems.Peek().GetLevel() : 0;
			if (clauseLevels != null)
			{
				clauseLevels.Push(childLevel);
			}
			return childLevel;
		}

		void StartOperation(string s, System.Drawing.Point startPosition)
		{
			// Finished modes on top are discarded first, so the stack holds at most one finished
			// mode at its top.
			while (this.operationModes.Count > 0 && this.operationModes.Peek().IsFinished())
			{
				this.operationModes.Pop();
			}
			this.operationModes.Push(new OperationMode(s, startPosition));
		}

		void FinishOperation(Point location)
		{
			if (this.operationModes.Count > 0)
			{
				OperationMode mode = this.operationModes.Peek();
				mode.SetTo(location);
				mode.SetFinished(true);
			}
		}

		/// <summary>
		/// Opens a context only at or before the cursor and not before its parent. Its level is one
		/// more than the parent's, or 1 when there is no parent.
		/// </summary>
		void AddKeywordList(CodeContexts AllowedTokens, Point location, int token__)
		{
			ContextItem parentItem;
			if (IsBeforeStart(location) && IsAfterParent(location, out parentItem))
			{
				int childLevel = ((parentItem != null) ? parentItem.GetLevel()+1 : 1);
				ContextItem item = new ContextItem(location, AllowedTokens, childLevel);
				
				item.SetClosingToken(token__);
				parentItem = item;
				contextItems.Push(parentItem);
			}
		}

		void IncreaseClauseLevel(object[] args)
		{
			Point location = this.ClampToStart((Point)args[0]);
			ContextItem parent;
			// Needs an existing parent and inherits its context. args[1] and args[2], when
			// present, become the type sets, and a value that is not a BitSet becomes null.
			if (IsBeforeStart(location) && contextItems.Count > 0 && IsAfterParent(location, out parent))
			{
				int childLevel = parent.GetLevel() + 1;
				ContextItem item = new ContextItem(location, parent.GetContext(), childLevel);
				if (args.Length > 1)
				{
					item.SetTypes(args[1] as Devart.Shell.Common.BitSet);
					if (args.Length > 2)
					{
						item.SetAdditionalTypes(args[2] as Devart.Shell.Common.BitSet);
					}
				}
				contextItems.Push(item);
			}
		}

		Boolean TryPopContextItem()
		{
			int parentType = contextItems.Peek().GetClosingToken();
			// Pops when no closing token was given (0) or when the next lookahead token is that
			// closing token. Otherwise the item stays.
			Boolean removeParent = parentType == 0 || ((Antlr.Runtime.Parser)parser).TokenStream.LA(1) == parentType;
			if (removeParent)
			{
				contextItems.Pop();
			}
			return removeParent;
		}

		/// <summary>
		/// Without args, the top item is tried once unless the input is at EOF. With args, items
		/// deeper than parentLevel, or also at it when inclusive, are popped until one refuses.
		/// Example: levels 3, 2, 1 from the top with parentLevel 1 pop 3 and 2 and stop at 1.
		/// </summary>
		void PopContextItems(Boolean hasArgs, int parentLevel, Boolean inclusive)
		{
			if (contextItems.Count == 0)
			{
				return;
			}
			if (!hasArgs)
			{
				if (((Antlr.Runtime.Parser)parser).TokenStream.LA(1) != EofTokenType)
				{
					TryPopContextItem();
				}
			}
			else
			{
				if (parentLevel >= 0)
				{
					while (contextItems.Count > 0)
					{
						ContextItem item = contextItems.Peek();
						if (item.GetLevel() > parentLevel || inclusive && item.GetLevel() == parentLevel)
						{
							if (!TryPopContextItem())
							{
								break;
							}
						}
						else
						{
							break;
						}
					}
				}
			}
		}

		void DecreaseClauseLevel(object[] args)
		{
			Boolean hasArgs = args.Length != 0;
			Boolean inclusive = false;
			int parentLevel;
			if (hasArgs)
			{
				// While a merge branch is open, the level saved by StartClause replaces args[0].
				parentLevel = (clauseLevels != null) ? clauseLevels.Pop() : (int)args[0];
				if (args.Length > 1)
					inclusive = (Boolean)args[1];
			}
			else
			{
				if (contextItems.Count == 0)
					return;
				parentLevel = contextItems.Peek().GetLevel() - 1;
			}
			PopContextItems(hasArgs, parentLevel, inclusive);
		}

		/// <summary>
		/// Acts only when the top action is delayed and sits exactly at this location. It then
		/// becomes non-delayed, and delayed, error-free actions beneath it are dropped. Peek
		/// requires a non-empty stack.
		/// </summary>
		void CloseOneOf(Point current, Boolean completeAllowed)
		{
			if (this.skipOneOfClose) return;

			ParseAction lastAction = this.currentActions.Peek();
			if (lastAction.IsDelayed && lastAction.Location == current)
			{//closing error action
				this.currentActions.Pop();
				lastAction.IsDelayed = false;

				if (!lastAction.IsUnrestricted() && completeAllowed && this.singleList)
				{
					// Widens a restricted mask by putting 1 in front: {5,9} becomes {1,5,9}, which
					// IsUnrestrictedMask treats as unrestricted.
					int oldLength = lastAction.Tokens.Length;
					int[] newMask = new int[oldLength + 1];
					Array.Copy(lastAction.Tokens, 0, newMask, 1, oldLength);
					newMask[0] = 1;
					lastAction.Tokens = newMask;
				}
				
				if (currentActions.Count() > 0)
				{
					GetLastAction(true, this.currentActions);
				}
				this.currentActions.Push(lastAction);
			}
		}

		/// <summary>
		/// A non-delayed error first drops delayed, error-free actions from the top. If the last
		/// action hides the new one, the new one is not pushed; its phrases may still be merged
		/// into the last action when both share a location.
		/// </summary>
		void AddErrorAction(Point currentLocation, int[] keyWords, Boolean isDelayed, int[][] possibilities)
		{
			this.skipOneOfClose = false;
			ParseAction lastAction = this.GetLastAction(!isDelayed, this.currentActions);
			if (this.HidesNewAction(lastAction, currentLocation))
			{
				this.skipOneOfClose = isDelayed;
				if (!this.standardCompleteFinished && lastAction != null && possibilities != null && possibilities.Length > 0 && currentLocation == lastAction.Location)
				{
					// The new action's tokens serve as the mask, so a merged phrase keeps only
					// tokens the last action expects and loses phrases that continue with one of
					// the new tokens.
					lastAction.AddPossibilities(possibilities, keyWords);
				}
				return;
			}
			ParseAction action = new ParseAction(currentLocation, keyWords, isDelayed, this.ansiQuotes, possibilities);
			this.currentActions.Push(action);
		}
		void AddOperatorAction(Point a_location, string[] _OPERATOR)
		{
			ParseAction action = new ParseAction(a_location, _OPERATOR);
			this.currentActions.Push(action);
		}
		/// <summary>
		/// A last action that lies later than the new location hides it: (10,4) hides (3,4). At the
		/// same location it hides the new one only when HasPriority holds; an earlier one never
		/// hides it.
		/// </summary>
		Boolean HidesNewAction(ParseAction lastAction, Point startLocation)
		{

			if (lastAction == null)
			{
				return false;
			}
			else
			{
				Point point = lastAction.Location;
				if (point.Y <= startLocation.Y)
				{
					return point.Y == startLocation.Y && point.X > startLocation.X ? true : point == startLocation && this.HasPriority(lastAction);
				}
				else
				{
					return true;
				}
			}
		}

		Boolean HasPriority(ParseAction lastAction)
		{
			// A restricted mask, or an error recorded at that location in the current stack, gives
			// the existing action priority.
			return !lastAction.IsUnrestricted() || this.currentActions.HasErrorAt(lastAction.Location);
		}

		/// <summary>
		/// With removeDelayed, pops delayed actions that have no error until it meets a non-delayed
		/// or erroneous one. It returns null when the stack is or becomes empty.
		/// </summary>
		ParseAction GetLastAction(Boolean removeDelayed, ActionStack a_qu)
		{
			if (a_qu.Count() == 0)
			{
				return null;
			}
			ParseAction result = a_qu.Peek();
			if (removeDelayed)
			{
				while (result.IsDelayed && result.Error == null)
				{
					a_qu.Pop();
					result = a_qu.Count() > 0 ? a_qu.Peek() : null;
					if (result == null)
					{
						break;
					}
				}
			}
			return result;
		}
		#region Basic Methods
		#region ISyntaxActionTarget Members
		public uint Prefix
		{
			get
			{
				return SqlActionPrefix;
			}
		}

		public void BeginMergeActions()
		{
			// Each merge gets a new list of branch stacks; merges can nest.
			this.mergeBranches.Push(new List<ActionStack>());
		}


		/// <summary>
		/// The parent is rootActions at the outer level, or the last branch of the enclosing merge,
		/// which sits one below the top list. The new branch is seeded with the parent's last
		/// non-delayed action, and delayed, error-free actions are popped from the parent while it
		/// is found.
		/// </summary>
		public void StartNewActionsBranch(String a_branchKey)
		{
			if (clauseLevels != null)
				clauseLevels.Clear();
			clauseLevels = new Stack<int>();
			var parent = rootActions;
			if (mergeBranches.Count > 1)
			{
				List<ActionStack> t = mergeBranches.Pop();
				List<ActionStack> p = mergeBranches.Peek();
				parent = p[p.Count - 1];
				mergeBranches.Push(t);
			}
			var ancestorAction = GetLastAction(true, parent);
			this.currentActions = new ActionStack();
			mergeBranches.Peek().Add(this.currentActions);
			if (ancestorAction != null)
			{
				currentActions.Push(ancestorAction);
			}

		}
		/// <summary>
		/// Restores currentActions to the enclosing branch or to rootActions, then moves each
		/// branch's own actions onto it in location order and ends with a marker action.
		/// </summary>
		public void EndMergeActions()
		{
			if (clauseLevels != null)
				clauseLevels.Clear();
			clauseLevels = null;
			List<Ytip.ActionStack> branches = mergeBranches.Pop();
			if (mergeBranches.Count > 0)
			{
				List<Ytip.ActionStack> parents = mergeBranches.Peek();
				currentActions = parents[parents.Count - 1];
			}
			else
			{
				currentActions = rootActions;
			}
			List<Ytip.ParseAction> mergeResult = new List<ParseAction>(mergeBranches.Count * 2);
			// When the restored stack has actions, each branch is taken to hold its seed at the
			// bottom. parentLevel 1 leaves that seed in place and takes only the actions above it.
			int parentLevel = currentActions.Count() > 0 ? 1 : 0;
			Boolean location_has_delayed = false;
			System.Drawing.Point mergeLocation = System.Drawing.Point.Empty;
			
			foreach (Ytip.ActionStack branch in branches)
			{
				if (branch.Count() > parentLevel)
				{
					int index = mergeResult.Count;
					Ytip.ParseAction action = branch.Pop();
					Point location = action.Location;
					// mergeLocation follows the latest top location over all branches. Moving it
					// forward clears the flag, which concerns only actions at that location.
					if (mergeLocation.Y < location.Y ||
					    (mergeLocation.Y == location.Y && mergeLocation.X < location.X))
					{
						mergeLocation = location;
						location_has_delayed = false;
					}
					location_has_delayed |= (mergeLocation == location && action.IsUnrestricted());
					
					mergeResult.Add(action);
					Boolean hasBranch = action.Error != null;
					while (branch.Count() > parentLevel)
					{
						action = branch.Pop();
						// Below the top, an unrestricted action at the merge location counts only
						// while every action above it in this branch had an error at that
						// location.
						location_has_delayed |=
							(mergeLocation == action.Location && action.IsUnrestricted()) && hasBranch;
						hasBranch &= action.Error != null && mergeLocation == action.Location;
						// Each lower action is inserted at index, before those already taken, so
						// the branch keeps its bottom-to-top order.
						mergeResult.Insert(index, action);
					}
					if (parentLevel > 0)
					{
						location_has_delayed |= branch.Peek().IsUnrestricted();
					}
				}
			}
			// A stable sort keeps branch order among actions at the same location.
			Algorithms.StableSortInPlace(mergeResult, new Ytip.ActionLocationComparer());
			foreach (Ytip.ParseAction action in mergeResult)
			{
				currentActions.Push(action);
			}
			if (mergeResult.Count > 0)
			{
				// The marker copies the last merged location and its phrases. Its mask is {1},
				// unrestricted, when an unrestricted action was found at the merge location, and
				// {0} otherwise. Pushed last, it is the first action GetLastAction meets.
				Ytip.ParseAction lastAction = new Ytip.ParseAction(mergeResult[mergeResult.Count - 1], new int[] { location_has_delayed ? 1 : 0 }, false, ansiQuotes);
				currentActions.Push(lastAction);
			}
		}

		sealed class ActionLocationComparer : IComparer<Ytip.ParseAction>
		{
			#region Methods
			public int Compare(Ytip.ParseAction x, Ytip.ParseAction y)
			{
				// Orders by line (Y), then by column (X).
				int comparisonResult = x.Location.Y - y.Location.Y;
				if (comparisonResult == 0)
				{
					comparisonResult = x.Location.X - y.Location.X;
				}
				return comparisonResult;
			}
			#endregion
		}

		public object DoAction(uint action, object[] args)
		{
			object res = null;
			switch (action)
			{

				case OperationStart:
					// Each position from the parser is clamped to the cursor before it is stored.
					this.StartOperation(args[0].ToString(), ClampToStart((System.Drawing.Point)args[1]));
					break;
				case OperationFinish:
					this.FinishOperation(ClampToStart((System.Drawing.Point)args[0]));
					break;
				case ClauseStart:
					// The level goes back to the parser as the action result.
					res = StartClause(); ;
					break;
				case KeywordList:
					AddKeywordList((CodeContexts)args[0], ClampToStart((System.Drawing.Point)args[1]), args.Length > 2 ? (int)args[2] : 0);
						break;
				case ClauseLevelInc:
					IncreaseClauseLevel(args);
						break;
				case ClauseLevelDec:
					DecreaseClauseLevel(args);
						break;
				case SqlError:
					// args[2] is read as the delayed flag only when four arguments are passed;
					// args[3] holds the phrases.
					AddErrorAction(this.ClampToStart((Point)args[0]), (int[])args[1], args.Length == 4 ? (bool)args[2] : false, (int[][])args[3]);
						break;
				case ClauseOperator:
					AddOperatorAction(this.ClampToStart((Point)args[0]), (string[])args[1]);
					break;
				case OneOfClose:
						CloseOneOf(this.ClampToStart((Point)args[0]), (bool)args[1]);
						break;
				case ListSingle:
					singleList = true;
						break;
				case ListMultiple:
					singleList = false;
					break;
				case AnsiQuotedIdentifier:
					// While advanced keyword completion is on, the flag is not changed, but its
					// current value is still returned.
					if (!advancedKeywordCompletion && args.Length > 0)
					{
						ansiQuotes = (bool)args[0];
					}
					res = this.ansiQuotes;
						break;
				case ClauseComplete:
					this.clauseCompleteSupported = (bool) args[0];
					break;
				case KeywordOverwrite:
					if (contextItems.Count > 0)
						contextItems.Peek().SetKeywordToken((SqlToken)args[0]);
					break;
				case StandardCompleteFinish:
					standardCompleteFinished = true;
					break;
			}
			return res;
		}

		/// <summary>
		/// An error with no action on the stack is dropped, because SetError needs a top action to
		/// attach to.
		/// </summary>
		public void OnSyntaxError(Devart.Shell.IError error)
		{
			if (currentActions.Count() > 0)
			{
				currentActions.SetError(error);
			}
		}

		public System.Drawing.Point StartPosition
		{
			get { return this.startPosition; }
			private set { this.startPosition = value; }
		}
		#endregion
		Boolean IsSupported(ytPP ytpp)
	        {
	            // Supported whenever advanced completion is on, any keyword was found, or an
	            // identifier is expected.
	            return advancedKeywordCompletion || ytpp.Count > 0 || ytpp.IsIdentifierExpected;
	        }

		/// <summary>
		/// One set with a single phrase and no kept original replaces the keyword in place.
		/// Otherwise every phrase is inserted after the keyword in text order, and the keyword is
		/// then removed unless it must be kept or the phrases differ in their second token.
		/// </summary>
		void ExpandPhrases(ytPP ytpp, PhraseMap posibilities, TextCase a_textCase)
	        {
	            for (int i = 0; i < ytpp.Count; i++)
	            {
	                SequenceSet item;
	                if (posibilities.TryGetValue(ytpp[i].Token, out item) && item.IsEnabled())
	                {   
	                    if (item.Count == 1 && !item.KeepsOriginal())
	                    {//single possibility replace the original
	                        ytpp[i] = CreateKeywordItem(a_textCase, item.First().GetTokens());
	                    }
	                    else
	                    {//many possibilities insert below original
	                        int insertedCount = 0;
	                        int secondTokenId = 0;
	                        Boolean removeOriginal = true;
	                        // Select is lazy, so insertedCount and removeOriginal are updated only
	                        // while InsertRange enumerates the ordered phrases. They are therefore
	                        // complete only after that call.
	                        IEnumerable<KeywordItem> possibilities = item.Select(p =>
	                            {
	                                insertedCount++;
	                                if (secondTokenId == 0)
	                                {
	                                    secondTokenId = p.GetTokens()[1];
	                                }
	                                else
	                                {
	                                    removeOriginal &= (secondTokenId == p.GetTokens()[1]);
	                                }
	                                return this.CreateKeywordItem(a_textCase, p.GetTokens());
	                            });
	                        ytpp.InsertRange(i + 1, possibilities.OrderBy(f => (string) f.Text));
	                        // removeOriginal stays true only while every phrase shares the same
	                        // second token. The original is removed only when every phrase shares
	                        // it, so the keyword alone is then not offered.
	                        if (!item.KeepsOriginal() && removeOriginal)
	                        {
	                            ytpp.RemoveAt(i);
	                            i--;
	                        }
	                        // Skips the inserted phrases. With the keyword at i = 2 and three
	                        // phrases, removing it gives i = 1 + 3 = 4, and the loop moves on to
	                        // 5, the first item after the phrases at 2 to 4. Without removal i
	                        // becomes 5, and the next item read is 6.
	                        i += insertedCount;
	                    }
	                }
	            }
	        }
		#endregion
    }
}
