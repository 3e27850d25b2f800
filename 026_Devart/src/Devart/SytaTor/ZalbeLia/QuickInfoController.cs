/*
 * Shows a quick-info tooltip for the syntax element under the mouse or at the caret. Hovering asks
 * hostManager to update the context at the mouse's text position; the resulting ContextUpdated
 * event stores currentContext and calls ShowContentsAsync(false), while the QuickInfo command
 * resolves the context itself at the caret with byCommand set. GetContents takes the first
 * declaration the data provider returns and builds the tooltip data, which SetView puts in the
 * window. The byCommand flag decides which later caret, scroll and mouse events close the window.
 * lastSyntaxContext records what is shown, so provider changes and debugger breaks refresh only a
 * matching or visible tooltip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using ContextEvents;
using Hinting;
using Devart.Shell;
using Devart.Shell.Debugger;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class QuickInfoController : ControllerBase
	{
		/// <summary>
		/// Supplies the declarations for a context; its Changed event triggers
		/// dataProvider_Changed.
		/// </summary>
		private QuickInfoDataProvider dataProvider;
		private QuickInfoDebugDataBuilder debugDataBuilder;
		private IContextHelper contextHelper;
		private QuickInfoWindow view;

		/// <summary>
		/// True when the window was last opened by the QuickInfo command, false when opened by
		/// hovering.
		/// </summary>
		private bool byCommand;
		/// <summary>
		/// Last mouse location seen, so a MouseMove to the same point is ignored.
		/// </summary>
		private Point mousePos;
		/// <summary>
		/// Last mouse position in text coordinates with a non-negative line; only stored, never
		/// read here.
		/// </summary>
		private Point mouseTextPos = Point.Empty;
		/// <summary>
		/// Syntax context whose contents are on screen; cleared when the view hides and compared in
		/// dataProvider_Changed.
		/// </summary>
		private ISyntaxContext lastSyntaxContext;
		/// <summary>
		/// Handle from DoWhenServiceCreated, disposed on unbinding and in Dispose.
		/// </summary>
		private IDisposable debuggerService;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public QuickInfoController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
			: base(container, host, environment, hostManager, layoutManager)
		{
			this.dataProvider = new QuickInfoDataProvider(container);
			this.debugDataBuilder = new QuickInfoDebugDataBuilder(NameConverter, Formatter, container.Resolve<IDeclarationRenderer>());
			this.view = new QuickInfoWindow(host);
			this.view.Font = Options.GetValue("Font") as Font;

			this.updateContextDelay = 200;

			BindViewToData(true);
		}

		protected override ILayoutWindow Window
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.view; }
		}

		protected override bool GetDelayFromOptions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return false; }
		}

		public override ZalbeLiaFeature Feature
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ZalbeLiaFeature.QuickInfo; }
		}

		public override IContextHelper ContextHelper
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Created once, on first use; subclasses can substitute their own through
				// CreateContextHelper.
				if (contextHelper == null)
				{
					contextHelper = CreateContextHelper();
				}
				return contextHelper;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BindViewToData(bool value)
		{
			if (value)
			{
				view.VisibleChanged += view_VisibleChanged;
				dataProvider.Changed += dataProvider_Changed;
				// The Break handler is attached only once the debugger service exists, through
				// OnDebuggerServiceCreated.
				debuggerService = ServiceManager.DoWhenServiceCreated<IDebuggerService>(OnDebuggerServiceCreated, null);
			}
			else
			{
				view.VisibleChanged -= view_VisibleChanged;
				dataProvider.Changed -= dataProvider_Changed;
				// Unbinding does not detach the Break handler; only Dispose does.
				debuggerService.TryDispose();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void debuggerService_Break(object sender, DebugBreakEventArgs e)
		{
			// Refreshes the contents in place without repositioning, unlike SetView, and only
			// while the tooltip is shown.
			if (view.Visible)
			{
				QuickInfoData contents = GetContents();
				if (contents != null)
				{
					view.SetQuickInfo(contents);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual IContextHelper CreateContextHelper()
		{
			return new QuickInfoContextHelper(this, NameConverter);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			switch (eventArgs.EventId)
			{
				case "QuickInfo":
					return 500;
				case "ContextUpdated":
				case "MouseLeave":
				case "MouseMove":
					return 100;
				case "CaretPositionChanged":
					// Caret moves return 0 while the window is hidden; while it is visible they
					// fall through to the 100 after the switch.
					if (!view.Visible)
					{
						return 0;
					}
					break;
				default:
					return base.InnerPreviewEvent(eventArgs);
			}
			return 100;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
		{
			switch (eventArgs.EventId)
			{
				case "QuickInfo":
					eventArgs.Handled = true;
					ShowContentsAsync(true);
					return true;
				case "ContextUpdated":
					// The cast goes through object, so the event args must really be a
					// ContextUpdatedEventArgs.
					return OnContextUpdated((ContextUpdatedEventArgs)(object)eventArgs);
				case "MouseMove":
					return OnMouseMove((eventArgs as ZalbeLiaEventArgs<MouseEventArgs>).Data);
				case "MouseLeave":
					return OnMouseLeave(eventArgs);
				default:
					return base.ProcessEvent(eventArgs);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Rectangle GetDisplayRect()
		{
			// Anchors the window at the syntax context's DisplayStart with an empty size; without
			// a context the base rectangle is used.
			if (currentContext != null && currentContext.SyntaxContext != null )
			{
				return new Rectangle(currentContext.SyntaxContext.DisplayStart, Size.Empty);
			}
			return base.GetDisplayRect();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool OnLostFocus(ZalbeLiaEventArgs eventArgs)
		{
			// Pending context updates for this controller are stopped before the base handles
			// focus loss.
			hostManager.StopUpdateContext(this);
			return base.OnLostFocus(eventArgs);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
		{
			// A hover tooltip closes on any caret move; a command tooltip stays until the text is
			// edited or the caret leaves the element's range.
			if (!byCommand || args.TextModified || !InQuickInfoRange(args.CaretPosition))
			{
				HideWindow();
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool OnScrollHost(ZalbeLiaEventArgs eventArgs)
		{
			// Only a visible command tooltip is passed to the base on scroll; in every other case
			// the window is hidden.
			if (view.Visible && byCommand)
			{
				return base.OnScrollHost(eventArgs);
			}
			HideWindow();
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool OnContextUpdated(ContextUpdatedEventArgs eventArgs)
		{
			// Events are ignored while the host is inactive; otherwise the context for this
			// feature is shown as a hover tooltip.
			if (host.IsActive)
			{
				currentContext = eventArgs.GetContext(Feature);
				ShowContentsAsync(false);
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool OnMouseLeave(ZalbeLiaEventArgs eventArgs)
		{
			// A visible hover tooltip closes when the mouse leaves; otherwise only pending updates
			// stop, so a command tooltip stays open.
			if (view.Visible && !byCommand)
			{
				HideWindow();
			}
			else
			{
				hostManager.StopUpdateContext(this);
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnTextOptionsChanged()
		{
			view.ApplyVisualStyle();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool InQuickInfoRange(Point pos)
		{
			ISyntaxContext syntaxContext = currentContext != null ? currentContext.SyntaxContext : null;
			// Without a syntax context no position counts as in range, so callers hide the window.
			if (syntaxContext != null)
			{
				Point startPos = syntaxContext.Start;
				Point endPos = syntaxContext.End;
				// On a single line the end column counts as inside, so the caret just after the
				// name keeps the tooltip. Over several lines the first line counts from the start
				// column and the last up to the end column, e.g. start (4,2) to end (10,5) accepts
				// (2,3) and (8,5) but rejects (2,2) and (12,5).
				if (startPos.Y == endPos.Y)
				{
					return pos.Y == startPos.Y && pos.X >= startPos.X && pos.X <= endPos.X;							
				}
				else
				{
					return pos.Y >= startPos.Y && pos.Y <= endPos.Y
						&& (pos.Y > startPos.Y || pos.X >= startPos.X)
						&& (pos.Y < endPos.Y || pos.X <= endPos.X);
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private async void ShowContentsAsync(bool byCommand)
		{
			Point pos = byCommand ? host.CaretPosition : this.mouseTextPos;
			// Set before the await so handlers running during the update already see the new mode.
			this.byCommand = byCommand;
			if (!byCommand)
			{
				// On hover currentContext was already set by OnContextUpdated, so no new update is
				// needed and further ones are stopped.
				hostManager.StopUpdateContext(this);
			}
			else
			{
				try
				{
					// The command path awaits a context update at the caret; a parse failure ends
					// quietly and leaves currentContext unchanged.
					UpdateContextResult result = await hostManager.UpdateContextAsync(this, pos);
					currentContext = result.Context;
				}
				catch (UnableToParseException) { return; }
			}

			// Recorded before building contents so dataProvider_Changed can tell whether a later
			// change concerns this context.
			lastSyntaxContext = currentContext != null ? currentContext.SyntaxContext : null;
			QuickInfoData contents = GetContents();
			if (contents != null)
			{
				SetView(contents);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetView(QuickInfoData contents)
		{
			// Hiding can raise VisibleChanged, which clears lastSyntaxContext, so it is saved here
			// and restored after hiding.
			ISyntaxContext syntaxContext = lastSyntaxContext;
			if (view.Visible)
			{
				HideWindow();
			}
			lastSyntaxContext = syntaxContext;
			view.SetQuickInfo(contents);
			// The window is re-shown at the rectangle from GetDisplayRect, placed relative to the
			// text.
			ShowWindow(GetDisplayRect(), PositionType.TextRelative);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private QuickInfoData GetContents()
		{
			// Returns null when there is no context, the context is not an IQuickInfoContext, its
			// Type is None, the list is empty or its first entry is not a Declaration; only the
			// first declaration is used.
			if (currentContext == null)
			{
				return null;
			}

			QuickInfoData contents = null;
			IQuickInfoContext quickInfoContext = currentContext.SyntaxContext as IQuickInfoContext;
			if (quickInfoContext != null && quickInfoContext.Type != QuickInfoPromptType.None)
			{
				IList<IDeclaration> declarations = dataProvider.GetList(environment, quickInfoContext, currentContext.CodeContext).Declarations;
				Declaration declaration = null;
				if (declarations != null && declarations.Count > 0)
				{
					declaration = declarations[0] as Declaration;
					if (declaration != null)
					{
						contents = debugDataBuilder.BuildData(environment, declaration, quickInfoContext);
					}
				}
			}
			return contents;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool OnMouseMove(MouseEventArgs e)
		{
			// Repeated events at one point, e.g. two at (120,40), are dropped, as is every move
			// while window showing is suppressed.
			if (suppressWindowShown || mousePos == e.Location)
			{
				return false;
			}
			mousePos = e.Location;

			// A negative line in the converted position is treated as outside the text.
			Point textPos = host.ScreenToText(e.Location.X, e.Location.Y);
			if (view.Visible && !byCommand) // Process mouse position while window is visible
			{
				// A hover tooltip closes once the mouse is off the text or outside the shown
				// element's range.
				if (textPos.Y < 0 || !InQuickInfoRange(textPos))
				{
					HideWindow();
				}
			}

			if (textPos.Y >= 0)
			{
				this.mouseTextPos = textPos;
				// No new update starts while a hover tooltip is shown; the mouse first has to
				// leave its range.
				if (!view.Visible || byCommand)
				{
					hostManager.StartUpdateContext(this, textPos);
				}
			}
			else
			{
				hostManager.StopUpdateContext(this);
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void dataProvider_Changed(object sender, EventArgs e)
		{
			// Reference comparison: only a change seen while the shown context is still current
			// rebuilds the window.
			if (currentContext != null && lastSyntaxContext == currentContext.SyntaxContext)
			{
				QuickInfoData contents = GetContents();
				if (contents != null)
				{
					SetView(contents);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void view_VisibleChanged(object sender, EventArgs e)
		{
			if (!view.Visible)
			{
				// Clearing here stops a later provider change from reopening a tooltip the user
				// has closed.
				this.lastSyntaxContext = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Dispose()
		{
			// The base is disposed first, then the view, then the handlers and the service handle;
			// Break is detached only if the debugger service exists.
			base.Dispose();
			this.view.Dispose();
			
			this.dataProvider.Changed -= dataProvider_Changed;
			this.debuggerService.TryDispose();
			IDebuggerService debugger = ServiceManager.TryGetService<IDebuggerService>();
			if (debugger != null)
			{
				debugger.Break -= debuggerService_Break;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDebuggerServiceCreated(IDebuggerService debugger)
		{
			debugger.Break += debuggerService_Break;
		}
	}
}
