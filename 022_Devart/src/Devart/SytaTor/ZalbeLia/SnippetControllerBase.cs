/*
 * Inserts a code snippet produced by the abstract GenerateSnippetResult and, when it has macro
 * fields, runs an editing session over them. Each field becomes a highlighter marker; repeats of a
 * field id become hidden dependents of the first one. ProcessEvent routes Enter to ApplyChanges,
 * which copies the field text to its dependents and ends the session, and routes TextChanged to
 * UpdateSnippetData, which moves the tracked span and end position or ends the session.
 * Highlighter removal events keep the marker tree consistent and end the session when no markers
 * remain. The session state is snippetData plus two flags stored on the host's event chain.
 */
using Devart.SytaTor.DbObjectModels.Controllers;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.ZalbeLia.UI.Snippets;
using Devart.SytaTor.UI;
using Devart.Shell;
using Devart.Shell.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using ZalbeLiaSR = Devart.SytaTor.ZalbeLia.ZalbeLiaSR;
namespace Devart.SytaTor.ZalbeLia
{
	public abstract class SnippetControllerBase : ControllerBase
	{
		/// <summary>
		/// Created in the constructor and exposed through Window; ShowMode is read from the virtual
		/// WindowShowMode while the base constructor has already run.
		/// </summary>
		private readonly SnippetWindow window;

		/// <summary>
		/// Non-null only while a snippet is being inserted or edited; EndEditingMode and a
		/// macro-free insert reset it to null.
		/// </summary>
		private SnippetData snippetData;

		/// <summary>
		/// Set while a dependent marker is swapped for a promoted editable marker, so the
		/// MarkerRemoved handler ignores that removal.
		/// </summary>
		private bool ignoreMarkerRemoved;

		/// <summary>
		/// Read from the parent event and written on the current one, so a value set while handling
		/// one event is what nested events see; it defaults to false.
		/// </summary>
		protected bool IgnoreTextChanges
		{
			get
			{
				return (bool)hostManager.EventsChain.GetParentEventProperty("IgnoreTextChanges", false);
			}
			set
			{
				hostManager.EventsChain.SetCurrentEventProperty("IgnoreTextChanges", value);
			}
		}

		/// <summary>
		/// While true, InnerPreviewEvent declines TextChanged, so the snippet's own text
		/// replacement is not treated as a user edit.
		/// </summary>
		private bool IsSnippetInserting
		{
			get
			{
				return (bool)hostManager.EventsChain.GetParentEventProperty("SnippetInserting", false);
			}
			set
			{
				hostManager.EventsChain.SetCurrentEventProperty("SnippetInserting", value);
			}
		}

		/// <summary>
		/// Under the Autotest feature a fixed red colour is used instead of the user's font-colour
		/// options.
		/// </summary>
		private ColoredElement SnippetFieldColor
		{
			get
			{
				if (!Devart.Shell.ServiceManager.Features.IsAvailable("Autotest"))
				{
					return Devart.Shell.ServiceManager.Options.GetValue<SortedList<string, ColoredElement>>("Text", "FontColorsOptions")["SnippetField"];
				}
				return new ColoredElement(Color.Red, Color.Transparent, "SnippetField");
			}
		}

		private ColoredElement DependentMarkerColor
		{
			get
			{
				if (!Devart.Shell.ServiceManager.Features.IsAvailable("Autotest"))
				{
					return Devart.Shell.ServiceManager.Options.GetValue<SortedList<string, ColoredElement>>("Text", "FontColorsOptions")["DependentSnippetMarker"];
				}
				return new ColoredElement(Color.Silver, (Devart.Shell.ServiceManager.VisualStyle?.IsDark ?? false) ? Color.Silver : Color.Black, "DependentSnippetMarker");
			}
		}

		protected override ILayoutWindow Window => window;

		protected virtual bool IsEditingMode => hostManager.Mode == CompletionMode.SnippetEditing;

		/// <summary>
		/// False when there is no session, because the null-conditional chain yields null and null
		/// &gt; 0 is false.
		/// </summary>
		protected bool ContainsMacroses => (snippetData?.EditableItems())?.Count > 0;

		protected bool IsMultiMarkers => snippetData.Markers().Count > 1;

		protected HighlightTextMarkerBase CurrentMarker => snippetData.CurrentMarker();

