/*
 * Provides the shared behavior of controllers that drive a popup layout window over the editor
 * host. The constructor creates a formatter, resolves the option group and subscribes to option
 * changes; Dispose hides the window and unsubscribes. Events go through two phases: PreviewEvent
 * returns a priority for an event id, and ProcessEvent dispatches to virtual handlers. Most
 * handlers hide the window or clear currentContext and return false. The context update delay
 * follows ListMembersTriggerTime, and UpdateContextDelayChanged is raised whenever that value
 * changes. The ReplaceText overloads edit host text and place the caret by character offset.
 */
using System;
using System.Drawing;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.ZalbeLia.SyntaxContexts.Enums;
using Devart.Shell.LanguageService;
using Devart.Shell.Utils.Data;
using Devart.SytaTor.LanguageService;
using System.Windows.Forms;
using Keys = System.Windows.Forms.Keys;

namespace Devart.SytaTor.ZalbeLia
{
	public abstract class ControllerBase : IZalbeLiaController, IDisposable
	{
		#region Members

		protected IZalbeLiaWindowHost host;
		protected IZalbeLiaEnvironmentDescriptor environment;
		protected IHostManager hostManager;
		protected LayoutManager layoutManager;
		protected EntireContext currentContext;
		protected int updateContextDelay;
		protected bool suppressWindowShown;
		private ICodeFormatter formatter;
		
		abstract protected ILayoutWindow Window { get; }

		#endregion
		
		#region Ctor / Dtor

		public ControllerBase(IIocContainer container, IZalbeLiaWindowHost host,
		                                        IZalbeLiaEnvironmentDescriptor environment,
		                                        IHostManager hostManager, LayoutManager layoutManager)
		{
			Container = container;
			this.host = host;
			this.environment = environment;
			this.hostManager = hostManager;
			this.layoutManager = layoutManager;
			this.formatter = this.hostManager.LanguageService.CreateFormatter();
			this.Options = Container.Resolve<IZalbeLiaFactory>().Options as ZalbeLiaOptionGroup;

			this.SubscribeEvents(true);
			// Runs while updateContextDelay is still 0, so a nonzero option value raises
			// UpdateContextDelayChanged before any outside handler can subscribe.
			this.CheckDelayOption();
		}

		#endregion

		#region Properties

		protected IIocContainer Container { get; private set; }

		public abstract ZalbeLiaFeature Feature { get; }

		public abstract IContextHelper ContextHelper { get; }

		virtual protected bool GetDelayFromOptions
		{
			get { return true; }
		}

		protected ISchemaObjectNameConverter NameConverter
		{
			get { return this.hostManager.LanguageService.NameConverter; }
		}

		protected ICodeFormatter Formatter
		{
			get { return this.formatter; }
		}

		protected ZalbeLiaOptionGroup Options { get; private set; }
		
		protected bool FormatInProgress
		{
			// Reads the flag from the parent event but writes it to the current event, so a set
			// value is seen by nested events rather than by this one.
			get { return (bool) this.hostManager.EventsChain.GetParentEventProperty("FormatInProgress", false); }
			set { this.hostManager.EventsChain.SetCurrentEventProperty("FormatInProgress", value); }
		}

		public EntireContext CurrentContext
		{
			get { return this.currentContext; }
		}

		virtual public bool SupportPlainText
		{
			get { return false; }
		}

		public int UpdateContextDelay
		{
			get { return this.updateContextDelay; }
		}

		#endregion

		#region Methods

		private void SubscribeEvents(bool subscribe)
		{
			if (subscribe)
			{
				ServiceManager.Options.OptionsChanged += this.OnOptionsChanged;
			}
			else
			{
				ServiceManager.Options.OptionsChanged -= this.OnOptionsChanged;
			}
		}

		/// <summary>
		/// A change to this controller's option group refreshes the delay only when
		/// GetDelayFromOptions is true. Otherwise the "Text" group id is checked next.
		/// </summary>
		private void OnOptionsChanged(object sender, OptionsChangedEventArgs args)
		{
			if (args.OptionGroup == this.Options && GetDelayFromOptions)
			{
				this.CheckDelayOption();
			}
			else if (args.OptionGroupId == "Text")
			{
				OnTextOptionsChanged();
			}
		}
		
		virtual protected void OnTextOptionsChanged()
		{ }

		protected void CheckDelayOption()
		{
			if (this.Options.ListMembersTriggerTime != updateContextDelay)
			{
				this.updateContextDelay = this.Options.ListMembersTriggerTime;
				this.OnDelayChanged();
			}
		}
		
		protected void OnDelayChanged()
		{
			if (this.UpdateContextDelayChanged != null)
				UpdateContextDelayChanged(this, EventArgs.Empty);
		}
		
