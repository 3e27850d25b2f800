/*
 * Drives a pop-up window that follows the editor caret: it takes its show delay from an option
 * group, receives host events, and shows, hides, fades or resets the window and its cached context
 * in response. Each event goes through PreviewEvent first, which drops Tab with modifier keys and
 * otherwise returns a routing value from InnerPreviewEvent. ProcessEvent then sends the same event
 * id to an overridable handler; many of these hide the window, and nearly all return false. The
 * handlers share currentContext, the delay value and the suppressWindowShown flag. Derived classes
 * supply Window, Feature and ContextHelper, and Dispose undoes the option subscription made in the
 * constructor.
 */
namespace Devart.SytaTor.ZalbeLia {
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Devart.Shell;
    using Devart.Shell.Common;
    using Devart.Shell.LanguageService;
    using Devart.SytaTor;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Never call a virtual functions from constructor
    /// </summary>
    public abstract class ControllerBase : IZalbeLiaController, IDisposable {
		#region fields
		/// <summary>
		/// Editor host used for the caret, selection, scroll position, text replacement and
		/// line/column to offset conversion.
		/// </summary>
		protected IZalbeLiaWindowHost host;
		protected IZalbeLiaEnvironmentDescriptor environment;
		protected IHostManager hostManager;
		protected LayoutManager layoutManager;
		/// <summary>
		/// Cached context for the window; null means none. Paste, cut, deleting symbols, plain
		/// caret moves and undo/redo while hidden clear it.
		/// </summary>
		protected EntireContext currentContext;
		/// <summary>
		/// Starts at 0 and is changed only by CheckDelayOption, so the delay event fires only when
		/// the option value really differs.
		/// </summary>
		protected int updateContextDelay;
		/// <summary>
		/// True between EnterMenu and ExitMenu; while set, ShowWindow does nothing.
		/// </summary>
		protected bool suppressWindowShown;
		ICodeFormatter formatter;
		IIocContainer container;
		ZalbeLiaOptionGroup options;
		/// <summary>
		/// Backing delegate for UpdateContextDelayChanged, raised by OnDelayChanged.
		/// </summary>
		event EventHandler updateContextDelayChanged;
		#endregion

		#region ctor
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ControllerBase(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, 
							  IHostManager hostManager, LayoutManager layoutManager) {
			this.Container = container;
			this.host = host;
			this.environment = environment;
			this.hostManager = hostManager;
			this.layoutManager = layoutManager;
			// One formatter is created per controller and reused through the Formatter property.
			this.formatter = this.hostManager.LanguageService.CreateFormatter();
			// The factory's options must be a ZalbeLiaOptionGroup, because the as cast gives null
			// otherwise and CheckDelayOption below dereferences Options.
			this.Options = container.Resolve<IZalbeLiaFactory>().Options as ZalbeLiaOptionGroup;
			// Subscribes to a shared options service; Dispose removes this handler, and until then
			// the service holds a reference to this controller.
			ServiceManager.Options.OptionsChanged += OptionsChanged;
			// Copies the trigger time into updateContextDelay; at this point nothing can be
			// subscribed to the delay event yet.
			CheckDelayOption();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the container.
        /// </summary>
        /// <value>The container.</value>
        protected IIocContainer Container
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return container; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { container = value; }
        }