		protected HighlightTextMarkerBase EditedMarker
		{
			get
			{
				return snippetData?.EditedMarker();
			}
			set
			{
				if (snippetData != null)
				{
					snippetData.SetEditedTextMarker((EditableMarker)(object)value);
				}
			}
		}

		protected virtual WindowShowMode WindowShowMode => WindowShowMode.Manual;

		/// <summary>
		/// Subscribes to highlighter and options events for the controller's whole life; Dispose
		/// unsubscribes them.
		/// </summary>
		protected SnippetControllerBase(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
			: base(container, host, environment, hostManager, layoutManager)
		{
			window = new SnippetWindow(container)
			{
				ShowMode = WindowShowMode,
				Font = (((Devart.Shell.Common.OptionGroup.OptionGroup)(object)Options).GetValue("Font") as Font)
			};
			SubscribeToEvents(subscribe: true);
		}

		public override void Dispose()
		{
			base.Dispose();
			// Clears any snippet markers left in the editor before the handlers are detached.
			EndEditingMode();
			SubscribeToEvents(subscribe: false);
		}

		public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
		{
			Devart.Shell.Common.Tracer.WriteInfoLine($"ZalbeLia (Enter SnippetControllerBase): process event {eventArgs.EventId}");
			try
			{
				switch (eventArgs.EventId)
				{
				case "Enter":
					OnEnterPressed(eventArgs);
					eventArgs.Handled = true;
					return true;
				case "TextChanged":
					return OnTextChanged((TextChangedZalbeLiaArgs)(object)eventArgs);
				case "Tab":
					return OnTabPressed(eventArgs);
				default:
					return base.ProcessEvent(eventArgs);
				}
			}
			finally
			{
				Devart.Shell.Common.Tracer.WriteInfoLine($"ZalbeLia (Leave SnippetControllerBase): process event {eventArgs.EventId}");
			}
		}

		/// <summary>
		/// Returns 0 to decline an event; Enter gets 200 and TextChanged 100 only while snippet
		/// editing is the host mode.
		/// </summary>
		protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			switch (eventArgs.EventId)
			{
				case "Enter":
					if (!IsEditingMode)
					{
						return 0;
					}
					return 200;
				case "TextChanged":
					hostManager.EventsChain.GetParentEvent();
					if (!IsEditingMode || IsSnippetInserting)
					{
						return 0;
					}
					return 100;
				default:
					return base.InnerPreviewEvent(eventArgs);
			}
		}

		protected virtual void StartEditingMode()
		{
			UpdateEditableMarkers();
		}

		/// <summary>
		/// The first macro seen for an id becomes the navigable field and later ones become its
		/// hidden dependents. With macros a, b, a this yields two fields, with one dependent under
		/// a. Offsets are converted using the snippet's stored buffer version.
		/// </summary>
		private void UpdateEditableMarkers()
		{
			ITextHighlighter textHighlighter = snippetData.TextHighlighter();
			textHighlighter.BeginUpdate();
			try
			{
				// Old markers are cleared first so a repeated start does not stack duplicates.
				textHighlighter.RemoveMarkers("DependentSnippetMarker");
				textHighlighter.RemoveMarkers("NavigableSnippetMarker");
				Dictionary<string, EditableMarker> dictionary = new Dictionary<string, EditableMarker>();
				int activeTextBufferVersion = snippetData.GetActiveTextBufferVersion();
				foreach (SnippetMacros editableItem in snippetData.EditableItems())
				{
					Devart.Shell.TextSpan span = new Devart.Shell.TextSpan(host.OffsetToLineColumn(editableItem.Start, activeTextBufferVersion), host.OffsetToLineColumn(editableItem.End, activeTextBufferVersion));
					if (dictionary.TryGetValue(editableItem.Id, out var value))
					{
						DependentMarker dependentMarker = new DependentMarker(editableItem, span, DependentMarkerColor)
						{
							Visible = false
						};
						value.AddDependent(dependentMarker);
						textHighlighter.AddMarker(dependentMarker);
					}
					else
					{
						value = new EditableMarker(editableItem, span, SnippetFieldColor);
						dictionary.Add(editableItem.Id, value);
						textHighlighter.AddMarker(value);
					}
				}
			}
			finally
			{
				textHighlighter.EndUpdate();
			}
		}

		protected virtual void BeforeInsert()
		{
		}