		/// <summary>
		/// Spans from the syntax context's display start to the caret. Without a syntax context,
		/// both corners are the caret, giving an empty rectangle.
		/// </summary>
		virtual protected Rectangle GetDisplayRect()
		{
			Point point1, point2;
		  point1 = point2 = this.host.CaretPosition;

			if (this.currentContext != null && this.currentContext.SyntaxContext != null)
			{
				point1 = this.currentContext.SyntaxContext.DisplayStart;
			}
			return Rectangle.FromLTRB(point1.X, point1.Y, point2.X, point2.Y);
		}

		protected void ShowWindow(Rectangle rect, PositionType positionType)
		{
			if (!suppressWindowShown)
				layoutManager.ShowWindow(Window, rect, positionType);
		}

		protected void HideWindow()
		{
			Tracer.WriteInfoLine("call ControllerBase.HideWindow IsVisible = {0}", Window != null && Window.Visible);
			if (Window != null && Window.Visible)
			{
				SetWindowTransparency(Window, false);
				layoutManager.HideWindow(Window);
			}
		}

		/// <summary>
		/// The caret goes to the replacement start plus offset, counted in characters. For example,
		/// a start at offset 100 with offset 3 places it at offset 103, converted back to line and
		/// column. The caret moves only if that line exists, and the finally block restores the
		/// scroll position even if setting the caret throws.
		/// </summary>
		protected virtual void ReplaceText(Point start, Point end, string text, int offset, bool keepScrollPos = false)
		{
			this.host.ReplaceText(start, end, text);

			int offs = this.host.LineColumnToOffset(start) + offset;
			Point pos = this.host.OffsetToLineColumn(offs);
			if (this.host.GetLine(pos.Y) != null)
			{
				Point oldScrollPos = this.host.ScrollPosition;
				try
				{
					if (this.host.CaretPosition != pos)
						this.host.CaretPosition = pos;
				}
				finally
				{
					if (keepScrollPos)
						this.host.ScrollPosition = oldScrollPos;
				}
			}
		}

		protected void ReplaceText(Point start, Point end, CompletionResult result)
		{
			this.ReplaceText(start, end, result.Text, result.CaretOffset);
		}

		/// <summary>
		/// Returns the span of the inserted text. Its end is the start offset plus the text length,
		/// converted back to line and column.
		/// </summary>
		protected TextSpan ReplaceText(TextSpan span, CompletionResult result, bool keepScrollPos)
		{
			this.ReplaceText(span.Start, span.End, result.Text, result.CaretOffset, keepScrollPos);
			int offs = this.host.LineColumnToOffset(span.Start);
			Point newEnd = this.host.OffsetToLineColumn(offs + result.Text.Length);
			return new TextSpan(span.Start, newEnd);
		}

		protected Point ReplaceText(Point start, Point end, string text)
		{
			this.ReplaceText(start, end, text, 0);

			int offs = this.host.LineColumnToOffset(start);
			return this.host.OffsetToLineColumn(offs + text.Length);
		}
		
		/// <summary>
		/// Does nothing while the window is visible. When hidden, it optionally drops the context
		/// and always asks the host manager to stop context updates for this controller.
		/// </summary>
		protected void ResetContext(bool needResetContext)
		{
			if (!this.Window.Visible)
			{
				if (needResetContext)
					this.currentContext = null;
				this.hostManager.StopUpdateContext(this);
			}
		}

		protected ICodeToken GetPrevToken(Point position)
		{
			return ((Source)this.host.CodeSource).GetReverseTokens(position).CurrentToken;
		}
		
		/// <summary>
		/// Hide-type events get priority 100 only while the window is visible. Escape gets 200 plus
		/// the window's display index, so it outranks them. Undo, Redo, caret, delete, database and
		/// menu events always get 100. Unknown ids get 0.
		/// </summary>
		virtual protected int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			switch (eventArgs.EventId)
			{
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
					return Window.Visible ? 100 : 0;
				case "Escape":
					return Window.Visible ? 200 + this.layoutManager.GetDisplayIndex(Window) : 0;
				case "Undo":
				case "Redo":
				case "CaretPositionChanged":
				case "DeleteSymbols":
				case "DatabaseChanged":
				case "EnterMenu":
				case "ExitMenu":
					return 100;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Tab passes only when no modifier key is held. Every other event passes.
		/// </summary>
		virtual protected bool CheckModifierKey(ZalbeLiaEventArgs eventArgs)
		{
			bool isTab = eventArgs.EventId == "Tab";
			return !isTab || (Control.ModifierKeys == Keys.None);
		}

		public int PreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			if (CheckModifierKey(eventArgs))
				return InnerPreviewEvent(eventArgs);
			else
				return 0;
		}

		/// <summary>
		/// Unknown ids, including Tab, return false here.
		/// </summary>
		public virtual bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
		{
			switch (eventArgs.EventId)
			{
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
					// Assumes events with this id always carry CaretPosChangedZalbeLiaArgs. Any
					// other type throws on the cast.
					return OnCaretPositionChanged((CaretPosChangedZalbeLiaArgs) eventArgs);
				case "DeleteSymbols":
					return OnDeleteSymbols(eventArgs);
				case "DatabaseChanged":
					return OnDatabaseChanged(eventArgs);
				default:
					return false;
			}
		}

