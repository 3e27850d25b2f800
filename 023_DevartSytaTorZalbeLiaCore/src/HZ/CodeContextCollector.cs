/*
 * Works out what the editor should offer at the caret. It attaches itself to a SQL parser, runs a
 * declaration-only parse, and records three things through parser callbacks: a stack of context
 * frames, a stack of expected-token sets keyed by position, and a stack of token-set ranges.
 * GetCodeContext drives the whole sequence. ParseScript fills the stacks; CollectKeywords drains
 * the expected-token stack into a keyword list; TakeContextFrames pops frames to choose the
 * innermost accepted context, and the result is built from both. Parser branches get their own
 * expected-token stacks, merged back by EndMergeActions. Positions past the caret are clamped to
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using Antlr.Runtime;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.Shell;
using Devart.Shell.Common;
using Wintellect.PowerCollections;

using CodeContext = Devart.SytaTor.ZalbeLia.CodeContext;
using SqlToken = Devart.SytaTor.LanguageService.Lexer.SqlToken;
using ICloneable = System.ICloneable;
using Devart.SytaTor.ZalbeLia.Core;
using ContextProcessData = Devart.SytaTor.ZalbeLia.Core.ContextDetection.ContextProcessData;
using KeywordItem = Devart.SytaTor.ZalbeLia.Core.Features.Common.KeywordItem;
using ZalbeLiaOptionGroup = Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.ZalbeLiaOptionGroup;
using Devart.SytaTor.CodeDom;

namespace HZ
{
	/// <summary>
	/// Receives parser actions through DoAction, OnSyntaxError and the merge-branch callbacks, and
	/// answers completion requests through GetCodeContext.
	/// </summary>
	internal class CodeContextCollector : ISyntaxActionTargetEx, IDelayedSyntaxActionTarget
	{
		private readonly IIocContainer container;

		private readonly IZalbeLiaWindowHost host;

		private readonly SqlSyntaxSchema syntaxSchema;

		private readonly ZalbeLiaOptionGroup options;

		/// <summary>
		/// Set by one parser action, reported by GetCodeContext (only when no search criteria
		/// exist) and reset to false after each call.
		/// </summary>
		private bool supportsClauseComplete;

		/// <summary>
		/// Cached parser. GetParser replaces it when the language, injection language or server
		/// information changes.
		/// </summary>
		private ISqlParser parser;

		private readonly ICodeContextsFactory contextsFactory;

		/// <summary>
		/// Upper bound for every position reported by the parser; set by ParseScript before
		/// parsing.
		/// </summary>
		private Point caretPosition;

		/// <summary>
		/// Stamped onto each new ExpectedTokens as its stop marker; TakeExpectedTokens stops at the
		/// first stop entry it meets.
		/// </summary>
		private bool stopExpected;

		/// <summary>
		/// Stack that receives expected-token sets: rootTokens outside any merge, otherwise the
		/// stack of the active branch.
		/// </summary>
		private ExpectedTokensStack currentTokens;

		/// <summary>
		/// Non-null only between StartNewActionsBranch and EndMergeActions; while set,
		/// PushCurrentDepth records depths here and EndContext pops them instead of reading its
		/// depth argument.
		/// </summary>
		private Stack<int> branchDepths;

		/// <summary>
		/// Set when an open expected-token set was not pushed, so that the matching close action is
		/// ignored rather than closing an older entry.
		/// </summary>
		private bool suppressClose;

		private readonly ICodeFormatter codeFormatter;

		private readonly bool advancedKeywordCompletion;

		private readonly bool phraseCompletion;

		private readonly CancellationToken cancellationToken;

		private Point startPosition;

		/// <summary>
		/// Frames are pushed in non-decreasing position order (see CanPushFrame); each frame's
		/// depth is one more than the frame below it.
		/// </summary>
		private readonly Stack<ContextFrame> contextStack = new Stack<ContextFrame>();

		/// <summary>
		/// Ranges recorded by the begin/end token-set actions; GetKeywordComparer picks the one
		/// around the caret.
		/// </summary>
		private readonly Stack<TokenSetRange> tokenSetStack = new Stack<TokenSetRange>();

		private readonly ExpectedTokensStack rootTokens = new ExpectedTokensStack();

		/// <summary>
		/// One list per open merge, holding one expected-token stack per branch, in branch order.
		/// </summary>
		private readonly Stack<List<ExpectedTokensStack>> mergeBranches = new Stack<List<ExpectedTokensStack>>();

		/// <summary>
		/// Cleared and restored by two parser actions; while false, closing an expected-token set
		/// cannot mark it completed.
		/// </summary>
		private bool completionEnabled = true;

		public CodeContextCollector(IIocContainer container, IZalbeLiaWindowHost host, CancellationToken ct)
		{
			this.container = container;
			this.contextsFactory = container.Resolve<ICodeContextsFactory>();
			this.host = host;
			this.cancellationToken = ct;
			this.options = (ZalbeLiaOptionGroup)ServiceManager.Options.GetOptionGroup("ZalbeLiaOptions");
			this.codeFormatter = container.Resolve<ICodeFormatter>();

			this.syntaxSchema = (SqlSyntaxSchema)container.Resolve<ISyntaxSchema>();

			// Until a merge starts, expected tokens go straight to the root stack that
			// TakeExpectedTokens reads.
			this.currentTokens = this.rootTokens;

			this.advancedKeywordCompletion = ServiceManager.Features.IsAvailable("AdvancedKeywordCompletion");
			this.phraseCompletion = ServiceManager.Features.IsAvailable("PhraseCompletion");
		}

		/// <summary>
		/// Reuses the cached parser unless its language or server information no longer matches the
		/// script state.
		/// </summary>
		private ISqlParser GetParser(ISqlScriptState scriptState)
		{
			IServerInformation serverInformation = ((IDbEditorSource)this.host.EditorSource).ServerInformation;
			// When the server information carries a parser id different from the script's, the id
			// is set on a clone rather than on the editor source's object.
			if (serverInformation != null && ((IPropertyProvider)serverInformation).IsPropertySupported("ParserID") && !scriptState.ParserId.Equals(((IPropertyProvider)serverInformation).GetProperty("ParserID")))
			{
				ICloneable cloneable = serverInformation as ICloneable;
				if (cloneable != null)
				{
					serverInformation = (IServerInformation)cloneable.Clone();
					((IPropertyProvider)serverInformation).SetProperty("ParserID", scriptState.ParserId);
				}
			}
			string text = string.IsNullOrEmpty(scriptState.InjectionLanguage) ? null : scriptState.InjectionLanguage;
			// A new parser is resolved when none exists, when the language name differs from the
			// injection language (null for plain SQL), or when the server information differs by
			// reference. A freshly cloned server information is a new reference, so it always
			// leads to a new parser.
			if (this.parser == null || this.parser.LanguageName != text || text != null && text != this.parser.ScriptState.InjectionLanguage || serverInformation != null && this.parser.ServerInformation != serverInformation)
			{
				ILanguageService service = ServiceManager.GetService<ILanguageService>();
				this.parser = ((text != null) ? service.Resolve<IInjectionParser>(serverInformation, text, new object[1]) : service.Resolve<ISqlParser>(serverInformation, new object[1]));
			}
			return this.parser;
		}

		/// <summary>
		/// Parses up to the caret, collects keywords, picks the context frame and builds the code
		/// context. Frames and the clause-complete flag are reset before returning, so each call
		/// starts from a clean frame stack.
		/// </summary>
		public ICodeContext GetCodeContext(ITokenStreamEx tokens, ITokenStreamEx lookaheadTokens, ContextProcessData data, ISqlScriptState scriptState, StartParseRule startRule)
		{
			Point point = data.RelativePosition;
			List<CriteriaInfo> searchCriteria = data.Context.SyntaxContext.SearchCriteria;
			bool hasCriteria = searchCriteria != null && searchCriteria.Count > 0;
			this.ParseScript(point, tokens, scriptState, startRule);
			// The token type at or just after the caret feeds phrase expansion in CollectKeywords.
			int nextToken = CodeContextCollector.GetCurrentTokenType(lookaheadTokens, point);
			KeywordList keywords = this.CollectKeywords(point, nextToken, data.Request.Feature);
			List<ContextFrame> frames = this.TakeContextFrames(data.Request.Feature, keywords);
			// TakeContextFrames pops innermost-first, so the last element is the accepted
			// non-transparent frame. The earlier ones are transparent frames that were above it. A
			// null or empty result gives CodeContexts.None.
			ContextFrame frame = ((frames != null) ? frames.LastOrDefault<ContextFrame>() : null);
			Devart.SytaTor.ZalbeLia.CodeContexts value = ((frame != null) ? frame.GetContext() : CodeContexts.None);

			CodeContext codeContext = (CodeContext)this.contextsFactory.CreateContext(value, this.parser.LanguageName);
			if ((frames != null ? frames.Count : 0) > 1)
			{
				// Each transparent frame popped before the accepted one extends the main context.
				foreach (ContextFrame outerFrame in frames.Take(frames.Count - 1))
				{
					ICodeContext outerContext = this.contextsFactory.CreateContext(outerFrame.GetContext(), this.parser.LanguageName);
					codeContext.Extend(outerContext);
				}
			}
			codeContext.Keywords = keywords;
			codeContext.SetProperty("Supported", this.IsCompletionSupported(keywords));
			codeContext.SetProperty("SupportsClauseComplete", this.supportsClauseComplete && !hasCriteria);
			if (!string.IsNullOrEmpty((frame != null) ? frame.GetPropertyName() : null))
			{
				codeContext.SetProperty(frame.GetPropertyName(), true);
			}
			// The frame's token marks a declaration as expected if it is the end-of-stream token
			// (type -1) or ends after the caret. Example: caret (3,5) and token end (7,5) give X 7
			// > 3 on the same line, so the property is set.
			if (frame != null && frame.GetToken() != null)
			{
				Point end = frame.GetToken().TextSpan.End;
				if (frame.GetToken().Type == -1 || end.Y > point.Y || (end.Y == point.Y && end.X > point.X))
				{
					codeContext.SetProperty("DeclarationExpected", true);
				}
			}
			// The keyword list's own declaration flag only adds the property when the frame check
			// above did not already set it.
			if (keywords.IsDeclarationExpected && !codeContext.GetFlag("DeclarationExpected"))
			{
				codeContext.SetProperty("DeclarationExpected", keywords.IsDeclarationExpected);
			}
			// Copies the frame's type sets, if any, onto the context.
			frame?.ApplyTo((CodeContext)codeContext);
			this.contextStack.Clear();
			this.supportsClauseComplete = false;
			return codeContext;
		}

		/// <summary>
		/// Returns the type of LT(1) when it is end-of-stream or invalid (type 0 or less), or when
		/// its span check against the caret returns non-zero; otherwise returns the type of the
		/// token after it.
		/// </summary>
		private static int GetCurrentTokenType(ITokenStreamEx tokens, Point position)
		{
			SqlToken sqlToken = tokens.LT(1) as SqlToken;
			if (sqlToken.Type <= 0 || sqlToken.TextSpan.Contains(position) != 0)
			{
				return sqlToken.Type;
			}
			return tokens.LT(2).Type;
		}

		/// <summary>
		/// Decides whether a non-transparent frame may be used. It is accepted when identifiers are
		/// expected, for the join-clause feature, for a function-call frame when functions are
		/// expected, or for an unqualified join under the table-reference feature. Otherwise its
		/// context must be one of the listed statement and clause contexts. A rejected frame makes
		/// TakeContextFrames return null.
		/// </summary>
		private static bool IsContextAccepted(ZalbeLiaFeature feature, KeywordList keywords, ContextFrame frame)
		{
			return keywords.IsIdentifierExpected || feature == ZalbeLiaFeature.JoinClause || (keywords.ExpectedFunctionsNumber > 0 && frame.GetContext() == CodeContexts.N_FUNCTION_CALL) || (frame.GetContext() == CodeContexts.N_UNQUALIFIED_JOIN && feature == ZalbeLiaFeature.TableReferenceClauses) || frame.GetContext() == CodeContexts.N_MERGE_UPDATE_ACTION || frame.GetContext() == CodeContexts.N_INTO_CLAUSE || frame.GetContext() == CodeContexts.N_OUTPUT_INTO_CLAUSE || frame.GetContext() == CodeContexts.N_OVER_PARTITION_BY_CLAUSE || frame.GetContext() == CodeContexts.N_OVER_ORDER_BY_CLAUSE || frame.GetContext() == CodeContexts.N_CREATE_TRIGGER || frame.GetContext() == CodeContexts.N_ALTER_TRIGGER || frame.GetContext() == CodeContexts.N_GROUPBY_CLAUSE || frame.GetContext() == CodeContexts.N_QOD_CLAUSE || frame.GetContext() == CodeContexts.N_OVER_CLAUSE || frame.GetContext() == CodeContexts.N_CASE_EXPRESSION || frame.GetContext() == CodeContexts.N_CASE_WHEN_CLAUSES || frame.GetContext() == CodeContexts.N_CASE_ELSE_CLAUSE || frame.GetContext() == CodeContexts.N_TOP_PERCENT_CLAUSE || frame.GetContext() == CodeContexts.N_TOP_WITH_TIES_CLAUSE || frame.GetContext() == CodeContexts.N_FORCED_INDEX_CLAUSE || frame.GetContext() == CodeContexts.N_FORCED_INDEX_ORDER_CLAUSE || frame.GetContext() == CodeContexts.N_SELECT_STATEMENT || frame.GetContext() == CodeContexts.N_INSERT_STATEMENT || frame.GetContext() == CodeContexts.N_UPDATE_STATEMENT || frame.GetContext() == CodeContexts.N_DELETE_STATEMENT || frame.GetContext() == CodeContexts.N_MERGE_STATEMENT || frame.GetContext() == CodeContexts.N_MERGE_MATCHED_CLAUSE || frame.GetContext() == CodeContexts.N_SET_CLAUSE || frame.GetContext() == CodeContexts.N_SET_CLAUSE_ASSIGNMENT || frame.GetContext() == CodeContexts.N_VALUES_CLAUSE || frame.GetContext() == CodeContexts.N_VALUES_CLAUSE_ITEM_LIST || frame.GetContext() == CodeContexts.N_UPDATE_FROM_CLAUSE || frame.GetContext() == CodeContexts.N_ON_DUPLICATE_KEY_CLAUSE || frame.GetContext() == CodeContexts.N_OUTPUT_CLAUSE || frame.GetContext() == CodeContexts.N_OUTPUT_ITEM_LIST || frame.GetContext() == CodeContexts.N_WHERE_CLAUSE || frame.GetContext() == CodeContexts.N_HAVING_CLAUSE || frame.GetContext() == CodeContexts.N_SELECT_LIST;
		}

		private bool IsIdentifierToken(int tokenType)
		{
			// Return whether the particular id of token is an identifier
			return tokenType == 16 || tokenType == 21;
		}

		/// <summary>
		/// Cancellation is checked before anything else. Per-parse flags are reset, and the parse
		/// runs in declaration-only mode with an intellisense request from the given start rule.
		/// The collector is detached in finally, so a cancelled or failing parse does not leave it
		/// attached to the cached parser.
		/// </summary>
		private void ParseScript(Point position, ITokenStreamEx tokens, ISqlScriptState scriptState, StartParseRule startRule)
		{
			this.cancellationToken.ThrowIfCancellationRequested();
			this.caretPosition = position;
			this.stopExpected = false;
			this.completionEnabled = true;
			ISqlParser sqlParser = this.GetParser(scriptState);
			// The ANSI quotes setting is copied on every call because the cached parser may have
			// been created for an earlier script state.
			sqlParser.ScriptState.AnsiQuotes = scriptState.AnsiQuotes;
			sqlParser.TokenStream = tokens;
			ParseOptions parseOptions = ParseOptions.Default;
			parseOptions.CancellationToken = this.cancellationToken;
			parseOptions.Mode = ParseMode.OnlyDeclaration;
			parseOptions.Request = ParseRequest.IntellisenseRuleStart;
			parseOptions.StartRule = startRule;
			sqlParser.AddActionTarget(this);
			try
			{
				sqlParser.Parse(sqlParser.ScriptState, parseOptions);
			}
			finally
			{
				sqlParser.RemoveActionTarget(this);
			}
		}

		/// <summary>
		/// Pops ranges until it finds one that starts at or before the caret and either ends at or
		/// after it or is still open. Every popped range, including the match, is removed. Example:
		/// a closed range (1,1)-(10,1) with the caret at (4,2) is discarded and the search goes on.
		/// </summary>
		private IComparer<int> GetKeywordComparer(Point position)
		{
			TokenSetRange range = null;
			while (this.tokenSetStack.Count > 0)
			{
				TokenSetRange candidate = this.tokenSetStack.Pop();
				if (PointComparer.ComparePoints(candidate.GetStart(), position) <= 0 && (PointComparer.ComparePoints(candidate.GetEnd(), position) >= 0 || !candidate.IsClosed()))
				{
					range = candidate;
					break;
				}
			}
			IComparer<int> result = null;
			if (range != null)
			{
				result = this.container.Resolve<Devart.SytaTor.ZalbeLia.Core.Analysis.TokenSetOrder>().GetComparer(range.GetKind());
			}
			return result;
		}

		/// <summary>
		/// Builds the keyword list from the expected-token sets at the caret, one group per set,
		/// each group sorted on its own and then all together. Keywords are added only for the Core
		/// and NonKeywords features, but the data-type, function, declaration and identifier
		/// counters are updated for every feature. The ordering comparer is used only for Core.
		/// </summary>
		private KeywordList CollectKeywords(Point position, int nextToken, ZalbeLiaFeature feature)
		{
			List<ExpectedTokens> list = this.TakeExpectedTokens(position);
			IComparer<int> ascending = ((feature == ZalbeLiaFeature.Core) ? this.GetKeywordComparer(position) : null);
			KeywordList keywords = new KeywordList(this.container, this.options, ascending);
			Devart.SytaTor.TextCase textCase = this.codeFormatter.Options.GetValue<Devart.SytaTor.TextCase>("TextCase_Keyword");
			bool collectKeywords = feature == ZalbeLiaFeature.Core || feature == ZalbeLiaFeature.NonKeywords;
			PhraseMap phraseMap = null;
			// Phrases are gathered only for Core, and only when phrase completion is available;
			// nextToken is used to cut phrases short.
			if (this.phraseCompletion && feature == ZalbeLiaFeature.Core)
			{
				phraseMap = new PhraseMap(nextToken);
			}
			foreach (ExpectedTokens expected in list)
			{
				this.cancellationToken.ThrowIfCancellationRequested();
				keywords.BeginGroup();
				foreach (int token in expected)
				{
					this.cancellationToken.ThrowIfCancellationRequested();
					if (collectKeywords)
					{
						if (phraseMap != null)
						{
							phraseMap.Register(expected, token);
						}
						// ContainsToken skips a keyword already added from an earlier group.
						if (this.syntaxSchema.IsKeyword(token) && !keywords.ContainsToken(token))
						{
							keywords.AddKeyword(this.CreateKeywordItem(textCase, new int[] { token }));
						}
					}
					if (this.syntaxSchema.IsDataType(token, this.parser.ServerInformation))
					{
						keywords.ExpectedDataTypesNumber++;
					}
					if (this.syntaxSchema.IsFunction(token, true))
					{
						keywords.ExpectedFunctionsNumber++;
					}
					// Both flags accumulate with |=, so one matching token in any group sets them.
					keywords.IsDeclarationExpected |= (token == 53);
					keywords.IsIdentifierExpected |= this.IsIdentifierToken(token);
				}
				keywords.SortGroup();
			}

			// Phrase expansion runs after the final sort so that inserted phrase items land right
			// after their keyword.
			keywords.SortAll();
			if (phraseMap != null)
			{
				this.ExpandPhrases(keywords, phraseMap, textCase);
			}
			return keywords;
		}

		/// <summary>
		/// Pops entries from the root stack, most recent first. Entries after the caret are
		/// dropped. Collection then takes every consecutive entry at the first position found at or
		/// before the caret. It stops at a stop entry or at a different position. Example: with the
		/// caret at (7,3), entries (10,3), (5,3), (5,3), (1,2) yield the two (5,3) entries.
		/// </summary>
		private List<ExpectedTokens> TakeExpectedTokens(Point position)
		{
			List<ExpectedTokens> result;
			try
			{
				Point? point = null;
				List<ExpectedTokens> list = new List<ExpectedTokens>();
				while (this.rootTokens.GetCount() > 0)
				{
					this.cancellationToken.ThrowIfCancellationRequested();
					ExpectedTokens expected = this.rootTokens.Pop();
					if (expected.GetPosition().Y < position.Y || (expected.GetPosition().Y == position.Y && expected.GetPosition().X <= position.X))
					{
						if (expected.IsStop())
						{
							break;
						}
						if (point == null)
						{
							point = new Point?(expected.GetPosition());
						}
						else if (expected.GetPosition() != point.Value)
						{
							break;
						}
						list.Add(expected);
					}
				}
				result = list;
			}
			finally
			{
				// Clears the current stack even if cancellation interrupts the loop.
				this.currentTokens.Clear();
			}
			return result;
		}

		/// <summary>
		/// With phrase completion, a phrase of two or more tokens becomes a MultiKeywordItem with
		/// each word cased separately; otherwise only the first token is used. Surrounding single
		/// quotes are trimmed from the token text before casing.
		/// </summary>
		private KeywordItem CreateKeywordItem(Devart.SytaTor.TextCase textCase, params int[] phrase)
		{
			if (this.phraseCompletion && phrase.Length > 1)
			{
				string[] array = new string[phrase.Length];
				for (int i = 0; i < phrase.Length; i++)
				{
					array[i] = this.codeFormatter.FormatWordCase(this.syntaxSchema.GetTokenText(phrase[i]).Trim(new char[] { '\'' }), textCase);
				}
				return new MultiKeywordItem(phrase[0], array, this.syntaxSchema.GetTokenCategories(phrase[0], (IServerInformation)null));
			}
			string text = this.codeFormatter.FormatWordCase(this.syntaxSchema.GetTokenText(phrase[0]).Trim(new char[] { '\'' }), textCase);
			return new KeywordItem(phrase[0], text, this.syntaxSchema.GetTokenCategories(phrase[0], this.parser.ServerInformation));
		}


		/// <summary>
		/// Pops frames from the top. Transparent frames are kept and skipped over. The first
		/// non-transparent frame ends the walk: it is added if accepted, and the whole result is
		/// null if not. Frames left below stay until GetCodeContext clears the stack.
		/// </summary>
		private List<ContextFrame> TakeContextFrames(ZalbeLiaFeature feature, KeywordList keywords)
		{
			List<ContextFrame> list = new List<ContextFrame>();
			while (this.contextStack.Count > 0)
			{
				ContextFrame frame = this.contextStack.Pop();
				if (frame.IsTransparent())
				{
					list.Add(frame);
				}
				else
				{
					if (!CodeContextCollector.IsContextAccepted(feature, keywords, frame))
					{
						return null;
					}
					list.Add(frame);
					break;
				}
			}
			return list;
		}

		/// <summary>
		/// A position after the caret is replaced by the caret. Because IsBeforeCaret is inclusive,
		/// a clamped position always passes it.
		/// </summary>
		private Point ClampToCaret(Point position)
		{
			if (PointComparer.ComparePoints(position, this.caretPosition) <= 0)
			{
				return position;
			}
			return this.caretPosition;
		}

		private bool IsBeforeCaret(Point position)
		{
			return position.Y < this.caretPosition.Y || (position.Y == this.caretPosition.Y && position.X <= this.caretPosition.X);
		}

		/// <summary>
		/// A new frame may be pushed only if the top frame starts at or before it, which keeps the
		/// stack ordered by position. The top frame, or null for an empty stack, is returned for
		/// the depth calculation.
		/// </summary>
		private bool CanPushFrame(Point position, out ContextFrame top)
		{
			top = null;
			if (this.contextStack.Count > 0)
			{
				top = this.contextStack.Peek();
			}
			if (top != null)
			{
				return top.GetPosition().Y < position.Y || (top.GetPosition().Y == position.Y && top.GetPosition().X <= position.X);
			}
			return true;
		}

		/// <summary>
		/// Returned to the parser as the action result: the top frame's depth, or 0 when there is
		/// none. Inside a merge branch it is also saved for the matching EndContext.
		/// </summary>
		private int PushCurrentDepth()
		{
			int depth = ((this.contextStack.Count > 0) ? this.contextStack.Peek().GetDepth() : 0);
			Stack<int> stack = this.branchDepths;
			if (stack != null)
			{
				stack.Push(depth);
			}
			return depth;
		}

		/// <summary>
		/// Closed ranges on top are discarded first, so a new range is pushed above the still-open
		/// ones.
		/// </summary>
		private void BeginTokenSet(TokenSetKind kind, Point position)
		{
			while (this.tokenSetStack.Count > 0 && this.tokenSetStack.Peek().IsClosed())
			{
				this.tokenSetStack.Pop();
			}
			this.tokenSetStack.Push(new TokenSetRange(kind, position));
		}

		/// <summary>
		/// Only marks the top range as closed; it stays on the stack until the next BeginTokenSet
		/// or GetKeywordComparer removes it.
		/// </summary>
		private void EndTokenSet(Point position)
		{
			if (this.tokenSetStack.Count > 0)
			{
				TokenSetRange range = this.tokenSetStack.Peek();
				range.SetEnd(position);
				range.SetClosed(true);
			}
		}

		/// <summary>
		/// Ignored when the position is after the caret or before the top frame. The depth is one
		/// more than the top frame's, or 1 on an empty stack; for example, a top frame at depth 2
		/// gives 3.
		/// </summary>
		private void PushContext(CodeContexts context, Point position, int closingToken, bool isOptional, bool isTransparent)
		{
			ContextFrame frame;
			if (this.IsBeforeCaret(position) && this.CanPushFrame(position, out frame))
			{
				int depth = ((frame != null) ? (frame.GetDepth() + 1) : 1);
				frame = new ContextFrame(position, context, depth);
				frame.SetClosingToken(closingToken);
				frame.SetOptional(isOptional);
				frame.SetTransparent(isTransparent);
				this.contextStack.Push(frame);
			}
		}

		/// <summary>
		/// Arguments are position, optional type set and optional extra type set; a value that is
		/// not a BitSet becomes null. The new frame copies the top frame's context one level
		/// deeper, so nothing happens on an empty stack.
		/// </summary>
		private void PushNestedContext(object[] args)
		{
			Point position = this.ClampToCaret((Point)args[0]);
			if (this.IsBeforeCaret(position) && this.contextStack.Count > 0)
			{
				ContextFrame frame;
				if (this.CanPushFrame(position, out frame))
				{
					int depth = frame.GetDepth() + 1;
					ContextFrame nested = new ContextFrame(position, frame.GetContext(), depth);
					if (args.Length > 1)
					{
						nested.SetTypes(args[1] as Devart.Shell.Common.BitSet);
						if (args.Length > 2)
						{
							nested.SetExtraTypes(args[2] as Devart.Shell.Common.BitSet);
						}
					}
					this.contextStack.Push(nested);
				}
			}
		}

		/// <summary>
		/// Requires a non-empty stack. A closing token of 0 pops unconditionally; otherwise the
		/// frame is popped only when the parser's next token is that closing token.
		/// </summary>
		private bool TryPopFrame()
		{
			int closingToken = this.contextStack.Peek().GetClosingToken();
			bool canPop = closingToken == 0 || this.parser.TokenStream.LT(1).Type == closingToken;
			if (canPop)
			{
				this.contextStack.Pop();
			}
			return canPop;
		}

		/// <summary>
		/// Without a depth, tries to pop just the top frame unless the next token is end-of-stream
		/// (-1). With a depth of 0 or more, pops frames deeper than it, or equal when inclusive,
		/// stopping at the first frame whose closing token does not match. Example: depths 1, 2, 3
		/// with depth 1, not inclusive, pops 3 and 2.
		/// </summary>
		private void PopFrames(bool hasDepth, int depth, bool inclusive)
		{
			if (this.contextStack.Count != 0)
			{
				if (!hasDepth)
				{
					if (this.parser.TokenStream.LT(1).Type != -1)
					{
						this.TryPopFrame();
						return;
					}
				}
				else if (depth >= 0)
				{
					while (this.contextStack.Count > 0)
					{
						ContextFrame frame = this.contextStack.Peek();
						if (frame.GetDepth() > depth || (inclusive && frame.GetDepth() == depth))
						{
							if (!this.TryPopFrame())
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

		/// <summary>
		/// With arguments, the depth comes from the saved branch depth when inside a branch,
		/// otherwise from args[0], and args[1] may make it inclusive. Without arguments, the
		/// computed depth is passed along, but PopFrames ignores it because hasDepth is false.
		/// </summary>
		private void EndContext(object[] args)
		{
			bool hasDepth = args.Length != 0;
			bool inclusive = false;
			if (hasDepth)
			{
				int depth;
				if (this.branchDepths != null)
				{
					depth = this.branchDepths.Pop();
				}
				else
				{
					depth = (int)args[0];
				}
				if (args.Length > 1)
				{
					inclusive = (bool)args[1];
				}
				this.PopFrames(hasDepth, depth, inclusive);
				return;
			}
			if (this.contextStack.Count > 0)
			{
				int depth = this.contextStack.Peek().GetDepth() - 1;
				this.PopFrames(hasDepth, depth, inclusive);
			}
		}

		/// <summary>
		/// Closes the top entry only if it is open and at the same position. Open entries without
		/// errors directly below it are removed before it is pushed back on top. The entry becomes
		/// completed only if it already was, or if the close reports completion while completion is
		/// enabled.
		/// </summary>
		private void CloseExpectedTokens(Point position, bool completed)
		{
			if (this.suppressClose)
			{
				return;
			}
			ExpectedTokens expected = this.currentTokens.Peek();
			if (expected.IsOpen() && expected.GetPosition() == position)
			{
				this.currentTokens.Pop();
				expected.SetOpen(false);
				expected.SetCompleted(expected.IsCompleted() | (completed && this.completionEnabled));
				if (this.currentTokens.GetCount() > 0)
				{
					this.PeekSignificant(true, this.currentTokens);
				}
				this.currentTokens.Push(expected);
			}
		}

		/// <summary>
		/// Pushes a new entry unless the top entry is later than the new position, or at the same
		/// position and either incomplete or marked with an error. A closed set first removes open,
		/// error-free entries from the top. A skipped open set sets suppressClose so its close
		/// action is ignored.
		/// </summary>
		private void AddExpectedTokens(Point position, object tokens, bool isOpen, int[][] phrases)
		{
			this.suppressClose = false;
			ExpectedTokens top = this.PeekSignificant(!isOpen, this.currentTokens);
			if (!this.IsSuperseded(top, position))
			{
				ExpectedTokens expected = new ExpectedTokens(position, tokens, isOpen, this.stopExpected, phrases);
				this.currentTokens.Push(expected);
				return;
			}
			this.suppressClose = isOpen;
		}

		/// <summary>
		/// An empty stack never blocks a new entry.
		/// </summary>
		private bool IsSuperseded(ExpectedTokens top, Point position)
		{
			if (top == null)
			{
				return false;
			}
			Point point = top.GetPosition();
			return point.Y > position.Y || (point.Y == position.Y && point.X > position.X) || (point == position && this.CanReplace(top));
		}

		private bool CanReplace(ExpectedTokens expected)
		{
			return !expected.IsCompleted() || this.currentTokens.HasErrorAt(expected.GetPosition());
		}

		/// <summary>
		/// When skipOpen is true, this removes open entries that carry no error from the stack, so
		/// it changes the stack; it returns the first remaining entry, or null once the stack is
		/// empty.
		/// </summary>
		private ExpectedTokens PeekSignificant(bool skipOpen, ExpectedTokensStack stack)
		{
			if (stack.GetCount() == 0)
			{
				return null;
			}
			ExpectedTokens expected = stack.Peek();
			if (skipOpen)
			{
				while (expected.IsOpen() && expected.GetError() == null)
				{
					stack.Pop();
					if (stack.GetCount() > 0)
					{
						expected = stack.Peek();
					}
					else
					{
						expected = null;
						break;
					}
				}
			}
			return expected;
		}

		/// <summary>
		/// Pops the top frame only if it was pushed as optional, and only if its closing token, if
		/// any, is next.
		/// </summary>
		private void PopOptionalFrame()
		{
			if (this.contextStack.Count > 0 && this.contextStack.Peek().IsOptional())
			{
				this.TryPopFrame();
			}
		}

		/// <summary>
		/// The action codes handled in DoAction are this value plus 1 through 16.
		/// </summary>
		public uint Prefix
		{
			get
			{
				return 0x00020000u;
			}
		}

		/// <summary>
		/// Opens a new list that StartNewActionsBranch fills with one stack per branch.
		/// </summary>
		public void BeginMergeActions()
		{
			this.mergeBranches.Push(new List<ExpectedTokensStack>());
		}

		/// <summary>
		/// Each branch gets a fresh depth stack and a fresh expected-token stack. The stack is
		/// seeded with the significant top entry of the source: the root stack for an outer merge,
		/// or the last branch stack of the enclosing merge. To find that source, the current list
		/// is popped briefly so the enclosing list can be peeked, then pushed back.
		/// </summary>
		public void StartNewActionsBranch(string branchName)
		{
			Stack<int> stack = this.branchDepths;
			if (stack != null)
			{
				stack.Clear();
			}
			this.branchDepths = new Stack<int>();
			ExpectedTokensStack source = this.rootTokens;
			if (this.mergeBranches.Count > 1)
			{
				List<ExpectedTokensStack> list = this.mergeBranches.Pop();
				List<ExpectedTokensStack> list2 = this.mergeBranches.Peek();
				source = list2[list2.Count - 1];
				this.mergeBranches.Push(list);
			}
			// PeekSignificant also removes open, error-free entries from the source stack.
			ExpectedTokens expected = this.PeekSignificant(true, source);
			this.currentTokens = new ExpectedTokensStack();
			this.mergeBranches.Peek().Add(this.currentTokens);
			if (expected != null)
			{
				this.currentTokens.Push(expected);
			}
		}

		/// <summary>
		/// Merges the entries of all branches back into the enclosing stack. The depth stack is
		/// dropped and the merge's branch list is popped. The current stack goes back to the
		/// enclosing merge's last branch, or to the root. A final synthetic entry records whether
		/// any branch completed at the latest position.
		/// </summary>
		public void EndMergeActions()
		{
			Stack<int> stack = this.branchDepths;
			if (stack != null)
			{
				stack.Clear();
			}
			this.branchDepths = null;
			List<ExpectedTokensStack> list = this.mergeBranches.Pop();
			if (this.mergeBranches.Count > 0)
			{
				List<ExpectedTokensStack> list2 = this.mergeBranches.Peek();
				this.currentTokens = list2[list2.Count - 1];
			}
			else
			{
				this.currentTokens = this.rootTokens;
			}
			List<ExpectedTokens> list3 = new List<ExpectedTokens>(this.mergeBranches.Count * 2);
			// When the restored stack is not empty, one entry per branch is held back at the
			// bottom and only its completion flag is used.
			int num = ((this.currentTokens.GetCount() > 0) ? 1 : 0);
			bool flag = false;
			Point point = Point.Empty;
			foreach (ExpectedTokensStack branch in list)
			{
				if (branch.GetCount() > num)
				{
					int count = list3.Count;
					ExpectedTokens expected = branch.Pop();
					Point point2 = expected.GetPosition();
					// A branch ending at a later position than any seen so far resets the
					// completed flag, so only entries at the latest position count. Example:
					// branch A ends completed at (5,2) and branch B ends incomplete at (8,2); the
					// flag ends up false.
					if (point.Y < point2.Y || (point.Y == point2.Y && point.X < point2.X))
					{
						point = point2;
						flag = false;
					}
					flag |= (point == point2 && expected.IsCompleted());
					list3.Add(expected);
					bool flag2 = expected.GetError() != null;
					// Deeper entries are inserted before the branch's top entry, so each branch
					// keeps its bottom-to-top order. An entry completed at the latest position
					// also sets the flag when every entry above it had an error at that position.
					while (branch.GetCount() > num)
					{
						expected = branch.Pop();
						flag |= (point == expected.GetPosition() && expected.IsCompleted() && flag2);
						flag2 &= expected.GetError() != null && point == expected.GetPosition();
						list3.Insert(count, expected);
					}
					if (num > 0)
					{
						flag |= branch.Peek().IsCompleted();
					}
				}
			}
			// The stable sort orders by line and then column, keeping branch order for equal
			// positions.
			Algorithms.StableSortInPlace<ExpectedTokens>(list3, new ExpectedTokensComparer());
			foreach (ExpectedTokens expected2 in list3)
			{
				this.currentTokens.Push(expected2);
			}
			if (list3.Count > 0)
			{
				// The synthetic entry reuses the last entry's position and phrases. Its token
				// array is [1] or [0]; TokenArraySet treats a first token of 1 as completed, so
				// the entry is completed exactly when the flag is set.
				ExpectedTokens merged = new ExpectedTokens(list3[list3.Count - 1], new[]
				{
					flag ? 1 : 0
				}, false, this.stopExpected);
				this.currentTokens.Push(merged);
			}
		}

		/// <summary>
		/// Dispatches parser actions by code. Positions are clamped to the caret before use, and
		/// unknown codes return null.
		/// </summary>
		public object DoAction(uint action, object[] args)
		{
			object result = null;
			switch (action)
			{
			case 131073:
				this.BeginTokenSet((TokenSetKind)args[0], this.ClampToCaret((Point)args[1]));
				break;
			case 131074:
				this.EndTokenSet(this.ClampToCaret((Point)args[0]));
				break;
			case 131075:
				this.PushContext(this.GetArgument<CodeContexts>(args, 0, CodeContexts.None), this.ClampToCaret((Point)args[1]), this.GetArgument<int>(args, 2, 0), this.GetArgument<bool>(args, 3, false), this.GetArgument<bool>(args, 4, false));
				break;
			case 131076:
				this.PushNestedContext(args);
				break;
			case 131077:
				this.EndContext(args);
				break;
			case 131078:
				this.supportsClauseComplete = (bool)args[0];
				break;
			case 131079:
				result = this.PushCurrentDepth();
				break;
			case 131080:
				// The set is open only when exactly four arguments are given and the third is
				// true; the fourth holds the phrases.
				this.AddExpectedTokens(this.ClampToCaret((Point)args[0]), args[1], args.Length == 4 && (bool)args[2], (int[][])args[3]);
				break;
			case 131081:
				// The stop flag changes only when advanced keyword completion is off; the current
				// value is returned in every case.
				if (!this.advancedKeywordCompletion && args.Length != 0)
				{
					this.stopExpected = (bool)args[0];
				}
				result = this.stopExpected;
				break;
			case 131082:
				this.CloseExpectedTokens(this.ClampToCaret((Point)args[0]), (bool)args[1]);
				break;
			case 131083:
				this.completionEnabled = false;
				break;
			case 131084:
				this.completionEnabled = true;
				break;
			case 131085:
				if (this.contextStack.Count > 0)
				{
					// The two actions below annotate the top frame with its token or property
					// name, which GetCodeContext reads later.
					this.contextStack.Peek().SetToken((SqlToken)args[0]);
				}
				break;
			case 131086:
				if (this.contextStack.Count > 0)
				{
					this.contextStack.Peek().SetPropertyName((string)args[0]);
				}
				break;
			case 131087:
				this.PopOptionalFrame();
				break;
			case 131088:
				{
					// Appends phrases to the top entry; they are marked as appended and so can
					// make a phrase set expandable.
					ExpectedTokens expected = ((this.currentTokens.GetCount() > 0) ? this.currentTokens.Peek() : null);
					if (expected != null)
					{
						expected.AddPhrases((int[][])args[0]);
					}
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Errors go to the top entry of the current stack; ExpectedTokensStack.AttachError ignores
		/// categories other than syntax, object resolution and statement.
		/// </summary>
		public void OnSyntaxError(IError error)
		{
			if (this.currentTokens.GetCount() > 0)
			{
				this.currentTokens.AttachError(error);
			}
		}

		public Point StartPosition
		{
			get
			{
				return this.startPosition;
			}
			private set
			{
				this.startPosition = value;
			}
		}

		/// <summary>
		/// Returns true if there is support provided for auto-completion
		/// </summary>
		/// <returns>True if there is support provided for auto-completion</returns>
		private bool IsCompletionSupported(KeywordList keywords)
		{
			// With advanced completion off, an empty keyword list with no identifier expected
			// gives false.
			return this.advancedKeywordCompletion || keywords.Count > 0 || keywords.IsIdentifierExpected;
		}

		/// <summary>
		/// Returns the default when the index is out of range or the element is not a T; a null
		/// element is also not a T. Example: three arguments and index 3 give defaultValue.
		/// </summary>
		private T GetArgument<T>(object[] args, int index, T defaultValue = default(T))
		{
			T result;
			if (index < args.Length)
			{
				object obj = args[index];
				if (obj is T)
				{
					result = (T)obj;
					return result;
				}
			}
			result = defaultValue;
			return result;
		}

		/// <summary>
		/// For each keyword with an expandable phrase set, either replaces it or inserts phrase
		/// items after it. One phrase without the single-keyword marker replaces the keyword in
		/// place. Otherwise every phrase is inserted after it, sorted by text. The keyword is then
		/// removed when there is no single-keyword marker, more than one phrase and a shared second
		/// token.
		/// </summary>
		private void ExpandPhrases(KeywordList keywords, PhraseMap phraseMap, Devart.SytaTor.TextCase textCase)
		{
			for (int i = 0; i < keywords.Count; i++)
			{
				PhraseSet phrases;
				if (phraseMap.TryGetValue(keywords[i].Token, out phrases) && phrases.IsExpandable())
				{
					if (phrases.Count == 1 && !phrases.HasSingleKeyword())
					{
						keywords[i] = this.CreateKeywordItem(textCase, phrases.First<PhraseKey>().GetTokens());
					}
					else
					{
						int added = 0;
						int secondToken = 0;
						bool differentSecondTokens = false;
						IEnumerable<KeywordItem> collection = phrases.Select(p =>
						{
							// These counters are set inside the lambda, so they reflect the
							// phrases only once the sequence has been enumerated.
							added++;
							if (secondToken == 0)
							{
								secondToken = p.GetTokens()[1];
							}
							else
							{
								differentSecondTokens |= (secondToken != p.GetTokens()[1]);
							}
							return this.CreateKeywordItem(textCase, p.GetTokens());
						});
						keywords.InsertRange(i + 1, collection.OrderBy(f => f.Text));
						if (!phrases.HasSingleKeyword() && !differentSecondTokens && added != 1)
						{
							keywords.RemoveAt(i);
							i--;
						}
						// Skips the inserted items. Example: keyword at i = 0 gets two phrases and
						// is removed, so i goes -1 then 1, and the loop continues at 2, after
						// both.
						i += added;
					}
				}
			}
		}

		/// <summary>
		/// Common view of an expected-token set held either as an int array or as an ANTLR bit set.
		/// </summary>
		private interface ITokenSet : IEnumerable<int>
		{
			int Count { get; }

			bool IsCompleted { get; }

			bool HasToken(int token);
		}

		/// <summary>
		/// HasToken uses binary search, so the array must be sorted ascending for lookups to work;
		/// enumeration follows array order.
		/// </summary>
		private sealed class TokenArraySet : CodeContextCollector.ITokenSet, IEnumerable<int>, IEnumerable
		{
			private readonly int[] tokens;

			public TokenArraySet(int[] tokens)
			{
				this.tokens = tokens;
			}

			public int Count
			{
				get
				{
					return this.tokens.Length;
				}
			}

			public bool IsCompleted
			{
				get
				{
					return CodeContextCollector.TokenArraySet.IsCompletedSequence(this.tokens);
				}
			}

			public bool HasToken(int token)
			{
				return Array.BinarySearch<int>(this.tokens, token) > -1;
			}

			public IEnumerator<int> GetEnumerator()
			{
				return ((IEnumerable<int>)this.tokens).GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.tokens.GetEnumerator();
			}

			public override string ToString()
			{
				if (this.tokens != null && this.tokens.Length != 0)
				{
					return string.Join(", ", this.tokens);
				}
				return string.Empty;
			}

			/// <summary>
			/// True only for a non-empty array whose first element is one of the two token types
			/// that TokenBitSet.IsCompleted checks.
			/// </summary>
			public static bool IsCompletedSequence(int[] tokens)
			{
				bool flag = tokens != null && tokens.Length != 0;
				if (flag)
				{
					int num = tokens[0];
					flag = (num == 1 || num == 46);
				}
				return flag;
			}
		}

		private sealed class TokenBitSet : CodeContextCollector.ITokenSet, IEnumerable<int>, IEnumerable
		{
			private readonly Antlr.Runtime.BitSet bits;

			public TokenBitSet(Antlr.Runtime.BitSet bits)
			{
				this.bits = bits;
			}

			public int Count
			{
				get
				{
					return this.bits.Size();
				}
			}

			public bool IsCompleted
			{
				get
				{
					// Unlike the array version, membership anywhere in the set counts, not only
					// the first position.
					return this.HasToken(1) || this.HasToken(46);
				}
			}

			public bool HasToken(int token)
			{
				return this.bits.Member(token);
			}

			/// <summary>
			/// Returns an enumerator that iterates through the collection.
			/// </summary>
			/// <returns>
			/// A <see cref="T:System.Collections.IEnumerator"/> that
			/// can be used to iterate through the collection.
			/// </returns>
			public IEnumerator<int> GetEnumerator()
			{
				// Scans 64 bits per long word; for example, two words cover tokens 0 through 127.
				for (int i = 0; i < this.bits.LengthInLongWords() << 6; i++)
				{
					if (this.HasToken(i))
					{
						yield return i;
					}
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator();
			}

			public override string ToString()
			{
				return this.bits.ToString();
			}
		}

		/// <summary>
		/// A multi-token phrase; isAppended marks phrases added after the set was created, through
		/// the phrase action.
		/// </summary>
		private class TokenPhrase
		{
			private readonly int[] tokens;

			private readonly bool isAppended;

			public TokenPhrase(int[] tokens, bool isAppended)
			{
				this.isAppended = isAppended;
				this.tokens = tokens;
			}

			public bool IsAppended()
			{
				return this.isAppended;
			}

			public int IndexOfToken(int token)
			{
				return Array.IndexOf(this.tokens, token);
			}

			/// <summary>
			/// A length of 0 or less returns the whole phrase. Example: [7,8,9] with length 2 gives
			/// [7,8].
			/// </summary>
			public int[] GetPrefix(int length)
			{
				if (length <= 0)
				{
					return this.tokens;
				}
				return this.tokens.Take(length).ToArray<int>();
			}

			public bool StartsWith(int token)
			{
				return this.tokens[0] == token;
			}
		}

		/// <summary>
		/// A set of tokens the parser expects at one position, with its open, stop, completed and
		/// error state and its phrases keyed by first token.
		/// </summary>
		private sealed class ExpectedTokens : IEnumerable<int>, IEnumerable
		{
			private readonly CodeContextCollector.ITokenSet tokenSet;

			private SortedDictionary<int, List<CodeContextCollector.TokenPhrase>> phrases;

			private readonly Point position;

			private IError error;

			private bool isOpen;

			private readonly bool isStop;

			private bool isCompleted;

			public ExpectedTokens(Point position, object tokens, bool isOpen, bool isStop, int[][] phrases) : this(tokens, isOpen, isStop)
			{
				this.position = position;
				this.AddPhrasesCore(phrases, false);
			}

			/// <summary>
			/// Shares the source's phrase dictionary instance, so later AddPhrases on either entry
			/// is visible to both.
			/// </summary>
			public ExpectedTokens(CodeContextCollector.ExpectedTokens source, object tokens, bool isOpen, bool isStop) : this(tokens, isOpen, isStop)
			{
				this.position = source.GetPosition();
				this.phrases = source.phrases;
			}

			/// <summary>
			/// The tokens must be an ANTLR BitSet or an int array; the initial completed state
			/// comes from the token set.
			/// </summary>
			private ExpectedTokens(object tokens, bool isOpen, bool isStop)
			{
				this.SetOpen(isOpen);
				this.isStop = isStop;
				Antlr.Runtime.BitSet bitSet = tokens as Antlr.Runtime.BitSet;
				this.tokenSet = ((bitSet == null) ? (CodeContextCollector.ITokenSet)new CodeContextCollector.TokenArraySet((int[])tokens) : new CodeContextCollector.TokenBitSet(bitSet));
				this.SetCompleted(this.tokenSet.IsCompleted);
			}

			public Point GetPosition()
			{
				return this.position;
			}

			public IError GetError()
			{
				return this.error;
			}

			public void SetError(IError error)
			{
				this.error = error;
			}

			public bool IsOpen()
			{
				return this.isOpen;
			}

			public void SetOpen(bool value)
			{
				this.isOpen = value;
			}

			public bool IsStop()
			{
				return this.isStop;
			}

			public bool IsCompleted()
			{
				return this.isCompleted;
			}

			public void SetCompleted(bool value)
			{
				this.isCompleted = value;
			}

			public void AddPhrases(int[][] phrases)
			{
				this.AddPhrasesCore(phrases, true);
			}

			public IEnumerable<CodeContextCollector.TokenPhrase> GetPhrases(int token)
			{
				List<CodeContextCollector.TokenPhrase> result;
				if (this.phrases == null || !this.phrases.TryGetValue(token, out result))
				{
					return null;
				}
				return result;
			}

			public IEnumerator<int> GetEnumerator()
			{
				return this.tokenSet.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator();
			}

			/// <summary>
			/// Null or empty input is ignored; each phrase is filed under its first token, and
			/// phrases with the same first token keep their insertion order.
			/// </summary>
			private void AddPhrasesCore(int[][] phrases, bool isAppended)
			{
				if (phrases == null || phrases.Length == 0)
				{
					return;
				}
				if (this.phrases == null)
				{
					this.phrases = new SortedDictionary<int, List<CodeContextCollector.TokenPhrase>>();
				}
				foreach (int[] array in phrases)
				{
					CodeContextCollector.TokenPhrase phrase = new CodeContextCollector.TokenPhrase(array, isAppended);
					List<CodeContextCollector.TokenPhrase> list;
					if (this.phrases.TryGetValue(array[0], out list))
					{
						list.Add(phrase);
					}
					else
					{
						this.phrases.Add(array[0], new List<CodeContextCollector.TokenPhrase> { phrase });
					}
				}
			}
		}

		/// <summary>
		/// Orders by line (Y) first and then column (X).
		/// </summary>
		private sealed class ExpectedTokensComparer : IComparer<CodeContextCollector.ExpectedTokens>
		{
			public int Compare(CodeContextCollector.ExpectedTokens x, CodeContextCollector.ExpectedTokens y)
			{
				int num = x.GetPosition().Y - y.GetPosition().Y;
				if (num == 0)
				{
					num = x.GetPosition().X - y.GetPosition().X;
				}
				return num;
			}
		}

		/// <summary>
		/// Position, context and depth are fixed at creation; the closing token, flags, token,
		/// property name and type sets are filled in by parser actions while the frame is on top.
		/// </summary>
		private sealed class ContextFrame
		{
			private Devart.Shell.Common.BitSet types;

			private readonly Devart.SytaTor.ZalbeLia.CodeContexts context;

			private SqlToken token;

			private int closingToken;

			private readonly int depth;

			private Devart.Shell.Common.BitSet extraTypes;

			private readonly Point position;

			private string propertyName;

			private bool isOptional;

			private bool isTransparent;

			public Point GetPosition()
			{
				return this.position;
			}

			public int GetDepth()
			{
				return this.depth;
			}

			public string GetPropertyName()
			{
				return this.propertyName;
			}

			public int GetClosingToken()
			{
				return this.closingToken;
			}

			public SqlToken GetToken()
			{
				return this.token;
			}

			public Devart.SytaTor.ZalbeLia.CodeContexts GetContext()
			{
				return this.context;
			}

			public bool IsOptional()
			{
				return this.isOptional;
			}

			public Devart.Shell.Common.BitSet GetTypes()
			{
				return this.types;
			}

			public bool IsTransparent()
			{
				return this.isTransparent;
			}

			public Devart.Shell.Common.BitSet GetExtraTypes()
			{
				return this.extraTypes;
			}

			public void SetClosingToken(int value)
			{
				this.closingToken = value;
			}

			public void SetOptional(bool value)
			{
				this.isOptional = value;
			}

			public void SetTransparent(bool value)
			{
				this.isTransparent = value;
			}

			public void SetPropertyName(string value)
			{
				this.propertyName = value;
			}

			public void SetToken(SqlToken value)
			{
				this.token = value;
			}

			public void SetTypes(Devart.Shell.Common.BitSet value)
			{
				this.types = value;
			}

			public void SetExtraTypes(Devart.Shell.Common.BitSet value)
			{
				this.extraTypes = value;
			}

			public ContextFrame(Point position, Devart.SytaTor.ZalbeLia.CodeContexts context, int depth)
			{
				this.position = position;
				this.context = context;
				this.depth = depth;
			}

			/// <summary>
			/// Types are applied only when a type set exists; the extra types fill both extra
			/// slots.
			/// </summary>
			public void ApplyTo(CodeContext codeContext)
			{
				if (this.GetTypes() != null)
				{
					codeContext.AddType(this.GetTypes(), this.GetExtraTypes(), (Devart.Shell.Common.BitSet)null, this.GetExtraTypes(), (Predicate<KeywordItem>)null);
				}
			}
		}

		/// <summary>
		/// Stack of expected-token entries plus a sorted set of positions holding erroneous
		/// entries, kept in step by Push, Pop, AttachError and Clear. Since positions form a set,
		/// popping one erroneous entry clears its position even if another erroneous entry shares
		/// it.
		/// </summary>
		private sealed class ExpectedTokensStack
		{
			public int GetCount()
			{
				return this.items.Count;
			}

			public void Push(CodeContextCollector.ExpectedTokens expected)
			{
				if (expected.GetError() != null)
				{
					this.errorPositions.Add(expected.GetPosition());
				}
				this.items.Push(expected);
			}

			public CodeContextCollector.ExpectedTokens Pop()
			{
				CodeContextCollector.ExpectedTokens result = this.items.Pop();
				if (result.GetError() != null)
				{
					this.errorPositions.Remove(result.GetPosition());
				}
				return result;
			}

			public CodeContextCollector.ExpectedTokens Peek()
			{
				return this.items.Peek();
			}

			public bool HasErrorAt(Point position)
			{
				return this.errorPositions.Contains(position);
			}

			public void Clear()
			{
				this.items.Clear();
				this.errorPositions.Clear();
			}

			/// <summary>
			/// Other error categories leave the top entry unchanged; the stack must not be empty.
			/// </summary>
			public void AttachError(IError error)
			{
				if (error.Category == ErrorCategory.Syntax || error.Category == ErrorCategory.ObjectResolution || error.Category == ErrorCategory.Statement)
				{
					CodeContextCollector.ExpectedTokens expected = this.items.Peek();
					expected.SetError(error);
					this.errorPositions.Add(expected.GetPosition());
				}
			}

			public CodeContextCollector.ExpectedTokens[] ToArray()
			{
				return this.items.ToArray();
			}

			public ExpectedTokensStack()
			{
			}

			private readonly Stack<CodeContextCollector.ExpectedTokens> items = new Stack<CodeContextCollector.ExpectedTokens>();

			private readonly SortedSet<Point> errorPositions = new SortedSet<Point>(new PointComparer());
		}

		/// <summary>
		/// A start position, a kind and, once closed, an end; the end stays Point.Empty until
		/// SetEnd is called.
		/// </summary>
		private class TokenSetRange
		{
			private readonly TokenSetKind kind;

			private readonly Point start;

			private Point end;

			private bool closed;

			public TokenSetRange(TokenSetKind kind, Point start)
			{
				this.kind = kind;
				this.start = start;
			}

			public TokenSetKind GetKind()
			{
				return this.kind;
			}

			public Point GetStart()
			{
				return this.start;
			}

			public Point GetEnd()
			{
				return this.end;
			}

			public void SetEnd(Point value)
			{
				this.end = value;
			}

			public bool IsClosed()
			{
				return this.closed;
			}

			public void SetClosed(bool value)
			{
				this.closed = value;
			}
		}

		/// <summary>
		/// Value key over a token sequence. The hash is computed once and cached, so the tokens
		/// must not change afterwards.
		/// </summary>
		private class PhraseKey
		{
			private int? hashCode;

			private int[] tokens;

			public PhraseKey(int[] tokens)
			{
				this.SetTokens(tokens);
			}

			public int[] GetTokens()
			{
				return this.tokens;
			}

			public override bool Equals(object obj)
			{
				return this == obj || (obj is PhraseKey other && other.GetTokens().Length == this.GetTokens().Length && other.GetTokens().SequenceEqual(this.GetTokens()));
			}

			public override int GetHashCode()
			{
				if (this.hashCode != null)
				{
					return this.hashCode.Value;
				}
				int num = this.GetTokens().Length;
				for (int i = 0; i < this.GetTokens().Length; i++)
				{
					num = num * 314159 + this.GetTokens()[i];
				}
				this.hashCode = new int?(num);
				return num;
			}

			private void SetTokens(int[] tokens)
			{
				this.tokens = tokens;
			}
		}

		/// <summary>
		/// Phrases that can complete one keyword token. hasPlainToken records that the token was
		/// also expected without phrases, and hasSingleKeyword that the token right after the
		/// keyword is already at the caret.
		/// </summary>
		private class PhraseSet : HashSet<CodeContextCollector.PhraseKey>
		{
			private bool hasPlainToken;

			private bool hasAppended;

			private bool hasSingleKeyword;

			/// <summary>
			/// Expandable when any phrase was appended or the token never appeared without phrases.
			/// </summary>
			public bool IsExpandable()
			{
				return this.hasAppended || !this.hasPlainToken;
			}

			public bool HasSingleKeyword()
			{
				return this.hasSingleKeyword;
			}

			private void SetSingleKeyword(bool value)
			{
				this.hasSingleKeyword = value;
			}

			/// <summary>
			/// Phrases that were not appended are ignored once the plain token is seen. If
			/// nextToken is the second token, only the marker is set. Otherwise the prefix before
			/// nextToken is stored, or the whole phrase when nextToken is absent or first. Example:
			/// [10,20,30] with nextToken 30 stores [10,20].
			/// </summary>
			public void AddPhrase(CodeContextCollector.TokenPhrase phrase, int nextToken)
			{
				if (!phrase.IsAppended() && this.hasPlainToken)
				{
					return;
				}
				this.hasAppended |= phrase.IsAppended();
				int index = phrase.IndexOfToken(nextToken);
				if (index == 1)
				{
					this.SetSingleKeyword(true);
					return;
				}
				base.Add(new CodeContextCollector.PhraseKey(phrase.GetPrefix(index)));
			}

			public void MarkPlainToken()
			{
				this.hasPlainToken = true;
			}
		}

		/// <summary>
		/// Maps each expected keyword token to its phrase set for one collection pass; nextToken is
		/// the token at or after the caret.
		/// </summary>
		private class PhraseMap : Dictionary<int, CodeContextCollector.PhraseSet>
		{
			private readonly int nextToken;

			public PhraseMap(int nextToken)
			{
				this.nextToken = nextToken;
			}

			/// <summary>
			/// A token with no phrases in this entry is marked plain. Otherwise phrases are added
			/// in order until one does not start with the token.
			/// </summary>
			public void Register(CodeContextCollector.ExpectedTokens expected, int token)
			{
				IEnumerable<CodeContextCollector.TokenPhrase> enumerable = expected.GetPhrases(token);
				CodeContextCollector.PhraseSet phrases = this.GetOrCreate(token);
				if (enumerable == null)
				{
					phrases.MarkPlainToken();
					return;
				}
				foreach (CodeContextCollector.TokenPhrase phrase in enumerable)
				{
					if (!phrase.StartsWith(token))
					{
						break;
					}
					phrases.AddPhrase(phrase, this.nextToken);
				}
			}

			public CodeContextCollector.PhraseSet GetOrCreate(int token)
			{
				CodeContextCollector.PhraseSet phrases;
				if (!base.TryGetValue(token, out phrases))
				{
					base.Add(token, phrases = new CodeContextCollector.PhraseSet());
				}
				return phrases;
			}

		}
	}
}