		protected void InsertSnippet(CodeSnippet snippet, Point startPoint, Point endPoint)
		{
			CreateSnippetData(snippet, host.TextHighlighter);
			InsertSnippet(startPoint, endPoint, needReplaceText: true);
		}

		/// <summary>
		/// The buffer version and start offset are read before the text is replaced, so the
		/// generated offsets convert against the pre-insert buffer. The cursor offset is passed to
		/// ReplaceText relative to the start offset.
		/// </summary>
		protected virtual void InsertSnippet(Point startPoint, Point endPoint, bool needReplaceText = true)
		{
			HideWindow();
			SnippetGenerateResult snippetGenerateResult = GenerateSnippetResult(snippetData.Snippet, startPoint);
			// Set before ReplaceText so the resulting TextChanged is not handled as an edit inside
			// the session.
			IsSnippetInserting = true;
			int activeTextBufferVersion = snippetData.GetActiveTextBufferVersion();
			int offset = host.LineColumnToOffset(startPoint);
			BeforeInsert();
			if (needReplaceText)
			{
				ReplaceText(startPoint, endPoint, snippetGenerateResult.Text, snippetGenerateResult.CursorOffset - offset, activeTextBufferVersion, false);
			}
			snippetData.SetMacroses(snippetGenerateResult.Macroses);
			try
			{
				snippetData.SetPosition(host.OffsetToLineColumn(snippetGenerateResult.CursorOffset, activeTextBufferVersion));
				if (ContainsMacroses)
				{
					// The session span runs from the insertion start to the end of the generated
					// text.
					snippetData.SetSpan(new Devart.Shell.TextSpan(startPoint, host.OffsetToLineColumn(offset + snippetGenerateResult.Text.Length, activeTextBufferVersion)));
					StartEditingMode();
				}
				else
				{
					// Without fields there is nothing to navigate, so no editing session begins.
					snippetData = null;
				}
			}
			catch (ArgumentException ex)
			{
				// Rethrown with the snippet title and positions for diagnosis; the offset is
				// logged twice.
				throw new ArgumentException(string.Format("Invalid offset: {0} Snippet: {1}, StartPoint: {2}, EndPoint: {3}, CurrentPosition: {4}, Offset: {5}", snippetGenerateResult.CursorOffset, snippetData.Snippet.Title, startPoint, endPoint, snippetData.GetPostition(), snippetGenerateResult.CursorOffset), ex);
			}
		}

		protected virtual void EndEditingMode()
		{
			hostManager.Mode = CompletionMode.Default;
			snippetData = null;
			ITextHighlighter textHighlighter = host.TextHighlighter;
			textHighlighter.BeginUpdate();
			try
			{
				textHighlighter.RemoveMarkers("DependentSnippetMarker");
				textHighlighter.RemoveMarkers("NavigableSnippetMarker");
			}
			finally
			{
				textHighlighter.EndUpdate();
			}
		}

		private void SubscribeToEvents(bool subscribe)
		{
			if (subscribe)
			{
				host.TextHighlighter.MarkerRemoved += TextHighlighter_MarkerRemoved;
				host.TextHighlighter.MarkerIncreased += TextHighlighter_MarkerIncreased;
				Devart.Shell.ServiceManager.Options.OptionsChanged += Options_OptionsChanged;
			}
			else
			{
				Devart.Shell.ServiceManager.Options.OptionsChanged -= Options_OptionsChanged;
				host.TextHighlighter.MarkerRemoved -= TextHighlighter_MarkerRemoved;
				host.TextHighlighter.MarkerIncreased -= TextHighlighter_MarkerIncreased;
			}
		}

		/// <summary>
		/// When a field is removed, its first dependent is rebuilt as the new editable field and
		/// the remaining dependents are moved under it. Then the current marker steps back without
		/// moving the selection.
		/// </summary>
		private void OnEditableMarkerRemoved(EditableMarker marker)
		{
			if (marker.DependentMarkers() != null && marker.DependentMarkers().Any())
			{
				DependentMarker dependentMarker = marker.DependentMarkers().First();
				EditableMarker editableMarker = new EditableMarker(dependentMarker.Macroses(), dependentMarker.Span, SnippetFieldColor);
				foreach (DependentMarker item in marker.DependentMarkers().Skip(1))
				{
					editableMarker.AddDependent(item);
				}
				snippetData.TextHighlighter().BeginUpdate();
				// Removing the dependent raises MarkerRemoved again; the flag stops that nested
				// call from reprocessing it.
				ignoreMarkerRemoved = true;
				try
				{
					snippetData.TextHighlighter().Remove(dependentMarker);
					snippetData.TextHighlighter().AddMarker(editableMarker);
				}
				finally
				{
					ignoreMarkerRemoved = false;
					snippetData.TextHighlighter().EndUpdate();
				}
			}
			SelectNext(forward: false, needSelect: false);
		}