		virtual protected bool OnMouseButtonDown(ZalbeLiaEventArgs eventArgs)
		{
			this.HideWindow();
			return false;
		}
		
		virtual protected bool OnLostFocus(ZalbeLiaEventArgs eventArgs)
		{
			this.HideWindow();
			return false;
		}
		
		virtual protected bool OnPositionChanging(ZalbeLiaEventArgs eventArgs)
		{
			this.HideWindow();
			return false;
		}
		
		virtual protected bool OnUserAction(ZalbeLiaEventArgs eventArgs)
		{
			this.HideWindow();
			return false;
		}

		/// <summary>
		/// EnterMenu and ExitMenu bracket a period during which ShowWindow does nothing.
		/// </summary>
		virtual protected bool OnEnterMenu(ZalbeLiaEventArgs eventArgs)
		{
			this.HideWindow();
			suppressWindowShown = true;
			return false;
		}

		virtual protected bool OnExitMenu(ZalbeLiaEventArgs eventArgs)
		{
			suppressWindowShown = false;
			return false;
		}

		/// <summary>
		/// The only base handler that consumes its event, and only while the window is visible.
		/// </summary>
		virtual protected bool OnEscape(ZalbeLiaEventArgs eventArgs)
		{
			if (this.Window.Visible)
			{
				HideWindow();
				eventArgs.Handled = true;
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// A caret move without a text change drops the context, but ResetContext ignores it while
		/// the window is shown.
		/// </summary>
		virtual protected bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
		{
			if (!args.TextModified)
				this.ResetContext(true);
			return false;
		}

		virtual protected bool OnDeleteSymbols(ZalbeLiaEventArgs eventArgs)
		{
			this.ResetContext(true);
			return false;
		}

		virtual protected bool OnTransparent(ZalbeLiaEventArgs eventArgs, bool on)
		{
			SetWindowTransparency(this.Window, on);
			return false;
		}

		virtual protected bool OnPaste(ZalbeLiaEventArgs eventArgs)
		{
			this.HideWindow();
			this.currentContext = null;
			return false;
		}

		virtual protected bool OnCut(ZalbeLiaEventArgs eventArgs)
		{
			this.HideWindow();
			this.currentContext = null;
			return false;
		}

		/// <summary>
		/// A visible window is hidden and keeps its context. A hidden one loses its context.
		/// </summary>
		private void DoClear()
		{
			if (this.Window.Visible)
			{
				this.HideWindow();
			}
			else
			{
				this.currentContext = null;
			}
		}

		virtual protected bool OnUndo(ZalbeLiaEventArgs eventArgs)
		{
			DoClear();
			return false;
		}

		virtual protected bool OnRedo(ZalbeLiaEventArgs eventArgs)
		{
			DoClear();
			return false;
		}

		/// <summary>
		/// Both the selection's top-left and bottom-right corners must lie inside the syntax
		/// context, or the state is cleared.
		/// </summary>
		virtual protected bool OnSelectionChanged(ZalbeLiaEventArgs eventArgs)
		{
			Rectangle selection = this.host.Selection;
			if (this.currentContext == null || this.currentContext.SyntaxContext == null || !this.currentContext.SyntaxContext.Contains(selection.Location) ||
				!this.currentContext.SyntaxContext.Contains(new Point(selection.Right, selection.Bottom)))
			{
				this.DoClear();
			}
			return false;
		}
		
		/// <summary>
		/// Marks the event handled yet returns false, unlike OnEscape.
		/// </summary>
		virtual protected bool OnDatabaseChanged(ZalbeLiaEventArgs eventArgs)
		{
			DoClear();
			eventArgs.Handled = true;
			return false;
		}

		/// <summary>
		/// Repositions the window while its anchor text is visible, and hides it once that text
		/// scrolls out of view.
		/// </summary>
		virtual protected bool OnScrollHost(ZalbeLiaEventArgs eventArgs)
		{
			if (this.Window.Visible && this.currentContext != null && this.currentContext.SyntaxContext != null)
			{
				Point pos = this.currentContext.SyntaxContext.DisplayStart;
				if (this.host.IsTextVisible(pos.X, pos.Y))
					ShowWindow(this.GetDisplayRect(), PositionType.TextRelative);
				else
					HideWindow();
			}
			return false;
		}

		virtual public void Dispose()
		{
			this.HideWindow();
			this.SubscribeEvents(false);
			if (Window != null)
				Window.TryDispose();
		}

		public event EventHandler UpdateContextDelayChanged;

		/// <summary>
		/// Only applies to windows that are Forms with a created handle. The opacity is 0.2 when
		/// transparent and 1.0 otherwise.
		/// </summary>
		protected static void SetWindowTransparency(ILayoutWindow window, bool transparent)
		{
			var form = window as Form;
			if (form != null && form.IsHandleCreated)
				form.Opacity = transparent ? 0.2 : 1.0;
		}
		#endregion
	}
}
