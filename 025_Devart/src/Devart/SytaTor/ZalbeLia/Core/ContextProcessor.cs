/*
 * Builds editor contexts for a batch of ContextProcessData entries at their cursor positions.
 * ProcessAsync groups entries that share a position and text-cutting flags. ProcessGroupAsync then
 * takes each group through stages: a pre-update check, helper-supplied custom contexts, one parse
 * of the surrounding statement, syntax detection through SyntaxContextDetector, and code detection
 * through CodeContextDetector. Each entry's Status records its progress through
 * UpdateSyntaxContext, UpdateCodeContext and CodeContextUpdated. UpdateContextOnInsert and
 * UpdateContextOnDelete instead start from the controller's current context after a one-character
 * edit and re-detect only its syntax part.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core
{
	internal class ContextProcessor
	{
		private IZalbeLiaWindowHost host;

		private IZalbeLiaEnvironmentDescriptor environment;

		/// <summary>
		/// Used in batches by FillSyntaxContexts and for a single entry by RefreshSyntaxContext.
		/// </summary>
		private SyntaxContextDetector syntaxContextDetector;

		private CodeContextDetector codeContextDetector;

		public ContextProcessor(IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, SyntaxContextDetector syntaxContextDetector, CodeContextDetector codeContextDetector)
		{
			this.host = host;
			this.environment = environment;
			this.syntaxContextDetector = syntaxContextDetector;
			this.codeContextDetector = codeContextDetector;
		}

		/// <summary>
		/// Casts on every access, so a host whose CodeSource is not a Source makes this throw
		/// InvalidCastException.
		/// </summary>
		private Source CodeSource
		{
			get
			{
				return (Source)this.host.CodeSource;
			}
		}

		/// <summary>
		/// Marks each entry whose helper accepts the position with UpdateSyntaxContext and leaves
		/// the other entries' Status untouched. Returns true if at least one entry passed;
		/// ProcessGroupAsync drops the whole group when none did.
		/// </summary>
		private bool CheckPreUpdate(List<ContextProcessData> dataList, Point position)
		{
			bool flag = false;
			foreach (ContextProcessData contextProcessData in dataList)
			{
				if (contextProcessData.Helper.PreUpdateCheck(position))
				{
					contextProcessData.Status = ContextStatus.UpdateSyntaxContext;
					flag = true;
				}
			}
			return flag;
		}

		/// <summary>
		/// An entry whose helper supplies its own context is finished here. A null result clears
		/// Context and makes the method return true, meaning at least one entry still needs the
		/// parsed statement; false means custom contexts covered every entry, so no parsing is
		/// done.
		/// </summary>
		private bool CreateCustomContexts(List<ContextProcessData> dataList, Point position)
		{
			bool flag = false;
			foreach (ContextProcessData contextProcessData in dataList)
			{
				EntireContext entireContext = contextProcessData.Helper.CreateCustomContext(position, this.environment);
				if (entireContext != null)
				{
					contextProcessData.Context = entireContext;
				}
				else
				{
					contextProcessData.Context = null;
					flag = true;
				}
			}
			return flag;
		}

		/// <summary>
		/// Entries marked UpdateSyntaxContext whose helper asks for detection go to the detector in
		/// one batch. Every other entry reuses the syntax context of its controller's current
		/// context, or null when there is none. Afterwards every entry, detected or not, is marked
		/// UpdateCodeContext.
		/// </summary>
		private void FillSyntaxContexts(List<ContextProcessData> dataList, ITokenStreamEx tokens, ISqlScriptState scriptState, bool cutTextToPosition)
		{
			List<ContextProcessData> list = new List<ContextProcessData>(dataList.Count);
			foreach (ContextProcessData contextProcessData in dataList)
			{
				if (contextProcessData.Status == ContextStatus.UpdateSyntaxContext && contextProcessData.Helper.NeedDetectSyntaxContext(contextProcessData.Context.StatementSpan, contextProcessData.Context.Position))
				{
					list.Add(contextProcessData);
				}
				else
				{
					contextProcessData.Context.SyntaxContext = ((contextProcessData.Controller.CurrentContext != null) ? contextProcessData.Controller.CurrentContext.SyntaxContext : null);
				}
			}
			if (list.Count > 0)
			{
				this.syntaxContextDetector.FillSyntaxContext(list, tokens, scriptState, cutTextToPosition);
			}
			dataList.ForEach(delegate(ContextProcessData data)
			{
				data.Status = ContextStatus.UpdateCodeContext;
			});
		}

		/// <summary>
		/// The script context at start is requested with full validation and its result discarded,
		/// so validation has run before the token range is read.
		/// </summary>
		private ITokenStreamEx GetValidatedTokens(Point start, Point end)
		{
			this.CodeSource.GetScriptContext(start, TextAction.ValidateWithAllErrors);
			return this.CodeSource.GetTokens(start, end, true);
		}

		private ITokenStreamEx GetTokens(Point start, Point end, bool includeBounds = true)
		{
			return this.CodeSource.GetTokens(start, end, includeBounds);
		}

		/// <summary>
		/// With includeBounds the statement is fully validated, otherwise only parsed. Either item
		/// of the result may be null: the span when no script context is found, and the tokens when
		/// the source has exceeded its error limit, which makes ProcessGroupAsync stop. Quoted
		/// tokens are converted by the ANSI quotes setting, treated as off when there is no state.
		/// </summary>
		private async Task<Tuple<TextSpan, ITokenStreamEx>> GetStatementTokensAsync(Point location, bool cutTextToLocation, bool includeBounds)
		{
			Source source = (Source)this.host.CodeSource;
			IScriptContext scriptContext = await source.GetScriptContextAsync(location, includeBounds ? TextAction.ValidateWithAllErrors : TextAction.Parse);
			TextSpan textSpan = (scriptContext != null) ? scriptContext.TextSpan : null;
			bool hasAnsiQuotes = scriptContext != null && (scriptContext.State?.AnsiQuotes ?? false);
			ITokenStreamEx tokens = source.IsErrorLimitExceeded ? null : new TokenStream(source.GetTokenSource(scriptContext, cutTextToLocation).ConvertQuotedTokens(hasAnsiQuotes), false);
			return Tuple.Create<TextSpan, ITokenStreamEx>(textSpan, tokens);
		}

		/// <summary>
		/// Detection runs only for entries left at UpdateCodeContext whose helper wants it.
		/// Otherwise the current context decides: its code context is reset to null or copied, and
		/// with no current context the result is null. Only detection and reset set
		/// CodeContextUpdated.
		/// </summary>
		private void FillCodeContext(ContextProcessData data, ITokenStreamEx tokens, TextSpan statementSpan, Point position, bool ansiQuotes)
		{
			if (data.Status == ContextStatus.UpdateCodeContext && data.Helper.NeedDetectCodeContext(data.Context.SyntaxContext))
			{
				List<CriteriaInfo> criteria = data.Context.SyntaxContext.SearchCriteria;
				bool isSearchCriteriaExists = criteria != null && criteria.Count > 0;
				// A valid CutOffset replaces the statement tokens with validated tokens from the
				// statement start up to that offset.
				if (!data.CutOffset.IsInvalidPoint())
				{
					tokens = this.GetValidatedTokens(statementSpan.Start, data.CutOffset);
				}
				// The second stream runs from where the first ends to the largest possible point,
				// so the detector also sees the text after the statement; any search criteria on
				// the syntax context turn the detector's search flag on.
				data.Context.CodeContext = this.codeContextDetector.DetectContext(tokens, this.GetValidatedTokens(tokens.EofPosition, new Point(int.MaxValue, int.MaxValue)), position, isSearchCriteriaExists, ansiQuotes, data.Controller.Feature);
				data.Status = ContextStatus.CodeContextUpdated;
				return;
			}
			if (data.Controller.CurrentContext != null)
			{
				if (data.Helper.ResetCodeContext(data.Context.SyntaxContext))
				{
					data.Context.CodeContext = null;
					data.Status = ContextStatus.CodeContextUpdated;
					return;
				}
				data.Context.CodeContext = data.Controller.CurrentContext.CodeContext;
				return;
			}
			else
			{
				data.Context.CodeContext = null;
			}
		}

		/// <summary>
		/// Leaves the entries as they are when no entry passes the pre-update check, when custom
		/// contexts cover every entry, or when no statement tokens are available.
		/// </summary>
		private async Task ProcessGroupAsync(List<ContextProcessData> dataList, ContextPosition contextPosition)
		{
			Point position = contextPosition.Position;
			if (!this.CheckPreUpdate(dataList, position) || !this.CreateCustomContexts(dataList, position))
			{
				return;
			}
			Tuple<TextSpan, ITokenStreamEx> statement = await this.GetStatementTokensAsync(position, contextPosition.CutTextToPosition, contextPosition.IncludeStatementBorders);
			ITokenStreamEx tokens = statement.Item2;
			TextSpan statementSpan = statement.Item1;
			if (tokens == null)
			{
				return;
			}
			ISqlScriptState scriptState = this.environment.GetScriptState(position);
			// Only entries without a custom context go on; those with one keep it.
			dataList = dataList.FindAll((ContextProcessData data) => data.Context == null);
			foreach (ContextProcessData contextProcessData in dataList)
			{
				// Entries without a custom context get fresh contexts, so the syntax detector
				// works from the parsed statement.
				contextProcessData.Context = new EntireContext();
				contextProcessData.Context.Position = position;
				contextProcessData.Context.StatementSpan = statementSpan;
				contextProcessData.Context.Host = this.host;
				contextProcessData.Context.Environment = this.environment;
				contextProcessData.RelativePosition = position;
			}
			this.FillSyntaxContexts(dataList, tokens, scriptState, contextPosition.CutTextToPosition);
			foreach (ContextProcessData contextProcessData in dataList)
			{
				// Each entry gets a newly built token stream and span, so no stream object is
				// shared between code detections.
				statement = await this.GetStatementTokensAsync(position, contextPosition.CutTextToPosition, contextPosition.IncludeStatementBorders);
				this.FillCodeContext(contextProcessData, statement.Item2, statement.Item1, position, scriptState.AnsiQuotes);
			}
		}

		/// <summary>
		/// Entries whose feature is RefactoringRename or that have no helper are skipped. Grouping
		/// by ContextPosition lets entries with equal position and flags share one statement parse;
		/// for example, two entries at (5, 2) with the same flags form one group, and a third at
		/// (5, 2) with other flags forms another.
		/// </summary>
		public async Task ProcessAsync(List<ContextProcessData> dataList)
		{
			Dictionary<ContextPosition, List<ContextProcessData>> dictionary = new Dictionary<ContextPosition, List<ContextProcessData>>();
			foreach (ContextProcessData contextProcessData in dataList)
			{
				// An inactive host here ends the call before any group is processed; in the loop
				// below it only stops the remaining groups.
				if (!this.host.IsActive)
				{
					return;
				}
				if (contextProcessData.Controller.Feature != ZalbeLiaFeature.RefactoringRename && contextProcessData.Helper != null)
				{
					ContextPosition key = new ContextPosition(contextProcessData.AbsolutePosition, contextProcessData.Helper.NeedCutTextToPosition, contextProcessData.Helper.IncludeStatementBorders);
					List<ContextProcessData> list;
					if (!dictionary.TryGetValue(key, out list))
					{
						dictionary[key] = (list = new List<ContextProcessData>());
					}
					list.Add(contextProcessData);
				}
			}
			foreach (KeyValuePair<ContextPosition, List<ContextProcessData>> keyValuePair in dictionary)
			{
				if (!this.host.IsActive)
				{
					break;
				}
				await this.ProcessGroupAsync(keyValuePair.Value, keyValuePair.Key);
			}
		}

		/// <summary>
		/// The stored syntax span is widened by one column on insert and narrowed by one on delete.
		/// The syntax is re-detected only when the cursor falls inside it, and the result is kept
		/// only if it starts at the same place. Otherwise the syntax context is cleared.
		/// </summary>
		private void RefreshSyntaxContext(ContextProcessData data, bool extendEnd)
		{
			ISyntaxContext syntaxContext = data.Context.SyntaxContext;
			if (syntaxContext == null)
			{
				return;
			}
			Point absolutePosition = data.AbsolutePosition;
			Point end = syntaxContext.End;
			// end is a copy, so syntaxContext.End is unchanged: a context ending at X = 12 is
			// tested against a span ending at X = 13 after an insert and X = 11 after a delete.
			end.X += (extendEnd ? 1 : (-1));
			TextSpan textSpan = new TextSpan(syntaxContext.Start, end);
			if (textSpan.Contains(absolutePosition) != HitTestResult.NotFound)
			{
				// Detection sees only the tokens of the adjusted span, not the whole statement.
				ITokenStreamEx tokens = this.GetTokens(syntaxContext.Start, end, true);
				data.RelativePosition = absolutePosition;
				ISqlScriptState scriptState = this.environment.GetScriptState(absolutePosition);
				List<ContextProcessData> list = new List<ContextProcessData>
				{
					data
				};
				this.syntaxContextDetector.FillSyntaxContext(list, tokens, scriptState, false);
				SyntaxContext syntaxContext2 = data.Context.SyntaxContext as SyntaxContext;
				if (syntaxContext2 != null && syntaxContext2.Start == syntaxContext.Start)
				{
					// The new context takes over the old one's initial data.
					syntaxContext2.StoreInitialData(syntaxContext);
					return;
				}
				data.Context.SyntaxContext = null;
				return;
			}
			else
			{
				data.Context.SyntaxContext = null;
			}
		}

		/// <summary>
		/// Returns true when data.Context ends up null, either because the controller has no
		/// current context or because the refreshed syntax context was cleared. False means
		/// data.Context holds a copy of the current context at the new position with a re-detected
		/// syntax context.
		/// </summary>
		private bool UpdateFromCurrentContext(ContextProcessData data, Point position, bool extendEnd)
		{
			EntireContext currentContext = data.Controller.CurrentContext;
			if (currentContext != null)
			{
				// A new object is assigned, so setting its SyntaxContext during the refresh does
				// not change the controller's CurrentContext reference.
				data.Context = new EntireContext(currentContext)
				{
					Position = position
				};
				this.RefreshSyntaxContext(data, extendEnd);
			}
			if (currentContext == null || data.Context.SyntaxContext == null)
			{
				data.Context = null;
				return true;
			}
			return false;
		}

		public bool UpdateContextOnInsert(ContextProcessData data, Point position)
		{
			return this.UpdateFromCurrentContext(data, position, true);
		}

		public bool UpdateContextOnDelete(ContextProcessData data, Point position)
		{
			return this.UpdateFromCurrentContext(data, position, false);
		}

		/// <summary>
		/// Equals compares all three fields and GetHashCode matches it, which lets ProcessAsync use
		/// this struct as a Dictionary key.
		/// </summary>
		private struct ContextPosition
		{
			public ContextPosition(Point position, bool cutTextToPosition, bool includeStatementBorders)
			{
				this.Position = position;
				this.CutTextToPosition = cutTextToPosition;
				this.IncludeStatementBorders = includeStatementBorders;
			}

			public override int GetHashCode()
			{
				// bool.GetHashCode is 1 for true and 0 for false, so the flags flip bits 29 and 30
				// of the point's hash: with both true, a point hash of 7 becomes 0x60000007.
				return this.Position.GetHashCode() ^ this.CutTextToPosition.GetHashCode() << 29 ^ this.IncludeStatementBorders.GetHashCode() << 30;
			}

			public override bool Equals(object obj)
			{
				bool flag = false;
				if (obj is ContextProcessor.ContextPosition)
				{
					ContextProcessor.ContextPosition other = (ContextProcessor.ContextPosition)obj;
					flag = (this.Position.Equals(other.Position) && this.CutTextToPosition == other.CutTextToPosition && this.IncludeStatementBorders == other.IncludeStatementBorders);
				}
				return flag;
			}

			public Point Position;

			public bool CutTextToPosition;

			public bool IncludeStatementBorders;
		}
	}
}
