/*
 * Runs context detection for a set of items that share one caret position. It asks the editor for
 * the script context around the position, seeds every item's EntireContext, and tokenizes the
 * statement once so SyntaxContextDetector can fill each syntax context. It then builds code
 * contexts per item with CodeContextUpdater. The syntax pass must run first, because it sets the
 * status and cut offset that the code pass reads. The cancellation token throws
 * OperationCanceledException once cancelled.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.ContextDetection
{
	internal class ContextsUpdater
	{
		private readonly IIocContainer container;
		private readonly IZalbeLiaWindowHost windowHost;
		private readonly IZalbeLiaEnvironmentDescriptor hostDescriptor;
		private readonly CancellationToken token;

		public ContextsUpdater(IIocContainer container, IZalbeLiaWindowHost windowHost,
			IZalbeLiaEnvironmentDescriptor hostDescriptor, CancellationToken token)
		{
			this.container = container;
			this.windowHost = windowHost;
			this.hostDescriptor = hostDescriptor;
			this.token = token;
		}

		public void UpdateContext(List<ContextProcessData> dataList, ContextRequestSettings requestSettings)
		{
			this.token.ThrowIfCancellationRequested();
			// An editor source that is not an IDbEditorSource, or a missing script context, ends
			// the call and leaves the items untouched.
			if (!(this.windowHost.EditorSource is IDbEditorSource editorSource))
			{
				return;
			}
			var scriptContext = editorSource.GetScriptContext(requestSettings.AbsolutePosition, GetExplicitTextAction(requestSettings.Feature));
			if (scriptContext == null)
			{
				return;
			}

			var absolutePosition = requestSettings.AbsolutePosition;

			foreach (var ctx in dataList)
			{
				// Each item gets a fresh EntireContext, so results of an earlier run are dropped;
				// its relative position starts out equal to the absolute one.
				ctx.Context = new EntireContext
				{
					Position = absolutePosition,
					StatementSpan = scriptContext.TextSpan
				};
				ctx.RelativePosition = absolutePosition;
			}

			var state = this.hostDescriptor.GetScriptState(absolutePosition);
			// One stream over the whole statement is shared by every item in the syntax pass.
			var stream = GetTokenStream(editorSource, scriptContext, requestSettings.AllowUnterminatedComments, false);
			UpdateSyntaxContext(dataList, stream);
			UpdateCodeContext(editorSource, dataList, scriptContext, requestSettings, state ?? SqlScriptState.Default);
		}

		private void UpdateCodeContext(IDbEditorSource editorSource, List<ContextProcessData> data, IScriptContext context, ContextRequestSettings requestSettings, ISqlScriptState state)
		{
			var codeContextUpdater = new CodeContextUpdater(this.container, this.windowHost, this.token);
			foreach (var ctxProcessData in data)
			{
				this.token.ThrowIfCancellationRequested();

				// The first item that is not waiting for its code context, or that lacks a syntax
				// context, ends the whole method, so the items after it keep their status.
				if (ctxProcessData.Status != ContextStatus.UpdateCodeContext || ctxProcessData.Context.SyntaxContext == null)
				{
					return;
				}

				// An invalid cut offset means tokenizing the whole script context; otherwise
				// tokens run from the statement start to the cut offset. The second stream covers
				// everything from the first stream's end to the far end of the text, so the
				// updater sees the text on both sides of the cut.
				var tokenized = ctxProcessData.CutOffset.IsInvalidPoint()
					? GetTokenStream(editorSource, context, requestSettings.AllowUnterminatedComments, true)
					: GetTokenStream(editorSource, context.TextSpan.Start, ctxProcessData.CutOffset);

				var tokenizedEnd = GetTokenStream(editorSource, tokenized.EofPosition, new Point(int.MaxValue, int.MaxValue));
				ctxProcessData.Context.CodeContext = codeContextUpdater.UpdateContext(tokenized, tokenizedEnd, ctxProcessData, state, context.StartRule);
				ctxProcessData.Status = ContextStatus.CodeContextUpdated;
			}
		}

		private ITokenStreamEx GetTokenStream(IDbEditorSource editorSource, Point start, Point end)
		{
			return this.ConvertToITokenStreamEx(editorSource.GetTokenSource(start, end), editorSource.ServerInformation);
		}

		/// <summary>
		/// Features without their own case fall back to TextAction.AutoComplete.
		/// </summary>
		private TextAction GetExplicitTextAction(ZalbeLiaFeature feature)
		{
			switch (feature)
			{
				case ZalbeLiaFeature.ParameterInfo:
					return TextAction.ParameterInfo;
				case ZalbeLiaFeature.MemberList:
					return TextAction.MemberList;
				case ZalbeLiaFeature.Highlight:
					return TextAction.Highlight;
				case ZalbeLiaFeature.MergeValues:
					return TextAction.MergeValues;
				default:
					return TextAction.AutoComplete;
			}
		}

		private ITokenStreamEx GetTokenStream(IDbEditorSource editorSource, IScriptContext context, bool allowUnterminatedComments, bool convertToEnd)
		{
			var tokenSource = editorSource.GetTokenSource(context, allowUnterminatedComments);
			// Quoted tokens are converted according to the script state's ANSI quotes setting
			// before the stream is built.
			return this.ConvertToITokenStreamEx(tokenSource.ConvertQuotedTokens(context.State.AnsiQuotes), editorSource.ServerInformation, convertToEnd);
		}

		private ITokenStreamEx ConvertToITokenStreamEx(ISqlTokenSource tokenSource, IServerInformation serverInformation, bool convertToEnd = true)
		{
			// The provider is resolved from the container on every call.
			var streamProvider = this.container.Resolve<ITokenStreamProvider>();
			return streamProvider.CreateTokenStream(tokenSource, serverInformation, convertToEnd);
		}

		private void UpdateSyntaxContext(List<ContextProcessData> processDataList, ITokenStreamEx tokens)
		{
			// The detector runs only for a non-empty list. Every item is then marked
			// UpdateCodeContext, the status that the code pass requires.
			if (processDataList.Count > 0)
			{
				var detector = new SyntaxContextDetector(this.container, this.token);
				detector.FillSyntaxContext(processDataList, tokens);
			}

			processDataList.ForEach(data =>
			{
				data.Status = ContextStatus.UpdateCodeContext;
			});
		}
	}
}
