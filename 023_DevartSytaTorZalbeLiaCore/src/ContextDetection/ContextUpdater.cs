/*
 * Fills in syntax and code contexts for a batch of items at one editor position. The script
 * context is looked up first, and each item gets a fresh EntireContext for that statement. A
 * syntax pass then runs over the statement's tokens. Last, a per-item pass splits the source into
 * token streams before and after each item's cut point and asks the collector for a code context.
 * The shared cancellation token is checked before the lookup and before each item.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.ContextDetection
{
	internal class ContextUpdater
	{
		private readonly IIocContainer container;

		private readonly IZalbeLiaWindowHost windowHost;

		private readonly Devart.SytaTor.IZalbeLiaEnvironmentDescriptor environmentDescriptor;

		private readonly CancellationToken cancellationToken;

		public ContextUpdater(IIocContainer container, IZalbeLiaWindowHost windowHost, Devart.SytaTor.IZalbeLiaEnvironmentDescriptor environmentDescriptor, CancellationToken cancellationToken)
		{
			this.container = container;
			this.windowHost = windowHost;
			this.environmentDescriptor = environmentDescriptor;
			this.cancellationToken = cancellationToken;
		}

		/// <summary>
		/// The order matters: the code-context pass only handles items that the syntax pass marked
		/// UpdateCodeContext and gave a syntax context.
		/// </summary>
		public void UpdateContexts(List<ContextProcessData> contexts, ContextRequest request)
		{
			Point position = request.Position;
			IScriptContext scriptContext = GetScriptContext(position, request.Feature);
			// When no script context exists at the position, the list is returned unchanged and no
			// item's context is reset.
			if (scriptContext == null)
			{
				return;
			}
			contexts.ForEach(delegate(ContextProcessData data)
			{
				data.Context = new EntireContext
				{
					Position = position,
					StatementSpan = scriptContext.TextSpan
				};
				data.RelativePosition = position;
			});
			ISqlScriptState scriptState = environmentDescriptor.GetScriptState(position);
			// The syntax pass keeps hidden tokens, because CreateStatementTokenStream defaults
			// skipHidden to false.
			FillSyntaxContext(contexts, CreateStatementTokenStream(scriptContext, request.EntireStatement));
			UpdateCodeContexts(contexts, scriptContext, request, scriptState);
		}

		private IDbEditorSource EditorSource
		{
			// The cast throws InvalidCastException if the host's editor source is not an
			// IDbEditorSource.
			get { return (IDbEditorSource)windowHost.EditorSource; }
		}

		private void FillSyntaxContext(List<ContextProcessData> contexts, ITokenStreamEx tokenStream)
		{
			if (contexts.Count > 0)
			{
				new SyntaxContextDetector(container, cancellationToken).FillSyntaxContext(contexts, tokenStream);
			}
			// The detector runs only for a non-empty list, but every item is still marked for the
			// code-context pass, whatever the detector filled in.
			contexts.ForEach(delegate(ContextProcessData data)
			{
				data.Status = ContextStatus.UpdateCodeContext;
			});
		}

		private ITokenStreamEx CreateRangeTokenStream(Point start, Point end)
		{
			return CreateTokenStream(EditorSource.GetTokenSource(start, end));
		}

		private Devart.SytaTor.TextAction GetTextAction(ZalbeLiaFeature feature)
		{
			switch (feature)
			{
			case ZalbeLiaFeature.ParameterInfo:
				return Devart.SytaTor.TextAction.ParameterInfo;
			case ZalbeLiaFeature.QuickInfo:
				return Devart.SytaTor.TextAction.QuickInfo;
			case ZalbeLiaFeature.SmartTips:
				return Devart.SytaTor.TextAction.StatementCompletion;
			case ZalbeLiaFeature.MemberList:
				return Devart.SytaTor.TextAction.ListMembers;
			// SmartTips maps to statement completion, and any feature not listed above falls back
			// to word completion.
			default:
				return Devart.SytaTor.TextAction.CompleteWord;
			}
		}

		private ITokenStreamEx CreateStatementTokenStream(IScriptContext scriptContext, bool entireStatement, bool skipHidden = false)
		{
			ISqlTokenSource tokenSource = EditorSource.GetTokenSource(scriptContext, entireStatement);
			// Quoted tokens are converted according to the script state's AnsiQuotes setting
			// before the stream is built.
			return CreateTokenStream(tokenSource.ConvertQuotedTokens(scriptContext.State.AnsiQuotes), skipHidden);
		}

		private ITokenStreamEx CreateTokenStream(ISqlTokenSource tokenSource, bool skipHidden = true)
		{
			return container.Resolve<ITokenStreamProvider>().CreateTokenStream(tokenSource, EditorSource.ServerInformation, skipHidden);
		}

		private IScriptContext GetScriptContext(Point position, ZalbeLiaFeature feature)
		{
			// Throws OperationCanceledException if cancellation was requested before the editor is
			// queried.
			cancellationToken.ThrowIfCancellationRequested();
			return EditorSource.GetScriptContext(position, GetTextAction(feature));
		}

		private void UpdateCodeContexts(List<ContextProcessData> contexts, IScriptContext scriptContext, ContextRequest request, ISqlScriptState scriptState)
		{
			HZ.CodeContextCollector detector = new HZ.CodeContextCollector(container, windowHost, cancellationToken);
			foreach (ContextProcessData item in contexts)
			{
				cancellationToken.ThrowIfCancellationRequested();
				// This returns rather than skipping, so the first item without a syntax context or
				// the expected status leaves itself and every later item without a code context.
				if (item.Status != ContextStatus.UpdateCodeContext || item.Context.SyntaxContext == null)
				{
					return;
				}
				// Without a valid cut offset, the before stream is the whole statement with hidden
				// tokens skipped. Otherwise it runs from the statement start to the cut offset.
				ITokenStreamEx before = item.CutOffset.IsInvalidPoint() ? CreateStatementTokenStream(scriptContext, request.EntireStatement, skipHidden: true) : CreateRangeTokenStream(scriptContext.TextSpan.Start, item.CutOffset);
				// The after stream starts where the before stream ends and runs to the largest
				// possible point, so it covers the rest of the source.
				ITokenStreamEx after = CreateRangeTokenStream(before.EofPosition, new Point(int.MaxValue, int.MaxValue));
				item.Context.CodeContext = detector.GetCodeContext(before, after, item, scriptState, scriptContext.StartRule);
				item.Status = ContextStatus.CodeContextUpdated;
			}
		}
	}
}