        /// <summary>
        /// Gets a value indicating whether [get delay from options].
        /// </summary>
        /// <value><c>true</c> if [get delay from options]; otherwise, <c>false</c>.</value>
        protected virtual bool GetDelayFromOptions { [MethodImpl(MethodImplOptions.NoInlining)]get { return true; } }
		/// <summary>
		/// Gets the name converter.
		/// </summary>
		/// <value>The name converter.</value>
		protected ISchemaObjectNameConverter NameConverter { [MethodImpl(MethodImplOptions.NoInlining)]get { return this.hostManager.LanguageService.NameConverter; } }
		/// <summary>
		/// Gets the formatter.
		/// </summary>
		/// <value>The formatter.</value>
		protected ICodeFormatter Formatter { [MethodImpl(MethodImplOptions.NoInlining)]get { return formatter; } }
		protected ZalbeLiaOptionGroup Options {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return options; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set { options = value; }
		}
		/// <summary>
		/// Gets the current context.
		/// </summary>
		/// <value>The current context.</value>
		public EntireContext CurrentContext { [MethodImpl(MethodImplOptions.NoInlining)]get { return currentContext; } }
		/// <summary>
		/// Gets a value indicating whether [support plain text].
		/// </summary>
		/// <value><c>true</c> if [support plain text]; otherwise, <c>false</c>.</value>
		public virtual bool SupportPlainText { [MethodImpl(MethodImplOptions.NoInlining)]get { return false; } }
		public int UpdateContextDelay { [MethodImpl(MethodImplOptions.NoInlining)]get { return updateContextDelay; } }
		protected abstract ILayoutWindow Window { get; }
		public abstract ZalbeLiaFeature Feature { get; }
		public abstract IContextHelper ContextHelper { get; }
		/// <summary>
		/// The flag is read from the parent event in the events chain but written to the current
		/// event, so a value set while handling one event is seen by nested events; it defaults to
		/// false.
		/// </summary>
		protected bool FormatInProgress {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (bool)hostManager.EventsChain.GetParentEventProperty("FormatInProgress", false); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { hostManager.EventsChain.SetCurrentEventProperty("FormatInProgress", value); }
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
		void OptionsChanged(object sender, OptionsChangedEventArgs e) {
			// The option cache is cleared on every options change, before the group is checked.
			OptionCache.Instance.Clear();
			// A change to this controller's own group refreshes the delay only when
			// GetDelayFromOptions is true; in every other case the group id is tested for "Text"
			// instead.
			if (e.OptionGroup == Options && GetDelayFromOptions) {
				// обработка изменения задержки появления окна списка
				CheckDelayOption();
			}
			else
				if(e.OptionGroupId == "Text") {
				OnTextOptionsChanged();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnTextOptionsChanged() {
		}
		#region CheckDelayOption, OnDelayChanged
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CheckDelayOption() {
			// Example: the option is 500 and the field is 0, so the field becomes 500 and the
			// event fires; a later change that leaves it at 500 raises nothing.
			if(Options.ListMembersTriggerTime != updateContextDelay) {
				updateContextDelay = Options.ListMembersTriggerTime;
				OnDelayChanged();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void OnDelayChanged() {
			if(updateContextDelayChanged != null) {
				updateContextDelayChanged(this, EventArgs.Empty);
			}
		}
		#endregion

		#region GetDisplayRect, ShowWindow, HideWindow
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual Rectangle GetDisplayRect() {
			Point displayStart, displayEnd;
			// Both corners start at the caret, so without a syntax context the rectangle is empty
			// at the caret.
			displayStart = displayEnd = host.CaretPosition;
			if(currentContext != null && currentContext.SyntaxContext != null) {
				displayStart = currentContext.SyntaxContext.DisplayStart;
			}
			// Example: DisplayStart (4,5) and caret (10,5) give left 4, top 5, right 10, bottom 5,
			// that is width 6 and height 0.
			return Rectangle.FromLTRB(displayStart.X, displayStart.Y, displayEnd.X, displayEnd.Y);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void ShowWindow(Rectangle rect, PositionType positionType) {
			if(!suppressWindowShown) {
				layoutManager.ShowWindow(this.Window, rect, positionType);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void HideWindow() {
			Tracer.WriteInfoLine("call ControllerBase.HideWindow IsVisible = {0}", (this.Window != null && this.Window.Visible));
			if(this.Window != null && this.Window.Visible) {
				// Opacity is restored before hiding so the next show is fully opaque even if it
				// was hidden while faded.
				SetWindowTransparency(this.Window, false);
				layoutManager.HideWindow(this.Window);
			}
		}
		#endregion

		#region ReplaceText
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void ReplaceText(Point start, Point end, string text, int offset, bool keepScrollPos = false) {
			host.ReplaceText(start, end, text);
			// The offset counts from the start of the replacement. Example: start at offset 120,
			// text "abc()" and offset 4 put the caret at 124, inside the parentheses.
			int position = host.LineColumnToOffset(start) + offset;
			var pos = host.OffsetToLineColumn(position);
			// If the computed line does not exist, the caret and scroll position are left alone.
			if(host.GetLine(pos.Y) != null) {
				// The scroll position is captured before the caret move and, when keepScrollPos is
				// set, restored in finally, even if setting the caret throws.
				Point curScrollPos = host.ScrollPosition;
				try {
					if(host.CaretPosition != pos) {
						host.CaretPosition = pos;
					}
				}
				finally {
					if(keepScrollPos) {
						host.ScrollPosition = curScrollPos;
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void ReplaceText(Point start, Point end, CompletionResult result) {
			ReplaceText(start, end, result.Text, result.CaretOffset);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected TextSpan ReplaceText(TextSpan span, CompletionResult result, bool keepScrollPos) {
			ReplaceText(span.Start, span.End, result.Text, result.CaretOffset, keepScrollPos);
			// Returns the span the new text occupies. Example: start at offset 120 with a
			// 7-character result ends at the line/column of offset 127.
			int start = host.LineColumnToOffset(span.Start);
			var end = host.OffsetToLineColumn(start + result.Text.Length);
			return new TextSpan(span.Start, end);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected Point ReplaceText(Point start, Point end, string text) {
			// Caret goes to the start of the replaced range, and the returned point is the end of
			// the inserted text.
			ReplaceText(start, end, text, 0);
			int positionStart = host.LineColumnToOffset(start);
			var pointEnd = host.OffsetToLineColumn(positionStart + text.Length);
			return pointEnd;
		}
		#endregion

		#region ResetContext
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void ResetContext(bool needResetContext) {
			// While the window is visible, the context and its updating are kept; only a hidden
			// window stops updates and may drop the context.
			if(!this.Window.Visible) {
				if(needResetContext)
					currentContext = null;
				hostManager.StopUpdateContext(this);
			}
		}
		#endregion

		#region GetPrevToken
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected ICodeToken GetPrevToken(Point position) {
			// Assumes the host's code source is the SytaTor language service Source; any other
			// source makes this cast throw.
			return ((Devart.SytaTor.LanguageService.Source)host.CodeSource).GetReverseTokens(position).CurrentToken;
		}
		#endregion

		#region PreviewEvent, ProcessEvent

		/// <summary>
		/// Routing values: 0 for events this controller ignores, 100 to handle them itself and pass
		/// them on, and 200 plus the window's display index for Escape.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs) {
			switch(eventArgs.EventId) {
				case "MouseButtonDown":
				case "LostFocus":
				case "PositionChanging":
				case "UserAction":
				case "TransparentOn":
				case "TransparentOff":
				case "Paste":
				case "Cut":
				case "SelectionChanged":
				case "ScrollHost":
				case "RefactorRename":
					// These events matter only while the window is shown, so a hidden window
					// returns 0 for them.
					if(!this.Window.Visible)
						return 0;
					// отдаём управление после себя
					return 100;
				case "EnterMenu":
				case "ExitMenu":
				case "Undo":
				case "Redo":
				case "CaretPositionChanged":
				case "DeleteSymbols":
				case "DatabaseChanged":
					// отдаём управление после себя
					return 100;
				case "Escape":
					// отдаём управление внутрь
					if(Window.Visible)
						return 200 + this.layoutManager.GetDisplayIndex(Window);
					return 0;
			}
			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool CheckModifierKey(ZalbeLiaEventArgs eventArgs) {
			// False only for Tab pressed with any modifier key, which makes PreviewEvent return 0.
			return !(eventArgs.EventId == "Tab" && Control.ModifierKeys != Keys.None);
		}

		/// <summary>
		/// Processes the event.
		/// </summary>
		/// <param name="eventArgs">The <see cref="Devart.SytaTor.ZalbeLiaEventArgs"/> instance containing the event data.</param>
		/// <returns>0 — stop process event, 100 — send to child event, using child.PreviewEvent, else control process change function.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int PreviewEvent(ZalbeLiaEventArgs eventArgs) {
			if(CheckModifierKey(eventArgs))
				return InnerPreviewEvent(eventArgs);
			return 0;
		}

		/// <summary>
		/// Processes the event.
		/// </summary>
		/// <param name="eventArgs">The <see cref="Devart.SytaTor.ZalbeLiaEventArgs"/> instance containing the event data.</param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool ProcessEvent(ZalbeLiaEventArgs eventArgs) {
			// Event ids not listed here return false without any action.
			switch(eventArgs.EventId) {
				case "MouseButtonDown":
					return OnMouseButtonDown(eventArgs);
				case "LostFocus":
					return OnLostFocus(eventArgs);
				case "PositionChanging":
					return OnPositionChanging(eventArgs);
				case "UserAction":
					return OnUserAction(eventArgs);
				case "EnterMenu":
					return OnEnterMenu(eventArgs);
				case "ExitMenu":
					return OnExitMenu(eventArgs);
				case "TransparentOn":
					return OnTransparent(eventArgs, true);
				case "TransparentOff":
					return OnTransparent(eventArgs, false);
				case "Paste":
					return OnPaste(eventArgs);
				case "Cut":
					return OnCut(eventArgs);
				case "SelectionChanged":
					return OnSelectionChanged(eventArgs);
				case "ScrollHost":
					return OnScrollHost(eventArgs);
				case "Escape":
					return OnEscape(eventArgs);
				case "Undo":
					return OnUndo(eventArgs);
				case "Redo":
					return OnRedo(eventArgs);
				case "CaretPositionChanged":
					// This event's arguments must be CaretPosChangedZalbeLiaArgs, or the cast
					// throws InvalidCastException.
					return OnCaretPositionChanged((CaretPosChangedZalbeLiaArgs)eventArgs);
				case "DeleteSymbols":
					return OnDeleteSymbols(eventArgs);
				case "DatabaseChanged":
					return OnDatabaseChanged(eventArgs);
			}
			return false;
		}
		#endregion

		public event EventHandler UpdateContextDelayChanged {
			[MethodImpl(MethodImplOptions.NoInlining)]
			add {
				this.updateContextDelayChanged += value;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove {
				this.updateContextDelayChanged -= value;
			}
		}

		#region Process function
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool OnMouseButtonDown(ZalbeLiaEventArgs eventArgs) {
			HideWindow();
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool OnLostFocus(ZalbeLiaEventArgs eventArgs) {
			HideWindow();
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool OnPositionChanging(ZalbeLiaEventArgs eventArgs) {
			HideWindow();
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool OnUserAction(ZalbeLiaEventArgs eventArgs) {
			HideWindow();
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool OnEnterMenu(ZalbeLiaEventArgs eventArgs) {
			// Hides first, then sets the flag so no show request reopens the window while a menu
			// is open.
			HideWindow();
			suppressWindowShown = true;
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool OnExitMenu(ZalbeLiaEventArgs eventArgs) {
			suppressWindowShown = false;
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool OnEscape(ZalbeLiaEventArgs eventArgs) {
			// Escape is marked handled and reported only when it actually closed a visible window.
			if(Window.Visible) {
				HideWindow();
				eventArgs.Handled = true;
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args) {
			// Caret moves caused by typing keep the context; only moves without a text change
			// reset it.
			if (!args.TextModified) {
				ResetContext(true);
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool OnDeleteSymbols(ZalbeLiaEventArgs eventArgs) {
			ResetContext(true);
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool OnTransparent(ZalbeLiaEventArgs eventArgs, bool on) {
			SetWindowTransparency(Window, on);
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool OnPaste(ZalbeLiaEventArgs eventArgs) {
			HideWindow();
			currentContext = null;
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool OnCut(ZalbeLiaEventArgs eventArgs) {
			HideWindow();
			currentContext = null;
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void UndoRedo() {
			// A visible window is only hidden and its context kept; when it is already hidden the
			// context is dropped.
			if(Window.Visible)
				HideWindow();
			else {
				currentContext = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool OnUndo(ZalbeLiaEventArgs eventArgs) {
			UndoRedo();
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool OnRedo(ZalbeLiaEventArgs eventArgs) {
			UndoRedo();
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool OnSelectionChanged(ZalbeLiaEventArgs eventArgs) {
			Rectangle selection = host.Selection;
			// Both the selection's top-left and bottom-right corners must lie in the syntax
			// context; otherwise the window is hidden or the context dropped through UndoRedo.
			if(currentContext == null || currentContext.SyntaxContext == null || !currentContext.SyntaxContext.Contains(selection.Location) ||
				!currentContext.SyntaxContext.Contains(new Point(selection.Right, selection.Bottom))) {
				UndoRedo();
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool OnDatabaseChanged(ZalbeLiaEventArgs eventArgs) {
			UndoRedo();
			// The event is marked handled even though false is returned.
			eventArgs.Handled = true;
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool OnScrollHost(ZalbeLiaEventArgs eventArgs) {
			if(Window.Visible && currentContext != null && currentContext.SyntaxContext != null) {
				var startPoint = currentContext.SyntaxContext.DisplayStart;
				// The window follows scrolling: it is shown again at the new text rectangle while
				// its start point is visible, and hidden once the start point scrolls out of view.
				if(host.IsTextVisible(startPoint.X, startPoint.Y)) {
					ShowWindow(GetDisplayRect(), PositionType.TextRelative);
				}
				else {
					HideWindow();
				}
			}
			return false;
		}
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected static void SetWindowTransparency(ILayoutWindow window, bool transparent) {
			var form = window as Form;
			if(form != null && form.IsHandleCreated) {
				// Only a Form whose handle exists is faded; 0.2 opacity when transparent, full
				// opacity otherwise.
				form.Opacity = transparent ? 0.2 : 1.0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void Dispose() {
			// Hides the window, removes the options handler added in the constructor, then
			// disposes the window if there is one.
			HideWindow();
			ServiceManager.Options.OptionsChanged -= OptionsChanged;
			if(Window != null) {
				((object)Window).TryDispose();
			}
		}
	}
//end ControllerBase
}
