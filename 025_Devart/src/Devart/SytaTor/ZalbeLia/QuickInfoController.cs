/*
 * Shows a quick-info popup for the syntax element under the mouse or at the caret. Mouse moves ask
 * the host manager to start a context update, and the resulting ContextUpdated event stores the
 * context and displays it. The QuickInfo command instead awaits a context update at the caret.
 * GetDisplayData asks the provider for declarations and has the builder turn the first one into
 * QuickInfoData for the window. lastSyntaxContext records which element the shown data belongs to,
 * so provider changes refresh only matching data; it is cleared whenever the window hides.
 */
namespace Devart.SytaTor.ZalbeLia
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	using Devart.SytaTor;
	using Devart.SytaTor.DeclarationRepository;
	using Devart.Shell;
	using Devart.Shell.Debugger;

    using IDisposable = System.IDisposable;

    public class QuickInfoController : ControllerBase
	{
        private const int QuickInfoTimerInterval = 200;
		/// <summary>
		/// Holds the text position last computed by OnMouseMove through ScreenToText, not a screen
		/// point; DisplayQuickInfo uses it when not opened by command.
		/// </summary>
		private Point  mouseScreenLocation = Point.Empty;

		private QuickInfoDataProvider provider;
		private QuickInfoDebugDataBuilder builder;
		private IContextHelper helper;
		private QuickInfoWindow window;
		/// <summary>
		/// True when the window was opened by the QuickInfo command; then mouse leave and mouse
		/// moves off the element do not hide it, and caret moves hide it only on text edits or when
		/// the caret leaves the element.
		/// </summary>
		private bool showByCommand;
		/// <summary>
		/// Last mouse point in host coordinates, compared so repeated MouseMove events at the same
		/// point are ignored.
		/// </summary>
		private Point mouseHostLocation;
		/// <summary>
		/// Syntax context the shown data was built for; provider_Changed compares it by reference
		/// with the current one.
		/// </summary>
		private ISyntaxContext lastSyntaxContext;
        /// <summary>
        /// Handle returned when the debugger Break subscription is registered; disposed on
        /// unsubscribe and in Dispose.
        /// </summary>
        private IDisposable debuggerServiceHandle;

        public QuickInfoController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
            : base(container, host, environment, hostManager, layoutManager)
		{
				this.provider = new QuickInfoDataProvider(container);
				this.builder = new QuickInfoDebugDataBuilder(this.NameConverter, this.Formatter, container.Resolve<IDeclarationRenderer>());
				this.window = new QuickInfoWindow(host);
				this.window.Font = Options.GetValue("Font") as Font;
				this.updateContextDelay = QuickInfoTimerInterval;
            // Must run after the window and provider exist, since it attaches to their events.
            this.SubscribeEvents(true);
		}

		protected override ILayoutWindow Window
		{
			get { return this.window; }
		}

		protected override bool GetDelayFromOptions
		{
			get { return false; }
		}

		public override ZalbeLiaFeature Feature
		{
			get { return ZalbeLiaFeature.ParameterQuickInfo; }
		}

		public override IContextHelper ContextHelper
		{
			get
			{
				// Created lazily through the virtual CreateContextHelper, so a subclass can supply
				// another helper.
				if (this.helper == null)
				{
					this.helper = this.CreateContextHelper();
				}
				return helper;
			}
		}

        private void SubscribeEvents(bool subscribe)
        {
            if (subscribe)
            {
                this.window.VisibleChanged += this.window_VisibleChanged;
                this.provider.Changed += provider_Changed;
                this.debuggerServiceHandle = ServiceManager.DoWhenServiceCreated<IDebuggerService>(
                    debugger => { debugger.Break += this.Debugger_Break; },
                    null
                );
            }
            else
            {
                this.window.VisibleChanged -= this.window_VisibleChanged;
                this.provider.Changed -= provider_Changed;
                this.debuggerServiceHandle.TryDispose();
            }
        }

	    /// <summary>
	    /// Rebuilds the content of an already visible window in place without moving it; if no data
	    /// can be built, the old content stays.
	    /// </summary>
	    private void Debugger_Break(object sender, DebugBreakEventArgs e)
	    {
            if (this.window.Visible)
            {
                var newData = this.GetDisplayData();
                if (newData != null)
                {
                    this.window.DataSource = newData;
                }
            }
	    }

		protected virtual IContextHelper CreateContextHelper()
		{
			return new QuickInfoContextHelper(this, this.NameConverter);
		}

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
					// Caret moves only matter to this controller while the window is visible.
					return this.window.Visible ? 100: 0;

                default:
					return base.InnerPreviewEvent(eventArgs);
			}			
		}

        public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
        {
			switch (eventArgs.EventId)
			{
                case "QuickInfo":
					eventArgs.Handled = true;
					this.DisplayQuickInfo(true);
					return true;

				case "ContextUpdated":
					return this.OnContextUpdated((ContextUpdatedArgs)eventArgs);

                case "MouseMove":
                    return this.OnMouseMove((eventArgs as ZalbeLiaEventArgs<MouseEventArgs>).Data);

                case "MouseLeave":
                    return this.OnMouseLeave(eventArgs);
			}
            return base.ProcessEvent(eventArgs);
        }

		protected override Rectangle GetDisplayRect()
		{
			// Anchors the popup at the element's DisplayStart with zero size; without a syntax
			// context the base rectangle is used.
			if (this.currentContext != null && this.currentContext.SyntaxContext != null)
				return new Rectangle(this.currentContext.SyntaxContext.DisplayStart, Size.Empty);

			return base.GetDisplayRect();
		}

		protected override bool OnLostFocus(ZalbeLiaEventArgs eventArgs)
		{
			this.hostManager.StopUpdateContext(this);
			return base.OnLostFocus(eventArgs);
		}

		protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
		{
			// The window survives a caret move only if it was opened by command, the text was not
			// edited and the caret stays inside the element.
			if (!this.showByCommand || args.TextModified || !CheckPoint(args.CaretPosition))
				this.HideWindow();
			return false;
		}

		protected override bool OnScrollHost(ZalbeLiaEventArgs eventArgs)
		{
			// Only a visible window opened by command follows scrolling; every other case hides
			// it.
			if (this.window.Visible && this.showByCommand)
				return base.OnScrollHost(eventArgs);

			this.HideWindow();
			return false;
		}

		private bool OnContextUpdated(ContextUpdatedArgs args)
		{
			// Context updates that arrive while the host is inactive are dropped, leaving the
			// previous context in place.
			if (this.host.IsActive)
			{
				this.currentContext = args.GetContext(this.Feature);
				this.DisplayQuickInfo(false);
			}
			return false;
		}

		private bool OnMouseLeave(ZalbeLiaEventArgs eventArgs)
		{
			// A window opened by the mouse hides on leave; otherwise only the pending context
			// update is cancelled.
			if (this.window.Visible && !showByCommand)
				this.HideWindow();
			else
				this.hostManager.StopUpdateContext(this);
            return false;
		}

		protected override void OnTextOptionsChanged()
		{
			this.window.UpdateColorSchema();
		}

		/// <summary>
		/// True when the text point lies inside the current syntax element. On one line the end
		/// column is inclusive; across lines the first line counts from the start column, the
		/// last up to the end column. Throws if currentContext is null.
		/// </summary>
		private bool CheckPoint(Point point)
		{
			var curSyntaxContext = this.currentContext.SyntaxContext;
			if (curSyntaxContext != null)
			{
				var start = curSyntaxContext.Start;
				var end = curSyntaxContext.End;
				if (start.Y == end.Y)
				{
					return (point.Y == start.Y) && (point.X >= start.X) && (point.X <= end.X);
				}
				return (point.Y >= start.Y) && (point.Y <= end.Y)
					&& (point.Y > start.Y || point.X >= start.X)
					&& (point.Y < end.Y || point.X <= end.X);
			}
			return false;
		}

		/// <summary>
		/// async void, so callers do not wait; the command path awaits a fresh context at the
		/// caret, while the mouse path reuses the context delivered by ContextUpdated and cancels
		/// further pending updates.
		/// </summary>
		private async void DisplayQuickInfo(bool byCommand)
		{
			Point location = byCommand ? this.host.CaretPosition : this.mouseScreenLocation;
			this.showByCommand = byCommand;

			if (byCommand)
			{
				try
				{
					this.currentContext = (await this.hostManager.UpdateContextAsync(this, location)).Context;
				}
				catch (UnableToParseException)
				{
					// A parse failure ends the command silently, keeping the previous context and
					// window.
					return;
				}
			}
			else
				this.hostManager.StopUpdateContext(this);

			// Set before building data so provider_Changed can later tell whether the shown data
			// still matches the current element.
			this.lastSyntaxContext = this.currentContext != null ? this.currentContext.SyntaxContext : null;
			var data = this.GetDisplayData();
			if (data != null)
				this.UpdateData(data);
		}

		private void UpdateData(QuickInfoData data)
		{
			// Hiding can raise VisibleChanged, whose handler clears lastSyntaxContext, so the
			// value is saved here and restored after hiding.
			var syntaxContext = this.lastSyntaxContext;
			if (this.window.Visible)
				this.HideWindow();
			this.lastSyntaxContext = syntaxContext;
			this.window.DataSource = data;
			this.ShowWindow(this.GetDisplayRect(), PositionType.TextRelative);	
		}

	    /// <summary>
	    /// Returns null when there is no context, the syntax context is not an IQuickInfoContext,
	    /// its type is None, or the first declaration is missing or not a Declaration; only the
	    /// first item is used.
	    /// </summary>
	    private QuickInfoData GetDisplayData()
	    {
	        if (this.currentContext == null)
	        {
	            return null;
	        }
            QuickInfoData data = null;
			var quickInfoContext = this.currentContext.SyntaxContext as IQuickInfoContext;
			if (quickInfoContext != null && quickInfoContext.Type != QuickInfoPromptType.None)
			{
				var items = this.provider.GetList(this.environment, quickInfoContext, this.currentContext.CodeContext).Declarations;
				Declaration declaration = null;
				if (items != null && items.Count > 0 && (declaration = items[0] as Declaration) != null)
				{
					data = this.builder.BuildData(this.environment, declaration, quickInfoContext);
				}
			}
		    return data;
		}

		private bool OnMouseMove(MouseEventArgs e)
		{
			// Skips work while showing is suppressed or when the mouse has not moved.
			if (this.suppressWindowShown || this.mouseHostLocation == e.Location)
				return false;
			
			this.mouseHostLocation = e.Location;
			// A negative Y means the point maps to no text line.
			var location = this.host.ScreenToText(e.Location.X, e.Location.Y);

			// A mouse-opened window hides once the pointer leaves its element or the text.
			if (this.window.Visible && !this.showByCommand)
				if (location.Y<0 || !CheckPoint(location))
					this.HideWindow();

			if (location.Y >= 0)
			{
				this.mouseScreenLocation = location;
				// No new update is started while a mouse-opened window is shown, so it is not
				// rebuilt on every move inside its element.
				if (!this.window.Visible || this.showByCommand)
					this.hostManager.StartUpdateContext(this, location);
			}
			else
				this.hostManager.StopUpdateContext(this);

			return false;
		}

        void provider_Changed(object sender, EventArgs e)
        {
            // Refreshes only when the shown data belongs to the same syntax element object; after
            // the window hides lastSyntaxContext is null, so a provider change does not reopen it.
            if (this.currentContext != null && ReferenceEquals(this.lastSyntaxContext, this.currentContext.SyntaxContext))
            {
                var newData = this.GetDisplayData();
                if (newData != null)
                {
                    this.UpdateData(newData);
                }
            }
        }

		void window_VisibleChanged(object sender, EventArgs e)
		{
			if (!window.Visible)
			{
				this.lastSyntaxContext = null;
			}
		}

        public override void Dispose()
        {
            base.Dispose();
            this.provider.Changed -= this.provider_Changed;
            // Removes the Break handler from the debugger service if one exists, then disposes the
            // registration handle.
            var debugger = ServiceManager.TryGetService<IDebuggerService>();
            if (debugger != null)
            {
                debugger.Break -= this.Debugger_Break;
            }
            if (this.debuggerServiceHandle != null)
            {
                this.debuggerServiceHandle.Dispose();
            }
        }
	}
}
