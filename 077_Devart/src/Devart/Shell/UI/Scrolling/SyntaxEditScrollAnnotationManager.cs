/*
 * Feeds the editor's scroll bar with annotations from nine fixed visuals: text markers, syntax,
 * code-analysis and server errors, bookmarks, breakpoints, line changes, caret position and text
 * references. The constructor waits for the option and visual-style services. Once they exist,
 * ScrollBar options are loaded into every visual, Text options recolor them, and change events
 * keep both current. Add, Remove, Update and Handle methods send single edits to the matching
 * visual, and each skips the work when that visual is disabled. Each redraw goes through
 * OnAnnotationsChanged, which also passes the current data and changed kinds to the owning
 * SyntaxEdit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.ComponentModel;
using Devart.Shell;
using DevExpress.Mvvm.Native;
using DevExpress.XtraEditors.Annotations;
using CodeEditorUi;
using VelneNo.Editor;
using VelneNo.Editor.TextSource;

namespace Devart.Shell.UI.Scrolling
{
	internal class SyntaxEditScrollAnnotationManager : ScrollAnnotationManagerBase
	{
		private readonly SyntaxEdit _syntaxEdit;
		/// <summary>
		/// These tokens hold the service-created subscriptions and are released in Dispose, after
		/// base.Dispose.
		/// </summary>
		private readonly IDisposable _optionServiceCreationSubscription;
		private readonly IDisposable _visualStyleServiceCreationSubscription;

		private readonly TextMarkerAnnotation _textMarkerAnnotation = new TextMarkerAnnotation();
		private readonly SyntaxErrorAnnotation _syntaxErrorAnnotation = new SyntaxErrorAnnotation();
		private readonly CodeAnalysisErrorScrollBar _codeAnalysisErrorScrollBar = new CodeAnalysisErrorScrollBar();
		private readonly ServerErrorAnnotationProvider _serverErrorAnnotationProvider = new ServerErrorAnnotationProvider();
		private readonly BookmarkScrollBar _bookmarkScrollBar = new BookmarkScrollBar();
		private readonly BreakpointScrollBar _breakpointScrollBar = new BreakpointScrollBar();
		private readonly LineChangeAnnotationProvider _lineChangeAnnotationProvider = new LineChangeAnnotationProvider();
		private readonly CaretPositionScrollBar _caretPositionScrollBar = new CaretPositionScrollBar();
		private readonly TextReferenceAnnotation _textReferenceAnnotation = new TextReferenceAnnotation();

		public SyntaxEditScrollAnnotationManager(SyntaxEdit owner)
			: base(owner)
		{
			_syntaxEdit = Argument.VerifyNotNull(owner, nameof(owner));

			// The created callback attaches the event handlers and the destroying callback
			// detaches them, so each handler is removed from the same service it was added to.
			_optionServiceCreationSubscription = ServiceManager.DoWhenServiceCreated<IOptionService>(
				optionService => OnOptionServiceCreated(optionService),
				optionService => OnOptionServiceDestroying(optionService));

			_visualStyleServiceCreationSubscription = ServiceManager.DoWhenServiceCreated<IVisualStyleService>(
				visualStyleService => OnVisualStyleServiceCreated(visualStyleService),
				visualStyleService => OnVisualStyleServiceDestroying(visualStyleService));
		}

		public override void Dispose()
		{
			base.Dispose();
			_optionServiceCreationSubscription.Dispose();
			_visualStyleServiceCreationSubscription.Dispose();
		}

		private TextMarkerAnnotation TextMarkers
		{
			get { return _textMarkerAnnotation; }
		}

		private SyntaxErrorAnnotation SyntaxErrors
		{
			get { return _syntaxErrorAnnotation; }
		}

		private CodeAnalysisErrorScrollBar CodeAnalysisErrors
		{
			get { return _codeAnalysisErrorScrollBar; }
		}

		private ServerErrorAnnotationProvider ServerErrors
		{
			get { return _serverErrorAnnotationProvider; }
		}

		private BookmarkScrollBar Bookmarks
		{
			get { return _bookmarkScrollBar; }
		}

		private BreakpointScrollBar Breakpoints
		{
			get { return _breakpointScrollBar; }
		}

		private LineChangeAnnotationProvider LineChanges
		{
			get { return _lineChangeAnnotationProvider; }
		}

		private CaretPositionScrollBar CaretPosition
		{
			get { return _caretPositionScrollBar; }
		}

		private TextReferenceAnnotation TextReferences
		{
			get { return _textReferenceAnnotation; }
		}

		private void OnOptionServiceCreated(IOptionService optionService)
		{
			IOptionGroup scrollBarOptionGroup = optionService.GetOptionGroup("ScrollBar");

			// If the ScrollBar group is missing, nothing is loaded and OptionsChanged is not
			// subscribed, so later option changes never reach this manager.
			if (scrollBarOptionGroup != null)
			{
				// ScrollBar options are loaded into each visual before the Text colors are applied
				// to the current data.
				UpdateCache(scrollBarOptionGroup);

				IOptionGroup colorOptionGroup = optionService.GetOptionGroup("Text");
				UpdateStyle(colorOptionGroup);

				optionService.OptionsChanged += OnOptionsChanged;
			}
		}

		private void OnOptionServiceDestroying(IOptionService optionService)
		{
			optionService.OptionsChanged -= OnOptionsChanged;
		}

		private void UpdateCache(IOptionGroup optionGroup)
		{
			Descriptions.ForEach(description => description.LoadOptions(optionGroup));
		}

		private void UpdateStyle(IOptionGroup optionGroup)
		{
			Descriptions.ForEach(description => description.ApplyTextOptions(Current, optionGroup));
		}

		private void OnOptionsChanged(object sender, OptionsChangedEventArgs e)
		{
			// A ScrollBar change reloads options and then breaks out to re-derive the annotations
			// below. A Text change only recolors and redraws all kinds. Any other group is
			// ignored.
			switch (e.OptionGroupId)
			{
				case "ScrollBar":
					UpdateCache(e.OptionGroup);
					break;
				case "Text":
					UpdateStyle(e.OptionGroup);
					OnAnnotationsChanged(ScrollAnnotationKind.All);
					return;
				default:
					return;
			}

			// The kinds whose annotations actually changed are OR-ed together, so one redraw
			// covers them all. For example, if only bookmarks and the caret report changes,
			// changes becomes the bookmark kind | the caret kind.
			ScrollAnnotationKind changes = ScrollAnnotationKind.None;

			// Marker annotations are rebuilt only when the editor is an ICustomSyntaxEdit with a
			// non-null ParentEditor; otherwise they stay as they were.
			if ((object)_syntaxEdit is ICustomSyntaxEdit editorHost)
			{
				ITextEditor textEditor = editorHost.ParentEditor;

				if (textEditor != null)
				{
					foreach (TextMarkerAnnotationProvider description in Descriptions.OfType<TextMarkerAnnotationProvider>())
					{
						if (description.ApplyMarkerAnnotations(Current, textEditor.Markers))
							changes |= description.GetAnnotationKind();
					}
				}
			}

			if (Bookmarks.LoadBookmarks(Current, _syntaxEdit.Source.BookMarks))
				changes |= Bookmarks.GetAnnotationKind();

			// Line-change annotations are reapplied only when the source is the concrete
			// TextSource type, which supplies GetLineChanges.
			if (_syntaxEdit.Source is global::VelneNo.Editor.TextSource.TextSource source &&
			    LineChanges.ApplyLineChanges(Current, source.GetLineChanges()))
			{
				changes |= LineChanges.GetAnnotationKind();
			}

			if (CaretPosition.RefreshCaretAnnotation(Current, _syntaxEdit.Source))
				changes |= CaretPosition.GetAnnotationKind();

			// This is raised even when changes is still None.
			OnAnnotationsChanged(changes);
		}

		private void UpdateVisualStyle(IVisualStyleService visualStyleService)
		{
			Descriptions.ForEach(description => description.ApplyVisualStyle(Current, visualStyleService));
		}

		private void OnVisualStyleServiceCreated(IVisualStyleService visualStyleService)
		{
			UpdateVisualStyle(visualStyleService);
			visualStyleService.StyleChanged += OnStyleChanged;
		}

		private void OnVisualStyleServiceDestroying(IVisualStyleService visualStyleService)
		{
			visualStyleService.StyleChanged -= OnStyleChanged;
		}

		private void OnStyleChanged(object sender, EventArgs e)
		{
			// The sender must be the visual-style service; any other sender throws
			// InvalidCastException here.
			var visualStyleService = (IVisualStyleService)sender;

			UpdateVisualStyle(visualStyleService);
			// A style change can affect every kind, so all of them are redrawn.
			OnAnnotationsChanged(ScrollAnnotationKind.All);
		}

		/// <summary>
		/// This yields the same nine field instances in a fixed order on each enumeration. Every
		/// loop over all visuals goes through it, so a new visual must be added both as a field and
		/// here.
		/// </summary>
		private IEnumerable<ScrollAnnotationVisual> Descriptions
		{
			get
			{
				yield return TextMarkers;
				yield return SyntaxErrors;
				yield return CodeAnalysisErrors;
				yield return ServerErrors;
				yield return Bookmarks;
				yield return Breakpoints;
				yield return LineChanges;
				yield return CaretPosition;
				yield return TextReferences;
			}
		}

		/// <summary>
		/// The caret row serves as the focused index and the editor's line count as the row count,
		/// so editor lines map one-to-one onto scroll-bar rows.
		/// </summary>
		protected override int FocusedVisibleIndex
		{
			get { return _syntaxEdit.Position.Y; }
		}

		protected override int VisibleRowCount
		{
			get { return _syntaxEdit.Lines.Count; }
		}

		public void FillFrom(SyntaxEditScrollAnnotationManager other)
		{
			// Replaces this manager's data with the other's. Existing data is cleared first, then
			// only enabled visuals copy their annotations, so a disabled kind ends up empty.
			Argument.VerifyNotNull(other, nameof(other));

			Current.Data.Clear();
			ScrollAnnotationKind changes = ScrollAnnotationKind.None;

			foreach (ScrollAnnotationVisual description in Descriptions)
			{
				if (description.IsEnabled() && description.CopyAnnotations(other.Current, Current))
				{
					changes |= description.GetAnnotationKind();
				}
			}

			OnAnnotationsChanged(changes);
		}

		/// <summary>
		/// The marker goes to the first text-marker visual with a matching MarkerType. If none
		/// matches or that visual is disabled, the marker is ignored. Once added, a redraw of that
		/// kind is always raised.
		/// </summary>
		public void AddTextMarker(ITextMarker marker)
		{
			TextMarkerAnnotationProvider textMarkerPredicate = GetScrollBarTextMarkerPredicate(marker);

			if (textMarkerPredicate != null && textMarkerPredicate.IsEnabled())
			{
				textMarkerPredicate.AddMarkerAnnotation(Current, marker);
				OnAnnotationsChanged(textMarkerPredicate.GetAnnotationKind());
			}
		}

		/// <summary>
		/// ContainsMarkerAnnotation removes the marker's annotation from the data when found; a
		/// redraw of that kind is raised then.
		/// </summary>
		public void RemoveTextMarker(ITextMarker marker)
		{
			TextMarkerAnnotationProvider textMarkerPredicate = GetScrollBarTextMarkerPredicate(marker);

			if (textMarkerPredicate != null && textMarkerPredicate.IsEnabled() &&
				textMarkerPredicate.ContainsMarkerAnnotation(Current, marker))
			{
				OnAnnotationsChanged(textMarkerPredicate.GetAnnotationKind());
			}
		}

		/// <summary>
		/// A redraw is raised only when UpdateMarkerAnnotation reports a change.
		/// </summary>
		public void UpdateTextMarker(TextMarkerChangedEventArgs args)
		{
			TextMarkerAnnotationProvider textMarkerPredicate = GetScrollBarTextMarkerPredicate(args.TextMarker);

			if (textMarkerPredicate != null && textMarkerPredicate.IsEnabled() &&
				textMarkerPredicate.UpdateMarkerAnnotation(Current, args))
			{
				OnAnnotationsChanged(textMarkerPredicate.GetAnnotationKind());
			}
		}

		/// <summary>
		/// Bookmark methods act only while the bookmark visual is enabled. Add always redraws,
		/// while Remove, Update and Clear redraw only when their call returns true.
		/// </summary>
		public void AddBookmark(IBookMark bookMark)
		{
			if (Bookmarks.IsEnabled())
			{
				Bookmarks.AddBookmarkAnnotation(Current, bookMark);
				OnAnnotationsChanged(Bookmarks.GetAnnotationKind());
			}
		}

		public void RemoveBookmark(IBookMark bookMark)
		{
			if (Bookmarks.IsEnabled() && Bookmarks.RemoveBookmarkAnnotation(Current, bookMark))
				OnAnnotationsChanged(Bookmarks.GetAnnotationKind());
		}

		public void UpdateBookmark(BookmarkUpdatedEventArgs args)
		{
			if (Bookmarks.IsEnabled() && Bookmarks.UpdateBookmarkAnnotation(Current, args))
				OnAnnotationsChanged(Bookmarks.GetAnnotationKind());
		}

		public void ClearBookMarks()
		{
			if (Bookmarks.IsEnabled() && Bookmarks.RemoveAllAnnotations(Current))
				OnAnnotationsChanged(Bookmarks.GetAnnotationKind());
		}

		/// <summary>
		/// Only custom annotations are requested from the base; row errors, search filter,
		/// selection and focused row are all turned off.
		/// </summary>
		public override bool RequireCustom()
		{
			return AllowAnnotations();
		}

		public override bool RequireRowErrors()
		{
			return false;
		}

		public override bool RequireSearchFilter()
		{
			return false;
		}

		public override bool RequireSelection()
		{
			return false;
		}

		public override bool RequireFocused()
		{
			return false;
		}

		public override void OnApplyFindFilter(string findValue)
		{
		}

		/// <summary>
		/// The line-change handlers follow the bookmark pattern: they skip when disabled, Added
		/// always redraws, and the others redraw only when their call returns true.
		/// </summary>
		internal void HandleLineChangesAdded(LineChangesEventArgs<RetryCounter> args)
		{
			if (LineChanges.IsEnabled())
			{
				LineChanges.HandleLineChanged(Current, args);
				OnAnnotationsChanged(LineChanges.GetAnnotationKind());
			}
		}

		internal void HandleLineChangesRemoved(LineChangesEventArgs<RetryCounter> args)
		{
			if (LineChanges.IsEnabled() && LineChanges.RefreshLineChangeAnnotation(Current, args))
			{
				OnAnnotationsChanged(LineChanges.GetAnnotationKind());
			}
		}

		internal void HandleLineChangesUpdated(LineChangesEventArgs<RetryCounter> args)
		{
			if (LineChanges.IsEnabled() && LineChanges.ContainsLineChange(Current, args))
			{
				OnAnnotationsChanged(LineChanges.GetAnnotationKind());
			}
		}

		internal void HandleLineChangesShifted(LineChangesShiftEventArg args)
		{
			if (LineChanges.IsEnabled() && LineChanges.ShiftAnnotations(Current, args))
			{
				OnAnnotationsChanged(LineChanges.GetAnnotationKind());
			}
		}

		internal void HandleLineChangesCleared()
		{
			if (LineChanges.IsEnabled() && LineChanges.ResetAnnotationColors(Current))
			{
				OnAnnotationsChanged(LineChanges.GetAnnotationKind());
			}
		}

		/// <summary>
		/// Keeps one caret annotation in step with the option. An existing one is updated when
		/// enabled, or all caret annotations are removed when disabled, with a redraw of its kind
		/// in both cases. When none exists, one is added only if enabled. SingleOrDefault throws if
		/// more than one is visible.
		/// </summary>
		internal void RefreshSingleScrollAnnotation()
		{
			ScrollAnnotation annotation = CaretPosition.GetVisibleAnnotations(Current).SingleOrDefault();

			if (annotation != null)
			{
				if (CaretPosition.IsEnabled())
				{
					CaretPosition.UpdateCaretAnnotation(annotation, _syntaxEdit.Source);
				}
				else
				{
					CaretPosition.RemoveAllAnnotations(Current);
				}
				OnAnnotationsChanged(annotation.Kind);
			}
			else
			{
				if (CaretPosition.IsEnabled())
				{
					CaretPosition.AddCaretAnnotation(Current, _syntaxEdit.Source);
					OnAnnotationsChanged(CaretPosition.GetAnnotationKind());
				}
			}
		}

		internal void HandleTextReferenceAdded(TextReferenceAddedEventArgs args)
		{
			if (TextReferences.IsEnabled())
			{
				TextReferences.AddReference(Current, args);
				OnAnnotationsChanged(TextReferences.GetAnnotationKind());
			}
		}

		internal void HandleTextReferenceRemoved(TextReferenceRemovedEventArgs args)
		{
			if (TextReferences.IsEnabled() && TextReferences.RemoveReference(Current, args))
			{
				OnAnnotationsChanged(TextReferences.GetAnnotationKind());
			}
		}

		internal void HandleTextReferenceModified(TextReferenceModifiedEventArgs args)
		{
			if (TextReferences.IsEnabled() && TextReferences.ModifyReference(Current, args))
			{
				OnAnnotationsChanged(TextReferences.GetAnnotationKind());
			}
		}

		/// <summary>
		/// ScrollBar options are reloaded into the reference visual first, so ToggleReferences
		/// works with the current settings.
		/// </summary>
		internal void HandleTextReferencesToggled(TextReferencesToggledEventArgs args)
		{
			IOptionGroup scrollOptionGroup = ServiceManager.Options.GetOptionGroup("ScrollBar");

			TextReferences.LoadOptions(scrollOptionGroup);

			if (TextReferences.ToggleReferences(Current, args))
			{
				OnAnnotationsChanged(TextReferences.GetAnnotationKind());
			}
		}

		protected override int[] GetSelectedIndexes()
		{
			// No selection, row errors or custom annotations are supplied; the annotations come
			// only from the visuals.
			return Array.Empty<int>();
		}

		protected override bool HasRowError(int rowHandle)
		{
			return false;
		}

		protected override void LoadCustomAnnotations(List<ScrollAnnotation> items)
		{
		}

		/// <summary>
		/// The base notification runs first, then the editor receives the current data together
		/// with the changed kinds.
		/// </summary>
		protected override void OnAnnotationsChanged(ScrollAnnotationKind changes)
		{
			base.OnAnnotationsChanged(changes);
			_syntaxEdit.OnAnnotationsChanged(Current, changes);
		}

		/// <summary>
		/// Returns the first text-marker visual, in Descriptions order, whose MarkerType equals the
		/// marker's, or null if none matches. The marker itself is checked by
		/// Argument.VerifyNotNull first.
		/// </summary>
		private TextMarkerAnnotationProvider GetScrollBarTextMarkerPredicate(ITextMarker marker)
		{
			Argument.VerifyNotNull(marker, nameof(marker));

			return Descriptions.OfType<TextMarkerAnnotationProvider>()
				.FirstOrDefault(description => marker.MarkerType == description.MarkerType);
		}
	}
}