		private void OnDependentMarkerRemoved(DependentMarker marker)
		{
			// Removals caused while field text is being copied to dependents are ignored, so the
			// dependent list stays intact.
			if (!IgnoreTextChanges)
			{
				EditableMarker editableMarker = marker.Parent();
				if (editableMarker != null && editableMarker.DependentMarkers() != null)
				{
					editableMarker.RemoveDependentMarker(marker);
				}
			}
		}

		/// <summary>
		/// Handles only the two snippet marker groups, and only during an active editing session.
		/// </summary>
		private void TextHighlighter_MarkerRemoved(object sender, EventArgs<IHighlightTextMarker> e)
		{
			if (ignoreMarkerRemoved || !IsEditingMode || snippetData == null)
			{
				return;
			}
			bool flag = e.Value.Group == "NavigableSnippetMarker";
			bool flag2 = e.Value.Group == "DependentSnippetMarker";
			if (!(flag || flag2))
			{
				return;
			}
			if (flag)
			{
				EditableMarker marker = (EditableMarker)(object)e.Value;
				OnEditableMarkerRemoved(marker);
			}
			else if (flag2)
			{
				DependentMarker marker2 = (DependentMarker)(object)e.Value;
				OnDependentMarkerRemoved(marker2);
			}
			// Ending the session once the last marker is gone also resets the host mode.
			if (snippetData.Markers().Count == 0)
			{
				EndEditingMode();
			}
		}

		private void TextHighlighter_MarkerIncreased(object sender, EventArgs<IHighlightTextMarker> e)
		{
			// A growing editable marker is the field being typed in; it becomes the edited marker
			// whose text SetTextToReferences copies.
			if (snippetData != null && e.Value is EditableMarker editedMarker)
			{
				snippetData.SetEditedTextMarker(editedMarker);
			}
		}

		protected void SetTextToReferences()
		{
			if (snippetData?.EditedMarker() == null)
			{
				return;
			}
			try
			{
				Devart.Shell.TextSpan textSpan = snippetData.EditedMarker().Span;
				string textInRange = host.GetTextInRange(textSpan.Start, textSpan.End, snippetData.GetActiveTextBufferVersion());
				// Empty field text clears the edited marker without copying anything.
				if (!string.IsNullOrEmpty(textInRange))
				{
					SetTextToReferencesInternal(textInRange);
				}
				else
				{
					EditedMarker = null;
				}
			}
			catch (Devart.SytaTor.LanguageService.SourceChangedException)
			{
				// A source change during the read makes the stored offsets unusable, so the
				// session is ended.
				EndEditingMode();
			}
		}

		protected virtual void SetTextToReferencesInternal(string text)
		{
			// All dependent spans and the field's own span receive the same text; without
			// dependents only the field span is rewritten.
			EditableMarker editableMarker = (EditableMarker)(object)EditedMarker;
			if (editableMarker == null || editableMarker.Span == null)
			{
				return;
			}
			IEnumerable<KeyValuePair<Devart.Shell.TextSpan, string>> enumerable = (((editableMarker.DependentMarkers() != null && editableMarker.DependentMarkers().Any()) ? (from s in editableMarker.DependentMarkers()
				select new KeyValuePair<Devart.Shell.TextSpan, string>(s.Span, text)).Concat(new KeyValuePair<Devart.Shell.TextSpan, string>[1]
			{
				new KeyValuePair<Devart.Shell.TextSpan, string>(EditedMarker.Span, text)
			}) : new KeyValuePair<Devart.Shell.TextSpan, string>[1]
			{
				new KeyValuePair<Devart.Shell.TextSpan, string>(editableMarker.Span, text)
			}));
			// IgnoreTextChanges stays set for the duration of the replace, so its TextChanged
			// events move the session span and position but do not end the session.
			IgnoreTextChanges = true;
			try
			{
				SetTextToReferences(enumerable);
			}
			catch (InvalidOperationException ex)
			{
				// A failed replace is traced, not rethrown, so the flag reset and clearing of the
				// edited marker still run.
				Devart.Shell.Common.Tracer.WriteException(ex);
			}
			finally
			{
				IgnoreTextChanges = false;
			}
			EditedMarker = null;
		}

