/*
 * Builds editor contexts (statement span, syntax context and code context) for a batch of
 * ContextProcessData entries at their positions. FillContextsAsync groups the entries by position
 * and by the helper's cut and bounds flags, then handles each group in turn. For each group,
 * helpers decide whether an update is needed or supply a custom context; the remaining entries get
 * a fresh EntireContext. The syntax detector fills syntax contexts, then the code detector fills
 * code contexts. Status moves from UpdateSyntaxContext to UpdateCodeContext to CodeContextUpdated.
 * Entries that are not re-detected take their contexts from their controller's current context.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.SytaTor.Utils.Lexer;
using Devart.SytaTor.Utils;
using Devart.Shell.LanguageService;
using Devart.SytaTor.ZalbeLia.SyntaxContexts.Enums;
using Devart.Shell.Common;
using Devart.Shell.Threading;
using System.Threading.Tasks.Schedulers;
using TokenTools = Devart.SytaTor.LanguageService.TokenTools;

namespace Devart.SytaTor.ZalbeLia
{
	internal class ContextProvider
	{
		#region inner types

		/// <summary>
		/// Dictionary key for grouping entries. Two keys are equal only when the position and both
		/// flags match.
		/// </summary>
		struct ContextPosition
		{
			public Point Position;
			public bool CutToPosition;
			public bool IncludeBounds;

			public ContextPosition(Point position, bool cutToPos, bool includeBounds)
			{
				this.Position = position;
				this.CutToPosition = cutToPos;
				this.IncludeBounds = includeBounds;
			}

			public override int GetHashCode()
			{
				// bool hashes to 1 or 0, so the flags toggle bits 29 and 30 of the point's hash.
				// For example, both true XORs in 0x60000000.
				return this.Position.GetHashCode() ^
					(this.CutToPosition.GetHashCode() << 29) ^
					(this.IncludeBounds.GetHashCode() << 30);
			}

			public override bool Equals(object obj)
			{
				bool result = false;
				if (obj is ContextPosition)
				{
					ContextPosition pos = (ContextPosition) obj;
					result = this.Position.Equals(pos.Position) && (this.CutToPosition == pos.CutToPosition) && (this.IncludeBounds == pos.IncludeBounds);
				}
				return result;
			}
		}

		#endregion

		private IZalbeLiaWindowHost host;
		private IZalbeLiaEnvironmentDescriptor environment;
		private SyntaxContextDetector syntaxDetector;
		private CodeContextDetector codeDetector;
		private TaskFactory factory;

		public ContextProvider(IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, SyntaxContextDetector syntaxDetector,
			CodeContextDetector codeDetector)
		{
			this.host = host;
			this.environment = environment;
			this.syntaxDetector = syntaxDetector;
			this.codeDetector = codeDetector;
			var scheduler = new LimitedConcurrencyLevelTaskScheduler(1);
			this.factory = new TaskFactory(scheduler);
		}

		private Source Source
		{
			get { return (Source)this.host.CodeSource; }
		}

		/// <summary>
		/// Marks every entry whose helper wants an update and returns true if at least one did.
		/// Entries whose helper returns false keep their previous status.
		/// </summary>
		private bool PreUpdateCheck(List<ContextProcessData> dataList, Point position)
		{
			bool result = false;
			foreach (ContextProcessData contextData in dataList)
			{
				if (contextData.Helper.PreUpdateCheck(position))
				{
					contextData.Status = ContextStatus.UpdateSyntaxContext;
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Entries with a custom context keep it. Those that get null are left with a null Context,
		/// which later selects them for the full parse. Returns true if at least one entry needs
		/// that parse.
		/// </summary>
		private bool CreateCustomContext(List<ContextProcessData> dataList, Point position)
		{
			bool result = false;
			foreach (ContextProcessData contextData in dataList)
			{
				EntireContext context = contextData.Helper.CreateCustomContext(position, this.environment);
				if (context != null )
					contextData.Context = context;
				else
				{
					contextData.Context = null;
					result = true;
				}
			}

			return result;
		}

		/// <summary>
		/// Sends only marked entries whose helper asks for detection to the detector, in one batch.
		/// All other entries copy the controller's current syntax context, or null. Only the
		/// detected entries advance to UpdateCodeContext.
		/// </summary>
		private void FillSyntaxContext(List<ContextProcessData> dataList, ITokenStreamEx tokens, ISqlScriptState scriptState, bool cutToOffset)
		{
			List<ContextProcessData> syntaxUpdateList = new List<ContextProcessData>(dataList.Count);
			foreach (ContextProcessData contextData in dataList)
			{
				if (contextData.Status == ContextStatus.UpdateSyntaxContext && contextData.Helper.NeedDetectSyntaxContext(contextData.Context.StatementSpan, contextData.Context.Position))
					syntaxUpdateList.Add(contextData);
				else
				{
					contextData.Context.SyntaxContext = contextData.Controller.CurrentContext != null ? contextData.Controller.CurrentContext.SyntaxContext : null;
				}
			}

			if (syntaxUpdateList.Count > 0)
			{
				syntaxDetector.FillSyntaxContext(syntaxUpdateList, tokens, scriptState, cutToOffset);
				foreach (ContextProcessData contextData in syntaxUpdateList)
				{
					contextData.Status = ContextStatus.UpdateCodeContext;
				}
			}
		}

		/// <summary>
		/// Requests the script context for text ranges and the statement range at start, then reads
		/// tokens from start to endPoint with hidden tokens skipped.
		/// </summary>
		private ITokenStreamEx GetTokensInRangeFromContext(Point start, Point endPoint)
		{
			this.Source.GetScriptContext(start, TextAction.TextRanges | TextAction.StatementRange);
			return this.Source.GetTokens(start, endPoint, true);
		}

		private ITokenStreamEx GetTokensInRange(Point start, Point end, bool skipHidden = true)
		{
			return this.Source.GetTokens(start, end, skipHidden);
		}

		/// <summary>
		/// includeBounds chooses between requesting the statement range and requesting tokens.
		/// Tokens are null once the source's error limit is exceeded, and the span is null when no
		/// context is found. ANSI quotes apply only when both the context and its state exist and
		/// report them.
		/// </summary>
		private async Task<Tuple<TextSpan, ITokenStreamEx>> GetTokensToPrompt(Point location, bool cutTextToLocation, bool includeBounds, bool skipHidden)
		{
			Source src = (Source)host.CodeSource;
			IScriptContext context = await src.GetScriptContextAsync(location, 
				includeBounds ? TextAction.TextRanges | TextAction.StatementRange 
				: TextAction.TextRanges | TextAction.Tokens);
			TextSpan span = context == null ? null : context.TextSpan;
			bool ansiQuotes = context?.State?.AnsiQuotes == true;
			ITokenStreamEx tokens = src.IsErrorLimitExceeded
				? null
				: new TokenStream(src.GetTokenSource(context, cutTextToLocation).ConvertQuotedTokens(ansiQuotes), skipHidden); 
			return Tuple.Create(span, tokens);
		}

		/// <summary>
		/// Runs detection only for entries that reached UpdateCodeContext and whose helper asks for
		/// it. Otherwise the entry either resets its code context, which still counts as an update,
		/// or inherits it from the current context, or gets null when there is no current context.
		/// </summary>
		private void FillCodeContext(ContextProcessData contextData, ITokenStreamEx tokens, TextSpan span, Point relativePosition, bool ansiQuotes)
		{
			if (contextData.Status == ContextStatus.UpdateCodeContext && contextData.Helper.NeedDetectCodeContext(contextData.Context.SyntaxContext))
			{
				List<CriteriaInfo> criteria = contextData.Context.SyntaxContext.SearchCriteria;
				bool searchQuery = criteria != null && criteria.Count > 0;
				// A valid CutOffset replaces the token stream with the range from the statement
				// start to that offset. This relies on span being non-null.
				if (!contextData.CutOffset.IsInvalidPoint())
					tokens = this.GetTokensInRangeFromContext(span.Start, contextData.CutOffset);
				// The second stream runs from the end of the first stream to the end of the text,
				// giving the detector the text that follows.
				contextData.Context.CodeContext = codeDetector.DetectContext(tokens, this.GetTokensInRangeFromContext(tokens.EofPosition, new Point(Int32.MaxValue, Int32.MaxValue)), relativePosition, searchQuery, ansiQuotes, contextData.Controller.Feature);
				contextData.Status = ContextStatus.CodeContextUpdated;
			}
			else if (contextData.Controller.CurrentContext != null)
			{
				if (contextData.Helper.ResetCodeContext(contextData.Context.SyntaxContext))
				{
					contextData.Context.CodeContext = null;
					contextData.Status = ContextStatus.CodeContextUpdated;
				}
				else
				{
					contextData.Context.CodeContext = contextData.Controller.CurrentContext.CodeContext;
				}
			}
			else
			{
				contextData.Context.CodeContext = null;
			}
		}

		/// <summary>
		/// Stops early when no helper requests an update, when every entry received a custom
		/// context, or when no tokens are available.
		/// </summary>
		private async Task FillContextsAtPos(List<ContextProcessData> dataList, ContextPosition contextPosition)
		{
			Point position = contextPosition.Position;
			if (!this.PreUpdateCheck(dataList, position) || !this.CreateCustomContext(dataList, position) )
				return;
			
			var result = await this.GetTokensToPrompt(position, contextPosition.CutToPosition, contextPosition.IncludeBounds, false);
			ITokenStreamEx tokens = result.Item2;
			if (tokens == null)
				return;
			TextSpan span = result.Item1;
			ISqlScriptState scriptState = this.environment.GetScriptState(position);
			// Only entries without a custom context go through the full syntax and code detection
			// below.
			dataList = dataList.FindAll(data => data.Context == null);

			foreach (ContextProcessData contextData in dataList)
			{
				// Entries without a custom context get a fresh one for the full parse.
				contextData.Context = new EntireContext();
				contextData.Context.Position = position;
				contextData.Context.StatementSpan = span;
				contextData.Context.Host = this.host;
				contextData.Context.Environment = this.environment;
				contextData.RelativePosition = position;
			}
			FillSyntaxContext(dataList, tokens, scriptState, contextPosition.CutToPosition);

			// The code pass re-reads tokens for each entry with hidden tokens skipped, while the
			// syntax pass above used a stream that kept them.
			foreach (ContextProcessData contextData in dataList)
			{
				result = await this.GetTokensToPrompt(position, contextPosition.CutToPosition, contextPosition.IncludeBounds, true);
				tokens = result.Item2;
				span = result.Item1;
				FillCodeContext(contextData, tokens, span, position, scriptState.AnsiQuotes);
			}
		}

		private Size GetRelativePositionDelta(Point position, TextSpan span)
		{
			Size result = Size.Empty;
			if (span != null)
			{
				result.Height = span.Start.Y;
				if (span.Start.Y == position.Y)
				{
					result.Width = span.Start.X;
				}
			}
			return result;
		}

		#region Enlarge Compress SyntaxContext

		/// <summary>
		/// Re-detects syntax over the current range with its end moved one column right (enlarge)
		/// or left. For example, an end of (12,4) becomes (13,4) or (11,4). The result is kept only
		/// when the position lies inside the new range and the new context starts where the old one
		/// did; otherwise SyntaxContext becomes null.
		/// </summary>
		private void FillPartialSyntaxContext(ContextProcessData processData, bool enlarge)
		{
			ISyntaxContext syntaxContext = processData.Context.SyntaxContext;
			if (syntaxContext == null)
			{
				return;
			}
			
			Point position = processData.AbsolutePosition;
			
			Point end = syntaxContext.End;
			end.X += enlarge ? 1 : -1;

			if (new TextSpan(syntaxContext.Start, end).Contains(position) == TextSpan.RelativePosition.Inside)
			{
				ITokenStreamEx tokens = this.GetTokensInRange(syntaxContext.Start, end);
				processData.RelativePosition = position;
				ISqlScriptState scriptState = this.environment.GetScriptState(position);
				List<ContextProcessData> list = new List<ContextProcessData>() { processData };
				syntaxDetector.FillSyntaxContext(list, tokens, scriptState, false);

				SyntaxContext result = processData.Context.SyntaxContext as SyntaxContext;
				if (result != null && result.Start == syntaxContext.Start)
				{
					result.StoreInitialData(syntaxContext);
					return;
				}
				else
				{
					processData.Context.SyntaxContext = null;
					return;
				}
			}
			processData.Context.SyntaxContext = null;
		}

		/// <summary>
		/// Works on a copy of the controller's current context. Returns false on success. Returns
		/// true and clears Context when there is no current context or the partial detection fails.
		/// The position argument sets only Context.Position, while the range check uses
		/// AbsolutePosition.
		/// </summary>
		private bool ModifySyntaxContext(ContextProcessData processData, Point position, bool enlarge)
		{
			EntireContext current = processData.Controller.CurrentContext;
			if (current != null)
			{
				processData.Context = new EntireContext(current);
				processData.Context.Position = position;
				this.FillPartialSyntaxContext(processData, enlarge);
			}
			if ((current != null) && (processData.Context.SyntaxContext != null))
			{
				return false;
			}
			else
			{
				processData.Context = null;
				return true;
			}
		}

		public bool EnlargeContext(ContextProcessData processData, Point position)
		{
			return this.ModifySyntaxContext(processData, position, true);
		}

		public bool CompressContext(ContextProcessData processData, Point position)
		{
			return this.ModifySyntaxContext(processData, position, false);
		}

		/// <summary>
		/// Skips Format-feature entries and entries without a helper. Groups are awaited one after
		/// another, in dictionary enumeration order.
		/// </summary>
		public async Task FillContextsAsync(List<ContextProcessData> dataList)
		{
			Dictionary<ContextPosition, List<ContextProcessData>> positions = new Dictionary<ContextPosition, List<ContextProcessData>>();
			foreach (ContextProcessData contextData in dataList)
			{
				if (contextData.Controller.Feature != ZalbeLiaFeature.Format && contextData.Helper != null)
				{
					ContextPosition contextPos = new ContextPosition(contextData.AbsolutePosition, contextData.Helper.NeedCutTextToPosition, contextData.Helper.IncludeStatementBorders);
					List<ContextProcessData> sameContextDataList;
					if (!positions.TryGetValue(contextPos, out sameContextDataList))
					{
						positions[contextPos] = sameContextDataList = new List<ContextProcessData>();
					}
					sameContextDataList.Add(contextData);
				}
			}

			foreach (var kvp in positions)
			{
				await FillContextsAtPos(kvp.Value, kvp.Key);
			}
		}

		#endregion
	}
}
