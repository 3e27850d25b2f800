/*
 * Offers a code snippet when the word just before the caret matches a snippet shortcut, then
 * inserts the snippet and steps through its fields. InnerPreviewEvent gives each event a priority
 * number or Skip, and ProcessEvent sends the claimed events to their handlers. Typing outside
 * editing mode hides the window and asks the host manager for a context update. The ContextUpdated
 * event that follows looks the shortcut up through ICodeSnippetService and, on a match, shows the
 * clickable window beside the text. Tab, an accepted completion item or an InsertSnippet event
 * builds snippet data and calls InsertSnippet, and while editing, Tab and Escape copy field text
 * to references and move between or leave fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.LanguageService;
using Devart.Shell.LanguageService;
using Devart.Shell.RegExp;
using Wintellect.PowerCollections;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Code snippet completion controller
	/// </summary>
	public class CodeSnippetController : SnippetControllerBase
	{
		/// <summary>
		/// Resolved from the container in the constructor and used only by GenerateSnippetResult to
		/// turn a snippet into text at a start point.
		/// </summary>
		private SnippetGenerator generator;

		/// <summary>
		/// Initializes a new instance of the <see cref="CodeSnippetController"/> class.
		/// </summary>
		/// <param name="container">The container.</param>
		/// <param name="host">The host.</param>
		/// <param name="environment">The environment.</param>
		/// <param name="hostManager">The host manager.</param>
		/// <param name="layoutManager">The layout manager.</param>
		public CodeSnippetController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
			: base(container, host, environment, hostManager, layoutManager)
		{
			(Window as ClickableInfoWindow).DisplayText = ZalbeLiaSR.SmartTagWindow_lbText_InsertSnippet;
			generator = container.Resolve<SnippetGenerator>();
		}

		/// <summary>
		/// Gets the window show mode.
		/// </summary>
		/// <value>
		/// The window show mode.
		/// </value>
		protected override WindowShowMode WindowShowMode
		{
			get { return WindowShowMode.Complex; }
		}

		/// <summary>
		/// Gets the feature.
		/// </summary>
		/// <value>
		/// The feature.
		/// </value>
		public override ZalbeLiaFeature Feature
		{
			get { return ZalbeLiaFeature.CodeSnippets; }
		}

		/// <summary>
		/// Checks the modifier key.
		/// </summary>
		/// <param name="eventArgs">The <see cref="Devart.SytaTor.ZalbeLiaEventArgs"/> instance containing the event data.</param>
		/// <returns></returns>
		protected override bool CheckModifierKey(ZalbeLiaEventArgs eventArgs)
		{
			// Only Tab gets its own rule; every other event keeps the base modifier check.
			if (eventArgs.EventId != ZalbeLiaEvents.Tab)
				return base.CheckModifierKey(eventArgs);

			// Plain Tab and Shift+Tab both qualify, because OnTabPressed uses Shift to move to the
			// previous field; Ctrl+Tab or Alt+Tab are rejected.
			return (Control.ModifierKeys == Keys.Shift) || (Control.ModifierKeys == Keys.None);
		}

		/// <summary>
		/// Innders the preview event.
		/// </summary>
		/// <param name="eventArgs">The <see cref="Devart.SytaTor.ZalbeLiaEventArgs"/> instance containing the event data.</param>
		/// <returns></returns>
		protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			switch (eventArgs.EventId)
			{
				case ZalbeLiaEvents.CharTyped:
					{
						// Typing is claimed only while the host is active, so an inactive editor
						// does not trigger snippet lookups.
						if (!host.IsActive)
							return ControllerProcessingResult.Skip;

						return 100;
					}
				case ZalbeLiaEvents.ItemInserted:
					{
						// Completion insertions inside a snippet being edited are left alone so
						// they do not start a new context update.
						if (IsEditingMode)
							return ControllerProcessingResult.Skip;
						return 100;
					}
				case ZalbeLiaEvents.InsertSnippet:
					{
						return 500;
					}
				case ZalbeLiaEvents.ContextUpdated:
					{
						return 100;
					}
				case ZalbeLiaEvents.Tab:
					{
						// With no window and no snippet being edited, Tab is claimed only when the
						// immediate-commit option is on, letting Tab expand a shortcut directly.
						if (!Window.Visible && !IsEditingMode)
							return Options.ImmidiateCommitSnippet ? 100 : ControllerProcessingResult.Skip;
						return 500;
					}
				case ZalbeLiaEvents.ItemInserting:
					{
						// Claimed only for a completion item that CanInsertSnippet accepts, so
						// other items keep their normal insertion.
						if (!CanInsertSnippet(eventArgs))
							return ControllerProcessingResult.Skip;
						return 300;
					}
				case ZalbeLiaEvents.Escape:
					{
						// Escape is claimed only when there is something to close: the window or
						// an active editing session.
						if (!Window.Visible && !IsEditingMode)
							return ControllerProcessingResult.Skip;
						return 100;
					}
				case ZalbeLiaEvents.CaretPositionChanged:
					{
						// Caret moves in a read-only host are skipped.
						if (!host.ReadOnly)
							return 100;
						return ControllerProcessingResult.Skip;
					}
				default:
					return base.InnerPreviewEvent(eventArgs);
			}
		}

		/// <summary>
		/// Processes the event.
		/// </summary>
		/// <param name="eventArgs">The <see cref="Devart.SytaTor.ZalbeLiaEventArgs"/> instance containing the event data.</param>
		/// <returns></returns>
		public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
		{
			Tracer.WriteInfoLine(string.Format("ZalbeLia (Enter CodeSnippetController): process event {0}", eventArgs.EventId));
			try
			{
				switch (eventArgs.EventId)
				{
					case ZalbeLiaEvents.CharTyped:
						return OnCharTyped(eventArgs);
					case ZalbeLiaEvents.ItemInserting:
						return OnItemInserting((InsertingItemEventArgs)eventArgs);
					case ZalbeLiaEvents.ItemInserted:// Update context after text completion processing
						{
							hostManager.StartUpdateContext(this, Point.Empty);
							return false;
						}
					case ZalbeLiaEvents.InsertSnippet:
						return OnInsertSnippet((InsertSnippetArgs)eventArgs);
					case ZalbeLiaEvents.Escape:
						return OnEscapePressed(eventArgs);
					case ZalbeLiaEvents.ContextUpdated:
						// The argument is not used by OnContextUpdated, so null is passed.
						return OnContextUpdated(null);
				}
				return base.ProcessEvent(eventArgs);
			}
			finally
			{
				Tracer.WriteInfoLine(string.Format("ZalbeLia (Leave CodeSnippet): process event {0}", eventArgs.EventId));
			}
		}

		/// <summary>
		/// Called when [caret position changed].
		/// </summary>
		/// <param name="args">The <see cref="Devart.SytaTor.CaretPosChangedZalbeLiaArgs"/> instance containing the event data.</param>
		/// <returns></returns>
		protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
		{
			// The window is hidden on any caret move outside editing mode, but stays while a
			// snippet is being edited.
			if (!IsEditingMode)
				HideWindow();

			base.OnCaretPositionChanged(args);
			// Only pure caret moves are handled here: while editing, field text is copied to its
			// references; otherwise a context update is requested, which can show the window again
			// through ContextUpdated.
			if (!args.TextModified && host.IsActive)
			{
				if (IsEditingMode)
					SetTextToReferences();
				else
					hostManager.StartUpdateContext(this, Point.Empty);
			}
			return false;
		}

		private bool OnContextUpdated(ContextUpdatedArgs contextUpdatedArgs)
		{
			// The window is shown only when a snippet matches the word before the caret.
			if (CreateSnippetData())
				ShowWindow(GetDisplayRect(), PositionType.TextRelative);
			return false;
		}

		private bool OnCharTyped(ZalbeLiaEventArgs eventArgs)
		{
			if (!IsEditingMode)
			{
				HideWindow();
				hostManager.StartUpdateContext(this, Point.Empty);
			}
			return false;
		}

		private bool OnItemInserting(InsertingItemEventArgs insertingArgs)
		{
			// The completion item replaces the span Start..End; marking the event handled and
			// returning true reports it as done here.
			CreateSnippetData((CodeSnippet)insertingArgs.Item, host.TextHighlighter);
			InsertSnippet(insertingArgs.Start, insertingArgs.End);
			insertingArgs.Handled = true;
			return true;
		}

		private bool OnInsertSnippet(InsertSnippetArgs insertSnippetArgs)
		{
			// A snippet already being edited is closed first, with its field text copied to
			// references, before a new one is inserted.
			if (IsEditingMode)
			{
				SetTextToReferences();
				EndEditingMode();
			}
			var codeSnippet = (CodeSnippet)insertSnippetArgs.CodeFragment;
			CreateSnippetData(codeSnippet, host.TextHighlighter);
			InsertSnippet(insertSnippetArgs.Span.Start, insertSnippetArgs.Span.End);
			insertSnippetArgs.Handled = true;
			return true;
		}

		/// <summary>
		/// Succeeds only when the word before the caret names at least one snippet. FindSnippet
		/// returns null for an unknown provider, and only the first match is used: the word "for"
		/// with two matching snippets builds data from list[0].
		/// </summary>
		private bool CreateSnippetData()
		{
			bool result = false;
			string shortcut = GetSnippetName();
			if (!string.IsNullOrEmpty(shortcut))
			{
				IList<ICodeFragment> list = ServiceManager.GetService<ICodeSnippetService>().FindSnippet(environment.FactoryId, shortcut);
				result = list != null && list.Count > 0;
				if (result)
					CreateSnippetData((CodeSnippet)list[0], host.TextHighlighter);
			}
			return result;
		}

		private bool OnEscapePressed(ZalbeLiaEventArgs eventArgs)
		{
			// With the window visible, Escape closes it through OnEscape; otherwise it ends the
			// editing session after copying field text to references.
			if (Window.Visible)
				OnEscape(eventArgs);
			else
			{
				SetTextToReferences();
				EndEditingMode();
			}
			eventArgs.Handled = true;
			return true;
		}

		/// <summary>
		/// Inserts the snippet.
		/// </summary>
		/// <param name="startPoint">The start point.</param>
		/// <param name="endPoint">The end point.</param>
		protected override void InsertSnippet(Point startPoint, Point endPoint)
		{
			base.InsertSnippet(startPoint, endPoint);
			// After insertion, a snippet with macros has its first field selected, moving forward.
			if (ContainsMacroses)
				SelectNext(true, true);
		}

		/// <summary>
		/// Generates the snippet result.
		/// </summary>
		/// <param name="snippet">The snippet.</param>
		/// <param name="startPoint">The start point.</param>
		/// <returns></returns>
		protected override SnippetGenerateResult GenerateSnippetResult( CodeSnippet snippet, Point startPoint )
		{
			return this.generator.Generate( snippet, startPoint, this.host, this.environment );
		}

		/// <summary>
		/// Multiples the replace.
		/// </summary>
		/// <param name="spans">The spans.</param>
		protected override void MultiReplace(IEnumerable<KeyValuePair<TextSpan, string>> spans)
		{
			// Replacements are applied one at a time in the order the sequence yields them.
			foreach (var item in spans)
				host.ReplaceText(item.Key.Start, item.Key.End, item.Value);
		}

		/// <summary>
		/// Starts the editing mode.
		/// </summary>
		protected override void StartEditingMode()
		{
			// The host manager switches to snippet-editing mode before the base editing setup
			// runs.
			hostManager.Mode = CompletionMode.SnippetEditing;
			base.StartEditingMode();
		}

		/// <summary>
		/// Replaces the shortcut token that ends at the caret with the matched snippet. The token
		/// is found again here, and CreateSnippetData only succeeds when such a token exists.
		/// </summary>
		private bool InsertSnippet()
		{
			if (CreateSnippetData())
			{
				ICodeToken token = GetPrevToken(host.CaretPosition);
				InsertSnippet(token.TextSpan.Start, token.TextSpan.End);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Tabs pressed.
		/// </summary>
		/// <param name="eventArgs">The <see cref="Devart.SytaTor.ZalbeLiaEventArgs"/> instance containing the event data.</param>
		protected override bool OnTabPressed(ZalbeLiaEventArgs eventArgs)
		{
			// Handled starts as true; the branches below clear it when Tab should keep its normal
			// effect.
			bool handled = eventArgs.Handled = true;
			if (!IsEditingMode)
			{
				// If no snippet matches the word before the caret, Handled becomes false and the
				// Tab goes to the editor.
				if (Window.Visible || Options.ImmidiateCommitSnippet)
					handled = eventArgs.Handled = InsertSnippet();
			}
			else
			{
				// Field text is copied to references before moving. Shift+Tab moves to the
				// previous field and Tab to the next, but only while the caret is on a field;
				// otherwise the Tab is left unhandled.
				SetTextToReferences();
				if (IsEditingMode && IsCaretOnItem())
					SelectNext(Control.ModifierKeys != Keys.Shift, IsMultiMarkers);
				else
					handled = eventArgs.Handled = false;
			}
			return handled;
		}

		private string GetSnippetName()
		{
			ICodeToken token = GetPrevToken(host.CaretPosition);
			// A name is taken only from a token ending exactly at the caret and not inside a
			// comment or string: "for|" gives "for", "fo|r" gives null.
			if (token == null || token.TextSpan.End != host.CaretPosition || TokenInfo.IsComment(token.Type) || TokenInfo.IsString(token.Type))
				return null;
			return token.Text;
		}

		private bool CanInsertSnippet(ZalbeLiaEventArgs eventArgs)
		{
			InsertingItemEventArgs args = (InsertingItemEventArgs)eventArgs;
			// Picked items, insert modes other than Normal or Tab, items that are not CodeSnippet,
			// and any insert during editing all fall back to normal completion.
			if (args.ContainsPickedItems)
				return false;
			if (args.InsertItemMode == InsertItemMode.Normal || args.InsertItemMode == InsertItemMode.Tab)
			{
				if (args.Item is CodeSnippet)
					return !this.IsEditingMode;
			}
			return false;
		}
	}
}