		private void SetTextToReferences(IEnumerable<KeyValuePair<Devart.Shell.TextSpan, string>> spans)
		{
			// All replacements are wrapped in a single compound action named from the resources.
			host.StartCompoundAction(ZalbeLiaSR.CodeSnippetController_CompoundActionName);
			try
			{
				// Passes -1 as the buffer version when there is no session data.
				host.MultiReplace(spans, snippetData?.GetActiveTextBufferVersion() ?? (-1));
			}
			catch (Devart.SytaTor.LanguageService.SourceChangedException)
			{
			}
			finally
			{
				host.FinishCompoundAction();
			}
		}

		protected virtual void CreateSnippetData(CodeSnippet snippet, ITextHighlighter highlighter)
		{
			snippetData = new SnippetData(snippet, highlighter, host.BufferVersion);
		}

		protected void SetSnippetDataCursorPosition(Point position)
		{
			snippetData.SetPosition(position);
		}

		/// <summary>
		/// Contains returning 0 is the match case, so this is true when the caret lies within any
		/// snippet marker.
		/// </summary>
		protected bool IsCaretOnItem()
		{
			if (snippetData != null)
			{
				Point caretPosition = host.CaretPosition;
				foreach (IHighlightTextMarker item in snippetData.Markers())
				{
					if (item.Span.Contains(caretPosition) == 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		private bool AbilityToShift(int beginningColumn, int targetBeginningColumn, int selectStartColumn, int targetStartColumn)
		{
			// True only when both points are on the same line and the first column is at or before
			// the second.
			return targetBeginningColumn == targetStartColumn && beginningColumn <= selectStartColumn;
		}

		/// <summary>
		/// Line delta is always applied; the column delta only when the changed range ends on the
		/// session span's last line at or before its Right. Inserting 3 characters at (10,5) with
		/// the span ending at (20,5) gives xOffset 3, yOffset 0.
		/// </summary>
		private Devart.Shell.TextSpan CalculateSelectionOffset(Devart.Shell.TextSpan selectSpan, Devart.Shell.TextSpan span, int xOffset, int yOffset)
		{
			xOffset = (AbilityToShift(span.Right, span.Bottom, selectSpan.Right, selectSpan.Bottom) ? xOffset : 0);
			return selectSpan.Increase(xOffset, yOffset);
		}

		/// <summary>
		/// Moves the current field and, only if it changed, hides the old field's dependents and
		/// shows the new one's. With needSelect the caret goes to the field's end and the field is
		/// selected.
		/// </summary>
		protected void SelectNext(bool forward, bool needSelect)
		{
			EditableMarker editableMarker = snippetData.CurrentMarker();
			if (forward)
			{
				snippetData.Next();
			}
			else
			{
				snippetData.Prev();
			}
			EditableMarker editableMarker2 = snippetData.CurrentMarker();
			if (!object.ReferenceEquals(editableMarker, editableMarker2))
			{
				snippetData.TextHighlighter().BeginUpdate();
				try
				{
					if (editableMarker?.DependentMarkers() != null)
					{
						foreach (DependentMarker item in editableMarker.DependentMarkers())
						{
							item.Visible = false;
						}
					}
					if (editableMarker2?.DependentMarkers() != null)
					{
						foreach (DependentMarker item2 in editableMarker2.DependentMarkers())
						{
							item2.Visible = true;
						}
					}
				}
				finally
				{
					snippetData.TextHighlighter().EndUpdate();
				}
			}
			if (editableMarker2 != null && needSelect)
			{
				host.CaretPosition = editableMarker2.Span.End;
				host.Selection = editableMarker2.Span.ToRect();
			}
		}

		private Point CalculateCoordinatesOffset(Point coordinates, Devart.Shell.TextSpan span, int xOffset, int yOffset)
		{
			xOffset = (AbilityToShift(span.Right, span.Bottom, coordinates.X, coordinates.Y) ? xOffset : 0);
			coordinates.Offset(xOffset, yOffset);
			return coordinates;
		}

		protected virtual bool CanApply(ZalbeLiaEventArgs eventArgs)
		{
			return true;
		}

		protected void ApplyChanges(ZalbeLiaEventArgs eventArgs)
		{
			if (CanApply(eventArgs))
			{
				// The caret check runs before the copy, because the copy rewrites text under the
				// markers.
				bool flag = IsCaretOnItem();
				SetTextToReferences();
				if (flag && snippetData != null)
				{
					// Returns the caret to the snippet's tracked end position if it was on a
					// field.
					host.CaretPosition = snippetData.GetPostition();
				}
				EndEditingMode();
			}
		}

		protected override bool OnDeleteSymbols(ZalbeLiaEventArgs eventArgs)
		{
			// Outside a snippet session, deleting refreshes the view model at the caret; returning
			// false leaves the event unhandled.
			if (!IsEditingMode)
			{
				HideWindow();
				StartUpdateViewModel(host.CaretPosition);
			}
			return false;
		}

		protected virtual bool OnTabPressed(ZalbeLiaEventArgs eventArgs)
		{
			return false;
		}

		private void OnEnterPressed(ZalbeLiaEventArgs args)
		{
			ApplyChanges(args);
		}

		private bool OnTextChanged(TextChangedZalbeLiaArgs args)
		{
			// The copies to a field's dependents (IgnoreTextChanges) move the span and the end place too.
			UpdateSnippetData(args.StartPoint, args.OldEndPoint, args.NewEndPoint);
			return false;
		}

		protected abstract SnippetGenerateResult GenerateSnippetResult(CodeSnippet snippet, Point startPoint);

		private void UpdateSnippetData(Point startPoint, Point oldEndPoint, Point newEndPoint)
		{
			// An edit starting outside the session span, or exactly at its end when that point is
			// outside the edited field, ends the session. Copies made under IgnoreTextChanges are
			// exempt.
			if (!IgnoreTextChanges && (snippetData.SpanTextChanged().Contains(startPoint) != 0 || (snippetData.SpanTextChanged().End == startPoint && snippetData.EditedMarker() != null && snippetData.EditedMarker().Span.Contains(startPoint) != 0)))
			{
				EndEditingMode();
				return;
			}
			// Deltas between new and old end: X is the column change, Y the line change.
			int num = newEndPoint.X - oldEndPoint.X;
			int num2 = newEndPoint.Y - oldEndPoint.Y;
			Devart.Shell.TextSpan right = new Devart.Shell.TextSpan(startPoint, oldEndPoint);
			snippetData.SetSpan(CalculateSelectionOffset(snippetData.SpanTextChanged(), right, num, num2));
			// An end position inside the changed range collapses to its start; a positive result
			// shifts it by the same rule as the span.
			int relation = right.Contains(snippetData.GetPostition());
			if (relation == 0)
			{
				snippetData.SetPosition(startPoint);
			}
			else if (relation > 0)
			{
				snippetData.SetPosition(CalculateCoordinatesOffset(snippetData.GetPostition(), right, num, num2));
			}
		}

		private void Options_OptionsChanged(object sender, OptionsChangedEventArgs e)
		{
			// Only live snippet markers need recolouring; outside editing there are none.
			if (!IsEditingMode)
			{
				return;
			}
			ITextHighlighter textHighlighter = snippetData.TextHighlighter();
			textHighlighter.BeginUpdate();
			try
			{
				// Both marker groups are recoloured from the current font-colour options in one
				// highlighter update.
				SortedList<string, ColoredElement> sortedList = (SortedList<string, ColoredElement>)Devart.Shell.ServiceManager.Options.GetValue("Text", "FontColorsOptions");
				ColoredElement color = sortedList["DependentSnippetMarker"];
				textHighlighter.GetMarkers("DependentSnippetMarker").ForEach(delegate(IHighlightTextMarker marker)
				{
					marker.UpdateFrom(color);
				});
				color = sortedList["SnippetField"];
				textHighlighter.GetMarkers("NavigableSnippetMarker").ForEach(delegate(IHighlightTextMarker marker)
				{
					marker.UpdateFrom(color);
				});
			}
			finally
			{
				textHighlighter.EndUpdate();
			}
		}
	}
}
