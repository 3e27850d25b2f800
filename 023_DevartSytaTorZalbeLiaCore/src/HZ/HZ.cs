/*
 * Builds the syntax and code contexts for a list of context-processing items at one position in a
 * database editor. ContextRequest bundles the position, a token-source option and the requesting
 * feature, and acts as an equality key. ScriptContextUpdater gets the script context around the
 * position and stamps each item with an EntireContext for the statement. It then runs syntax
 * detection over a token stream of the statement and derives each item's code context from two
 * token streams split at that item's cut offset. The cancellation token is checked before the work
 * starts and before each item.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Shell;
using ContextProcessData = Devart.SytaTor.ZalbeLia.Core.ContextDetection.ContextProcessData;

namespace HZ;

internal interface ITextColorSource
{
	List<TextColor> TextColors { get; }
}

/// <summary>
/// Value key for a context request: two requests are equal only when position, token-source option
/// and feature all match.
/// </summary>
internal struct ContextRequest
{
	private readonly bool tokenSourceOption;

	private readonly Point position;

	private readonly ZalbeLiaFeature feature;

	public ContextRequest(Point position, bool tokenSourceOption, ZalbeLiaFeature feature)
	{
		this.tokenSourceOption = tokenSourceOption;
		this.feature = feature;
		this.position = position;
	}

	public readonly bool TokenSourceOption => tokenSourceOption;

	public readonly ZalbeLiaFeature Feature => feature;

	public readonly Point Position => position;

	public override int GetHashCode()
	{
		// The bool hash is shifted to bit 29 and the feature hash to bit 30 so they mix into high
		// bits of the position hash instead of cancelling its low bits.
		return Position.GetHashCode() ^ (TokenSourceOption.GetHashCode() << 29) ^ (Feature.GetHashCode() << 30);
	}

	public override bool Equals(object obj)
	{
		if (obj is ContextRequest)
		{
			ContextRequest other = (ContextRequest)obj;
			if (Position.Equals((object)other.Position) && TokenSourceOption == other.TokenSourceOption)
			{
				return Feature == other.Feature;
			}
		}
		return false;
	}
}

internal class ScriptContextUpdater
{
	private readonly IIocContainer container;

	private readonly IZalbeLiaWindowHost windowHost;

	private readonly IZalbeLiaEnvironmentDescriptor environment;

	private readonly CancellationToken cancellationToken;

	public ScriptContextUpdater(IIocContainer container, IZalbeLiaWindowHost windowHost, IZalbeLiaEnvironmentDescriptor environment, CancellationToken cancellationToken)
	{
		this.container = container;
		this.windowHost = windowHost;
		this.environment = environment;
		this.cancellationToken = cancellationToken;
	}

	/// <summary>
	/// Returns without touching the items when the editor source is not a database editor or yields
	/// no script context.
	/// </summary>
	public void UpdateContexts(List<ContextProcessData> items, ContextRequest request)
	{
		cancellationToken.ThrowIfCancellationRequested();
		if (!(windowHost.EditorSource is IDbEditorSource dbEditorSource))
		{
			return;
		}
		IScriptContext scriptContext = dbEditorSource.GetScriptContext(request.Position, GetTextAction(request.Feature));
		if (scriptContext == null)
		{
			return;
		}
		Point point = request.Position;
		foreach (ContextProcessData item in items)
		{
			// Every item gets the same position and statement span; relative position is the
			// request position itself.
			item.Context = new EntireContext
			{
				Position = point,
				StatementSpan = scriptContext.TextSpan
			};
			item.RelativePosition = point;
		}
		ISqlScriptState scriptState = environment.GetScriptState(point);
		FillSyntaxContext(items, CreateScriptTokenStream(dbEditorSource, scriptContext, request.TokenSourceOption, false));
		// A null script state falls back to SqlScriptState.Default.
		UpdateCodeContexts(dbEditorSource, items, scriptContext, request, scriptState ?? SqlScriptState.Default);
	}

	/// <summary>
	/// The detector runs only for a non-empty list, but every item is marked UpdateCodeContext
	/// either way, ready for the code-context pass.
	/// </summary>
	private void FillSyntaxContext(List<ContextProcessData> items, ITokenStreamEx tokenStream)
	{
		if (items.Count > 0)
		{
			new SyntaxContextDetector(container, cancellationToken).FillSyntaxContext(items, tokenStream);
		}
		items.ForEach(delegate(ContextProcessData data)
		{
			data.Status = ContextStatus.UpdateCodeContext;
		});
	}

	private ITokenStreamEx CreateRangeTokenStream(IDbEditorSource editorSource, Point start, Point end)
	{
		return CreateTokenStream(editorSource.GetTokenSource(start, end), editorSource.ServerInformation);
	}

	/// <summary>
	/// Maps the feature to the text action passed to GetScriptContext, e.g. MethodTip gives Paste
	/// and any unlisted feature gives Default.
	/// </summary>
	private TextAction GetTextAction(ZalbeLiaFeature feature)
	{
		return feature switch
		{
			ZalbeLiaFeature.MethodTip => TextAction.Paste, 
			ZalbeLiaFeature.AutoComplete => TextAction.Backspace, 
			ZalbeLiaFeature.StarExpansion => TextAction.StarExpansion, 
			ZalbeLiaFeature.JoinWizard => TextAction.JoinWizard, 
			_ => TextAction.Default, 
		};
	}

	private ITokenStreamEx CreateScriptTokenStream(IDbEditorSource editorSource, IScriptContext scriptContext, bool tokenSourceOption, bool flag)
	{
		ISqlTokenSource tokenSource = editorSource.GetTokenSource(scriptContext, tokenSourceOption);
		// Quoted tokens are converted according to the script's AnsiQuotes state before the stream
		// is built.
		return CreateTokenStream(tokenSource.ConvertQuotedTokens(scriptContext.State.AnsiQuotes), editorSource.ServerInformation, flag);
	}

	/// <summary>
	/// Range streams use the default flag true; the syntax pass requests a script stream with
	/// false.
	/// </summary>
	private ITokenStreamEx CreateTokenStream(ISqlTokenSource tokenSource, IServerInformation serverInformation, bool flag = true)
	{
		return container.Resolve<ITokenStreamProvider>().CreateTokenStream(tokenSource, serverInformation, flag);
	}

	private void UpdateCodeContexts(IDbEditorSource editorSource, List<ContextProcessData> items, IScriptContext scriptContext, ContextRequest request, ISqlScriptState scriptState)
	{
		ioL ioL = new ioL(container, windowHost, cancellationToken);
		foreach (ContextProcessData item in items)
		{
			cancellationToken.ThrowIfCancellationRequested();
			// break, not continue: items after the first one whose Status is not ContextStatus's
			// zero value, or which lacks a syntax context, are left unprocessed.
			if (item.Status != 0 || item.Context.SyntaxContext == null)
			{
				break;
			}
			// An invalid cut offset means the whole statement is used; otherwise the stream runs
			// from the statement start to the cut offset.
			ITokenStreamEx cutOnTokenStream = (item.CutOffset.IsInvalidPoint() ? CreateScriptTokenStream(editorSource, scriptContext, request.TokenSourceOption, true) : CreateRangeTokenStream(editorSource, scriptContext.TextSpan.Start, item.CutOffset));
			// The remainder runs from where the cut stream ends to the largest possible point,
			// i.e. the rest of the text.
			ITokenStreamEx remainderTokenStream = CreateRangeTokenStream(editorSource, cutOnTokenStream.EofPosition, new Point(2147483647, 2147483647));
			item.Context.CodeContext = ioL.jon(cutOnTokenStream, remainderTokenStream, item, scriptState, scriptContext.StartRule);
			item.Status = ContextStatus.CodeContextUpdated;
		}
	}
}
