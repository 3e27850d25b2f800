/*
 * Base controller that inserts code snippets and lets the user edit their fields. InsertSnippet
 * gets the text from the subclass's GenerateSnippetResult and replaces the target range with it.
 * If the snippet has macros, it records the snippet span and creates one navigable marker per
 * macro id; later uses of the same id become hidden dependent markers of that marker. While
 * editing, TextChanged shifts the span, the markers and the cursor position, and marker removals
 * promote a dependent marker or end editing. Enter copies the edited field's text into all of its
 * references and ends editing. snippetData holds the state of the one active snippet and is null
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.SqlFormatter;
using Devart.Shell;
using Devart.Shell.Common;
using System.Drawing;
using Devart.SytaTor.Resources;

namespace Devart.SytaTor.ZalbeLia
{
	public abstract class SnippetControllerBase: ControllerBase
	{
		ClickableInfoWindow window;
		CodeSnippetContextHelper contextHelper;
		SnippetData snippetData;
		/// <summary>
		/// Set while NavigableMarkerRemoved swaps markers itself, so that the highlighter's
		/// MarkerRemoved handler ignores those removals.
		/// </summary>
		bool skipMarkerRemove;

		public SnippetControllerBase(IIocContainer container, IZalbeLiaWindowHost host,
			IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager):
			base(container, host, environment, hostManager, layoutManager)
		{
			window = new ClickableInfoWindow();
			window.ShowMode = WindowShowMode;
			window.Font = Options.GetValue("Font") as Font;

			contextHelper = new CodeSnippetContextHelper(this, NameConverter, host);
			
			SubscribeEvents(true);
		}

		public override void Dispose()
		{
			base.Dispose();

			// Editing ends and the markers are removed before the highlighter handlers are
			// unsubscribed.
			EndEditingMode();
			window.Dispose();
			SubscribeEvents(false);
		}

		public override IContextHelper ContextHelper
		{
			get { return contextHelper; }
		}

		protected override ILayoutWindow Window
		{
			get { return window; }
		}

		protected virtual bool IsEditingMode
		{
			get { return hostManager.Mode == CompletionMode.SnippetEditing; }
		}

		protected bool ContainsMacroses
		{
			get { return snippetData != null && snippetData.MacrosList != null && snippetData.MacrosList.Count > 0; }
		}

		protected bool IsMultiMarkers
		{
			// Requires snippetData to be set.
			get { return snippetData.NavigableMarkers.Count > 1; }
		}


		protected HighlightTextMarkerBase CurrentMarker
		{
			get { return snippetData.CurrentMarker; }
		}

		protected HighlightTextMarkerBase EditedMarker
		{
			get
			{
				if (snippetData != null)
					return snippetData.EditedMarker;
				else
					return null;
			}
			set
			{
				if (snippetData != null)
					snippetData.EditedMarker = value as NavigableSnippetMarker;
			}
		}

		protected virtual WindowShowMode WindowShowMode
		{
			get { return WindowShowMode.NonActivating; }
		}

		bool IsSnippetInsering
		{
			// Reads the flag from the parent event in the chain (false if unset) and writes it on
			// the current event.
			get { return (bool)hostManager.EventsChain.GetParentEventProperty("SnippetInserting", false); }
			set { hostManager.EventsChain.SetCurrentEventProperty("SnippetInserting", value); }
		}

		Color ActiveSnippetColor
		{
			get
			{
				// The SortedList indexer throws KeyNotFoundException if the options table has no
				// SnippetField entry.
				SortedList<string, Shell.Common.ColoredElement> optionsTable = (SortedList<string, Shell.Common.ColoredElement>)Shell.ServiceManager.Options.GetValue("Text", "FontColorsOptions");
				return optionsTable["SnippetField"].BackColor;
			}
		}

		Color DependentSnippetColor
		{
			get 
			{
				SortedList<string, Shell.Common.ColoredElement> optionsTable = (SortedList<string, Shell.Common.ColoredElement>)Shell.ServiceManager.Options.GetValue("Text", "FontColorsOptions");
				return optionsTable["DependentSnippetMarker"].BackColor;
			}
		}


		public bool IsSnippetDataAvailable
		{
			get { return snippetData != null; }
		}

		protected bool IgnoreTextChanges
		{
			get { return (bool)hostManager.EventsChain.GetParentEventProperty("IgnoreTextChanges", false); }
			set { hostManager.EventsChain.SetCurrentEventProperty("IgnoreTextChanges", value); }
		}

		public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
		{
			Tracer.WriteInfoLine(string.Format("ZalbeLia (Enter SnippetControllerBase): process event {0}", eventArgs.EventId));

			try
			{
				switch (eventArgs.EventId)
				{
					case EventIds.Enter:
						return OnEnterPressed(eventArgs);

					case EventIds.TextChanged:
						return OnTextChanged((TextChangedZalbeLiaArgs)eventArgs);

					case EventIds.Tab:
						return OnTabPressed(eventArgs);

					default:
						return base.ProcessEvent(eventArgs);
				}
			}
			finally
			{
				Tracer.WriteInfoLine(string.Format("ZalbeLia (Leave SnippetControllerBase): process event {0}", eventArgs.EventId));
			}
		}

		/// <summary>
		/// Enter is claimed with 200 only in editing mode. TextChanged gets 100 in editing mode
		/// unless a snippet is being inserted. Any other event is left to the base class.
		/// </summary>
		protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			if(eventArgs.EventId == EventIds.Enter)
			{
				if (!IsEditingMode)
					return 0;
				return 200;
			}
			else if(eventArgs.EventId == EventIds.TextChanged)
			{
				var parentEvent = hostManager.EventsChain.GetParentEvent();
				if (IsEditingMode && !IsSnippetInsering)
					return 100;
			}
			else
				return base.InnerPreviewEvent(eventArgs);

			return 0;
		}

		/// <summary>
		/// Requires snippetData.MacrosList. For macros with ids a, b, a, the result is two
		/// navigable markers, and the third macro becomes a hidden dependent marker referenced by
		/// the first. Earlier snippet markers are removed first, and all changes run inside one
		/// highlighter update.
		/// </summary>
		protected virtual void StartEditingMode()
		{
			var highlighter = snippetData.Highlighter;
			highlighter.BeginUpdate();
			try
			{
				highlighter.RemoveMarkers("DependentSnippetMarker");
				highlighter.RemoveMarkers("NavigableSnippetMarker");
				var references = new Dictionary<string, NavigableSnippetMarker>();
				foreach (var macroses in snippetData.MacrosList)
				{
					var span = new TextSpan(host.OffsetToLineColumn(macroses.Start), host.OffsetToLineColumn(macroses.End));
					NavigableSnippetMarker marker;
					if (references.TryGetValue(macroses.Id, out marker))
					{
						var dep = new DependentSnippetMarker(macroses, span, DependentSnippetColor) { Visible = false };
						marker.AddReference(dep);
						highlighter.AddMarker(dep);
					}
					else
					{
						marker = new NavigableSnippetMarker(macroses, span, ActiveSnippetColor);
						references.Add(macroses.Id, marker);
						highlighter.AddMarker(marker);
					}
				}
			}
			finally { highlighter.EndUpdate(); }
		}

		protected virtual void BeforeInsert()
		{
		}

		protected void InsertSnippet(CodeSnippet snippet, Point startPoint, Point endPoint)
		{
			CreateSnippetData(snippet, host.TextHighlighter);

			InsertSnippet(startPoint, endPoint);
		}

		/// <summary>
		/// The snippet-inserting flag is set before the replacement, so the TextChanged it causes
		/// is not claimed for editing. The offset is taken before the text changes, and the cursor
		/// offset is passed relative to it: an offset of 100 and a CursorOffset of 107 give 7.
		/// </summary>
		protected virtual void InsertSnippet(Point startPoint, Point endPoint)
		{
			HideWindow();

			SnippetGenerateResult result = GenerateSnippetResult(snippetData.Snippet, startPoint);

			IsSnippetInsering = true;

			int pos = host.LineColumnToOffset(startPoint);
			BeforeInsert();
			ReplaceText(startPoint, endPoint, result.Text, result.CursorOffset - pos, false);

			snippetData.MacrosList = result.Macroses;
			snippetData.CursorPosition = host.OffsetToLineColumn(result.CursorOffset);
			if (ContainsMacroses)
			{
				// The snippet span ends at the insert offset plus the generated text length,
				// converted back to line and column.
				snippetData.Span = new TextSpan(startPoint, host.OffsetToLineColumn(pos + result.Text.Length));
				StartEditingMode();
			}
			else
			{
				// Without macros there are no fields to edit, so no snippet state is kept.
				snippetData = null;
			}

		}

		protected abstract SnippetGenerateResult GenerateSnippetResult(CodeSnippet snippet, Point startPoint);

		protected virtual void EndEditingMode()
		{
			// The mode and snippetData are cleared before the markers go, so the MarkerRemoved
			// handler returns early for these removals.
			hostManager.Mode = CompletionMode.Default;
			snippetData = null;

			var highlighter = host.TextHighlighter;
			highlighter.BeginUpdate();
			try
			{
				highlighter.RemoveMarkers("DependentSnippetMarker");
				highlighter.RemoveMarkers("NavigableSnippetMarker");
			}
			finally { highlighter.EndUpdate(); }
		}

		void SubscribeEvents(bool subscribe)
		{
			if (subscribe)
			{
				host.TextHighlighter.MarkerRemoved += TextHighlighter_MarkerRemoved;
				host.TextHighlighter.MarkerIncreased += TextHighlighter_MarkerIncreased;
			}
			else
			{
				host.TextHighlighter.MarkerRemoved -= TextHighlighter_MarkerRemoved;
				host.TextHighlighter.MarkerIncreased -= TextHighlighter_MarkerIncreased;
			}
		}

		/// <summary>
		/// If the removed field had dependent markers, the first one is replaced by a new navigable
		/// marker with the same macro and span, carrying the remaining references. The swap runs
		/// with skipMarkerRemove set, so removing that dependent marker does not re-enter the
		/// handler. Focus then moves to the previous field without selecting it.
		/// </summary>
		void NavigableMarkerRemoved(NavigableSnippetMarker navigableMarker)
		{
			if (navigableMarker.References != null && navigableMarker.References.Count() > 0)
			{
				var dep = navigableMarker.References.First();
				var newMain = new NavigableSnippetMarker(dep.Macros, dep.Span, ActiveSnippetColor);
				foreach (var item in navigableMarker.References.Skip(1))
				{
					newMain.AddReference(item);
				}
				snippetData.Highlighter.BeginUpdate();
				skipMarkerRemove = true;
				try
				{
					snippetData.Highlighter.Remove(dep);
					snippetData.Highlighter.AddMarker(newMain);
				}
				finally
				{
					skipMarkerRemove = false;
					snippetData.Highlighter.EndUpdate();
				}
			}

			SelectNext(false, false);
		}

		void DependentMarkerRemoved(DependentSnippetMarker dependentMarker)
		{
			// Replacements made while copying a field's text to its references do not remove
			// references.
			if (IgnoreTextChanges)
				return;

			var main = dependentMarker.Parent;
			if (main != null && main.References != null)
				main.RemoveReference(dependentMarker);
		}

		void TextHighlighter_MarkerRemoved(object sender, EventArgs<IHighlightTextMarker> e)
		{
			if (skipMarkerRemove)
				return;

			if (!IsEditingMode || snippetData == null)
				return;
			var navigable = e.Value.Name == "NavigableSnippetMarker";
			var dependent = e.Value.Name == "DependentSnippetMarker";
			if (navigable || dependent)
			{
				if (navigable)
				{
					var navigableMarter = (NavigableSnippetMarker)e.Value;
					NavigableMarkerRemoved(navigableMarter);
				}
				else if (dependent)
				{
					var dependentMarker = (DependentSnippetMarker)e.Value;
					DependentMarkerRemoved(dependentMarker);
				}
				
				// Whichever kind of marker went, editing ends once no navigable markers remain.
				if (snippetData.NavigableMarkers.Count == 0)
					EndEditingMode();
			}
		}

		/// <summary>
		/// Growth of a navigable marker records it as the field being typed into;
		/// SetTextToReferences reads that record.
		/// </summary>
		void TextHighlighter_MarkerIncreased(object sender, EventArgs<IHighlightTextMarker> e)
		{
			if (snippetData != null)
			{
				var navigableMarker = e.Value as NavigableSnippetMarker;
				if (navigableMarker != null)
					snippetData.EditedMarker = navigableMarker;
			}
		}

		protected void SetTextToReferences()
		{
			// If the edited field's text cannot be read, the edited marker is dropped and nothing
			// is copied.
			if (snippetData == null || snippetData.EditedMarker == null)
				return;
			var navigableMarker = snippetData.EditedMarker;
			var text = host.GetTextInRange(navigableMarker.Span.Start, navigableMarker.Span.End);
			if (text != null)
				SetTextToReferencesInternal(text);
			else
				EditedMarker = null;
		}

		/// <summary>
		/// Writes the edited field's text over each dependent span and over the edited span itself,
		/// in one compound action. IgnoreTextChanges stays set during the replacement, so
		/// TextChanged does not shift spans for these edits, and it is reset in finally.
		/// </summary>
		protected virtual void SetTextToReferencesInternal(string text)
		{
			var navigableMarker = EditedMarker as NavigableSnippetMarker;
			if (navigableMarker == null || navigableMarker.Span == null)
				return;
			IEnumerable<KeyValuePair<TextSpan, string>> data = null;
			if (navigableMarker.References == null || navigableMarker.References.Count() == 0)
				data = new[] { new KeyValuePair<TextSpan, string>(navigableMarker.Span, text), };
			else
				data = navigableMarker.References.Select(s => new KeyValuePair<TextSpan, string>(s.Span, text))
					.Concat(new[] { new KeyValuePair<TextSpan, string>(EditedMarker.Span, text), });

			IgnoreTextChanges = true;

			Point caretPos;
			try
			{
				caretPos = navigableMarker.Span.End;
				// Shifts the caret by the length change of each replaced span left of the caret on its line,
				// e.g. two spans widened from 3 to 5 characters move it 4 columns right.
				caretPos.X += data.Where(f => f.Key.Top == caretPos.Y && f.Key.Right <= caretPos.X).Sum(f => f.Value.Length - f.Key.Size.Width);
				MultiReplace(data);
				host.CaretPosition = caretPos;
			}
			finally
			{
				IgnoreTextChanges = false;
			}

			EditedMarker = null;
		}

		protected virtual void MultiReplace(IEnumerable<KeyValuePair<TextSpan, string>> spans)
		{
			using (host.StartCompoundAction(ZalbeLiaSR.CodeSnippetController_CompoundActionName))
			{
				host.MultiReplace(spans);
			}
		}
		
		protected void CreateSnippetData(CodeSnippet snippet, ITextHighlighter highlighter)
		{
			snippetData = new SnippetData(snippet, highlighter);
		}

		protected void SetSnippetDataCursorPosition(Point position)
		{
			snippetData.CursorPosition = position;
		}

		/// <summary>
		/// A Contains result of 0 means the caret lies inside that field's span.
		/// </summary>
		protected bool IsCaretOnItem()
		{
			if (snippetData != null)
			{
				var caret = host.CaretPosition;
				foreach (var mk in snippetData.NavigableMarkers)
				{
					if (mk.Span.Contains(caret) == 0)
						return true;
				}
			}
			return false;
		}

		bool IncludeXOffset(int selectionX, int selectionY, int spanX, int spanY)
		{
			return selectionY == spanY && selectionX <= spanX;
		}

		TextSpan IncreaseSnippetSpan(TextSpan span, TextSpan selection, int dx, int dy)
		{
			dx = IncludeXOffset(selection.Right, selection.Bottom, span.Right, span.Bottom) ? dx : 0;
			return span.Increase(dx, dy);
		}

		/// <summary>
		/// The old current field's references are hidden and the new one's are shown, inside one
		/// highlighter update. The new field is selected only when needSelect is true.
		/// </summary>
		protected void SelectNext(bool forward, bool needSelect)
		{
			var currentMarker = snippetData.CurrentMarker;
			if (forward)
				snippetData.MoveNext();
			else
				snippetData.MovePrev();
			var newCurrentMarker = snippetData.CurrentMarker;
			if (currentMarker != newCurrentMarker)
			{
				snippetData.Highlighter.BeginUpdate();
				try
				{
					if (currentMarker != null && currentMarker.References != null)
					{
						foreach (var item in currentMarker.References)
						{
							item.Visible = false;
						}
					}
					if (newCurrentMarker != null && newCurrentMarker.References != null)
					{
						foreach (var item in newCurrentMarker.References)
						{
							item.Visible = true;
						}
					}
				}
				finally { snippetData.Highlighter.EndUpdate(); }
			}

			if (newCurrentMarker != null && needSelect)
				host.Selection = newCurrentMarker.Span.ToRect();
		}

		/// <summary>
		/// Returns true only if the caret was inside a field. In that case the caret jumps to the
		/// snippet's cursor position and the event is marked handled. Editing ends in both cases.
		/// </summary>
		protected bool ApplyChanges(ZalbeLiaEventArgs eventArgs)
		{
			if (!CanApply(eventArgs))
				return false;

			var cursorOnItem = IsCaretOnItem();
			SetTextToReferences();
			if (cursorOnItem)
			{
				host.CaretPosition = snippetData.CursorPosition;
				eventArgs.Handled = true;
			}

			EndEditingMode();

			return cursorOnItem;
		}

		private void UpdateSnippetData(Point start, Point oldEnd, Point newEnd)
		{
			// Editing ends for a change that starts outside the snippet span, or one at its end
			// that is not inside the edited field.
			if (snippetData.Span.Contains(start) != 0
				|| (snippetData.Span.End == start && snippetData.EditedMarker != null && snippetData.EditedMarker.Span.Contains(start) != 0))
			{
				EndEditingMode();
				return;
			}

			// The snippet span, and each field containing the start point, grow by the change in
			// the end point.
			int dx = newEnd.X - oldEnd.X, dy = newEnd.Y - oldEnd.Y;
			var span = new TextSpan(start, oldEnd);
			snippetData.Span = IncreaseSnippetSpan(snippetData.Span, span, dx, dy);
			foreach (var mk in snippetData.NavigableMarkers)
			{
				if (mk.Span.Contains(start) == 0)
					mk.Span.Increase(dx, dy);
			}

			int includes;
			// A cursor position inside the changed range collapses to its start; one after the
			// range is shifted.
			if ((includes = span.Contains(snippetData.CursorPosition)) == 0)
				snippetData.CursorPosition = start;
			else if (includes > 0)
				snippetData.CursorPosition = Offset(snippetData.CursorPosition, span, dx, dy);
		}

		private Point Offset(Point position, TextSpan selection, int dx, int dy)
		{
			dx = IncludeXOffset(selection.Right, selection.Bottom, position.X, position.Y) ? dx : 0;
			position.Offset(dx, dy);

			return position;
		}

		protected virtual bool CanApply(ZalbeLiaEventArgs args)
		{
			return true;
		}

		protected override bool OnDeleteSymbols(ZalbeLiaEventArgs eventArgs)
		{
			// Outside editing mode, a deletion hides the window and asks for a context update at
			// the caret.
			if (!IsEditingMode)
			{
				HideWindow();
				hostManager.StartUpdateContext(this, host.CaretPosition);
			}

			return false;
		}

		protected virtual bool OnTabPressed(ZalbeLiaEventArgs eventArgs)
		{
			return false;
		}

		private bool OnEnterPressed(ZalbeLiaEventArgs eventArgs)
		{
			return ApplyChanges(eventArgs);
		}

		private bool OnTextChanged(TextChangedZalbeLiaArgs eventArgs)
		{
			if (!IgnoreTextChanges)
				UpdateSnippetData(eventArgs.StartPoint, eventArgs.OldEndPoint, eventArgs.NewEndPoint);
			return false;
		}

	}
}
