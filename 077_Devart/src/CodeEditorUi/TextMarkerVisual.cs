/*
 * Keeps the markers drawn over the editor's vertical scroll bar, one visual class per marker
 * category. Each visual maps its AnnotationCategory to a ScrollAnnotationKind and stores its
 * ScrollAnnotation objects in the shared ScrollAnnotationData dictionary under that kind. Each
 * list is kept sorted by line index, then by marker category, so binary search can both find and
 * insert entries. Several categories can share one list, so every annotation records its owning
 * visual as its description and is filtered by it. LoadOptions sets the enabled flag that the load
 * and refresh methods check before adding markers.
 */
namespace CodeEditorUi {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Drawing;
	using System.Windows.Forms;
	using DevExpress.XtraEditors.Annotations;
	using Devart.ComponentModel;
	using Devart.Shell;
	using Devart.Shell.Core.Utils;
	using VelneNo.Editor.TextSource;

	abstract class ScrollAnnotationVisual {
		static readonly LambdaComparer<ScrollAnnotation> indexComparer =
			new LambdaComparer<ScrollAnnotation>((x, y) => {
				if (x.Index == y.Index)
					return x.GetDescription().GetMarkerKind().CompareTo(y.GetDescription().GetMarkerKind());
				else
					return x.Index.CompareTo(y.Index);
			});
		/// <summary>
		/// Reusable search probe for TryFindAnnotation. The constructor sets this visual as its
		/// description so the comparer's tie-break uses this visual's category, and its Index is
		/// overwritten before every search.
		/// </summary>
		readonly ScrollAnnotation searchAnnotation = new ScrollAnnotation(ScrollAnnotationKind.None, 0, null);

		bool enabled;

		public abstract AnnotationCategory GetMarkerKind();

		protected abstract string GetOptionKey();

		public ScrollAnnotationVisual() {
			searchAnnotation.SetDescription(this);
		}

		public ScrollAnnotationKind GetAnnotationKind() {
			ScrollAnnotationKind kind;
			// Breakpoint, Bookmark and CurrentStatement all share the Custom list, and all four
			// error and warning categories share the Error list. Any category not listed here
			// throws.
			switch (GetMarkerKind()) {
				case AnnotationCategory.CaretPosition:
					kind = ScrollAnnotationKind.FocusedRow;
					break;
				case AnnotationCategory.Breakpoint:
				case AnnotationCategory.Bookmark:
				case AnnotationCategory.CurrentStatement:
					kind = ScrollAnnotationKind.Custom;
					break;
				case AnnotationCategory.Error:
				case AnnotationCategory.Warning:
				case AnnotationCategory.CodeAnalysisError:
				case AnnotationCategory.CodeAnalysisWarning:
					kind = ScrollAnnotationKind.Error;
					break;
				case AnnotationCategory.SearchResult:
					kind = ScrollAnnotationKind.SearchResult;
					break;
				default:
					throw new NotImplementedException(string.Format("Annotation kind is not defined for {0}.", GetMarkerKind()));
			}
			return kind;
		}

		public bool IsEnabled() {
			return enabled;
		}

		void SetEnabled(bool value) {
			enabled = value;
		}

		/// <summary>
		/// Integer division: a 17-pixel scroll bar gives a 5-pixel minimum marker size.
		/// </summary>
		protected int GetMarkerWidth() {
			return SystemInformation.VerticalScrollBarWidth / 3;
		}

		public virtual void ApplyVisualStyle(ScrollAnnotationData data, IVisualStyleService visualStyleService) {
			Argument.VerifyNotNull(visualStyleService, "visualStyleService");
			Argument.VerifyNotNull(data, "data");
		}

		public void LoadOptions(IOptionGroup scrollBarOptions) {
			Argument.VerifyNotNull(scrollBarOptions, "scrollBarOptions");

			// Markers are enabled only when both the global scroll bar annotation switch and this
			// visual's own option key are true.
			SetEnabled(scrollBarOptions.GetValue<bool>("ShowAnnotationOverVerticalScrollBar") &&	scrollBarOptions.GetValue<bool>(GetOptionKey()));
		}

		public virtual void ApplyTextOptions(ScrollAnnotationData data, IOptionGroup optionGroup) {
			Argument.VerifyNotNull(data, "data");
			Argument.VerifyNotNull(optionGroup, "textOptions");
		}

		public virtual void AdjustPositionInfo(ScrollAnnotationPositionInfo visual) {			
			Argument.VerifyNotNull(visual, "visual");
		}

		public IEnumerable<ScrollAnnotation> GetVisibleAnnotations(ScrollAnnotationData data) {
			Argument.VerifyNotNull(data, "data");

			// Checks HasData first so a kind with no list yields an empty sequence. Otherwise the
			// Where filter is deferred and runs against the live list when it is enumerated.
			if (!data.HasData(GetAnnotationKind()))
				return Enumerable.Empty<ScrollAnnotation>();

			return data.GetAnnotations(GetAnnotationKind()).Where(x => x.IsDescriptionOf(this));
		}

		public bool RemoveAllAnnotations(ScrollAnnotationData scrollAnnotationData) {
			Argument.VerifyNotNull(scrollAnnotationData, "scrollAnnotationData");

			List<ScrollAnnotation> annotations;
			// Returns false when there is no list for this kind, or the list is null or empty.
			// Otherwise it removes only entries owned by this visual and reports whether any were
			// removed.
			if (!(scrollAnnotationData.Data.TryGetValue(GetAnnotationKind(), out annotations) &&
				annotations != null &&
				annotations.Count > 0))
			{ 
				return false;
			}

			return annotations.RemoveAll(x => x.IsDescriptionOf(this)) > 0;
		}

		public bool CopyAnnotations(ScrollAnnotationData annotationsSource, ScrollAnnotationData annotationsDestination) {
			Argument.VerifyNotNull(annotationsSource, "annotationsSource");
			Argument.VerifyNotNull(annotationsDestination, "annotationsDestination");

			// Rebuilds every source annotation matched by HasSameKind as a new annotation owned by
			// this visual. Data, line and color are kept, and each one goes through AddAnnotation
			// so the destination list stays sorted. Returns true if at least one was copied.
			return ProcessAnnotations(
				annotationsSource,
				processCandidate => processCandidate.HasSameKind(this),
				processingAnnotation => {
					var annotation = CreateAnnotation(processingAnnotation.Data, processingAnnotation.Index);
					annotation.Color = processingAnnotation.Color;
					AddAnnotation(annotationsDestination, annotation);
				});
		}

		protected bool RemoveAnnotation(ScrollAnnotationData data, int index, object markerData) {
			Argument.VerifyNotNull(data, "scrollAnnotationData");
			// markerData is only null-checked. The match is made by line and this visual's
			// category, so whichever entry with that pair the binary search lands on is removed.
			Argument.VerifyNotNull(markerData, "data");

			int annotationIndex;
			ScrollAnnotation visual;
			if (TryFindAnnotation(data, index, out annotationIndex,
				out visual))
			{
				data.Data[GetAnnotationKind()].RemoveAt(annotationIndex);
				return true;
			}

			return false;
		}

		protected void AddAnnotation(ScrollAnnotationData data, ScrollAnnotation scrollAnnotation) {
			Argument.VerifyNotNull(scrollAnnotation, "scrollAnnotation");

			var scrollAnnotationKind = scrollAnnotation.Kind;

			List<ScrollAnnotation> annotations;
			// A missing list for the kind is created holding just this annotation.
			if (data.Data.TryGetValue(scrollAnnotationKind, out annotations)) {
				var itemIndex = annotations.BinarySearch(scrollAnnotation, indexComparer);
				int index = itemIndex < 0 ? ~itemIndex : itemIndex;

				annotations.Insert(index, scrollAnnotation);
			}
			else {
				data.Data[scrollAnnotationKind] = new List<ScrollAnnotation> {scrollAnnotation};
			}
		}

		protected bool TryFindAnnotation(ScrollAnnotationData scrollAnnotationData, int index, out int annotationIndex, out ScrollAnnotation annotation) {
			annotationIndex = -1;
			annotation = null;
			List<ScrollAnnotation> annotations;
			// Searches the list for this visual's kind only, so it finds entries created through
			// CreateAnnotation, whose Kind comes from GetAnnotationKind.
			if (scrollAnnotationData.Data.TryGetValue(GetAnnotationKind(), out annotations) &&
				annotations.Count > 0)
			{
				
				searchAnnotation.Index = index;
				annotationIndex = annotations.BinarySearch(searchAnnotation, indexComparer);

				// On a miss annotationIndex keeps the negative BinarySearch result, so the method
				// returns false and annotation stays null.
				if (annotationIndex >= 0) {
					annotation = annotations[annotationIndex];
				}
					
			}

			return annotationIndex >= 0;
		}

		protected ScrollAnnotation CreateAnnotation(object data, int index) {
			Argument.VerifyNotNull(data, "data");

			// The annotation is stamped with this visual so ownership filters and the comparer
			// tie-break recognise it later.
			var scrollAnnotation = new ScrollAnnotation(GetAnnotationKind(), index, data);
			scrollAnnotation.SetDescription(this);
			return scrollAnnotation;
		}

		protected bool ProcessAnnotations(ScrollAnnotationData scrollAnnotationData, Func<ScrollAnnotation, bool> selector, Action<ScrollAnnotation> handler) {
			Argument.VerifyNotNull(scrollAnnotationData, "scrollAnnotationData");
			Argument.VerifyNotNull(handler, "handler");

			var updated = false;
			List<ScrollAnnotation> annotations;
			if (scrollAnnotationData.Data.TryGetValue(GetAnnotationKind(), out annotations)) {
				// Visits every entry in this visual's kind list in order. The result is true when
				// the selector accepted at least one entry.
				for (int i = 0; i < annotations.Count; ++i) {
					var scrollAnnotation = annotations[i];
					if (selector(scrollAnnotation)) {
						handler(scrollAnnotation);
						updated = true;
					}
				}
			}

			return updated;
		}
	}

	class BookmarkScrollBar : AnnotationColorBase {
		readonly AnnotationCategory markerKind = AnnotationCategory.Bookmark;
		readonly string bookmarkOption = "ShowMarks";

		public override AnnotationCategory GetMarkerKind() {
			return markerKind;
		}

		protected override string GetOptionKey() {
			return bookmarkOption;
		}

		protected override string GetColorKey() {
			return "BookmarkScrollBar";
		}

		public void AddBookmarkAnnotation(ScrollAnnotationData annAnnotationData, IBookMark bookmark) {
			Argument.VerifyNotNull(bookmark, "bookmark");

			// The bookmark's line becomes the sort index, and the color is applied before
			// insertion.
			var scrollAnnotation = CreateAnnotation(bookmark, bookmark.Line);

			ApplyColor(scrollAnnotation);
			AddAnnotation(annAnnotationData, scrollAnnotation);
		}

		public bool UpdateBookmarkAnnotation(ScrollAnnotationData data, BookmarkUpdatedEventArgs args) {
			Argument.VerifyNotNull(data, "scrollAnnotationData");
			Argument.VerifyNotNull(args, "args");

			int index;
			ScrollAnnotation visual;
			// Finds the marker by the bookmark's previous start line. It is then removed and
			// re-added at the new line rather than edited in place, so the list stays sorted for
			// later binary searches.
			if (TryFindAnnotation(data, args.PreviousRange.StartPoint.Y, out index, out visual)) {
				data.Data[visual.Kind].RemoveAt(index);

				visual.Index = args.BookMark.Line;
				AddAnnotation(data, visual);

				return true;
			}

			return false;
		}

		public bool RemoveBookmarkAnnotation(ScrollAnnotationData data, IBookMark bookmark) {
			Argument.VerifyNotNull(bookmark, "bookmark");
			return RemoveAnnotation(data, bookmark.Line, bookmark);
		}

		public bool LoadBookmarks(ScrollAnnotationData data, IBookMarks bookMarks) {
			Argument.VerifyNotNull(data, "scrollAnnotationData");
			Argument.VerifyNotNull(bookMarks, "bookMarks");

			// Clears this visual's old markers first, then adds one per bookmark if enabled.
			// Returns true if anything was removed or added.
			var needUpdateAnnotation = RemoveAllAnnotations(data);
			if (IsEnabled()) {
				foreach (IBookMark bookMark in bookMarks) {
					AddBookmarkAnnotation(data, bookMark);
					needUpdateAnnotation = true;
				}
			}

			return needUpdateAnnotation;
		}

		public override void AdjustPositionInfo(ScrollAnnotationPositionInfo visual) {
			base.AdjustPositionInfo(visual);
			// Keeps the width but raises the height to at least GetMarkerWidth, so a marker for a
			// single line stays visible.
			visual.Bounds = new Rectangle(visual.Bounds.Left, visual.Bounds.Y, visual.Bounds.Width, Math.Max(GetMarkerWidth(), visual.Bounds.Height));
		}
	}

	/// <summary>
	/// Uses the same "ShowMarks" option key as bookmarks, so both marker types are switched on and
	/// off together.
	/// </summary>
	class BreakpointScrollBar : TextMarkerAnnotationProvider {
		readonly string ShowMarksOption = "ShowMarks";
		readonly AnnotationCategory markerKind = AnnotationCategory.Breakpoint;

		protected override string GetOptionKey() {
			return ShowMarksOption;
		}

		public override AnnotationCategory GetMarkerKind() {
			return markerKind;
		}

		protected override string GetColorKey() {
			return "BreakpointScrollBar";
		}

		public override TextMarkerType MarkerType => TextMarkerType.Breakpoint;

		public override void AdjustPositionInfo(ScrollAnnotationPositionInfo visual) {
			base.AdjustPositionInfo(visual);
			visual.Bounds = new Rectangle(visual.Bounds.X, visual.Bounds.Y, visual.Bounds.Width, Math.Max(GetMarkerWidth(), visual.Bounds.Height));
		}
	}

	class CaretPositionScrollBar : ScrollAnnotationVisual {
		readonly string ShowCaretPositionOption = "ShowCaretPosition";
		readonly AnnotationCategory markerKind;
		Color markerColor;

		public override AnnotationCategory GetMarkerKind() {
			return markerKind;
		}

		protected override string GetOptionKey() {
			return ShowCaretPositionOption;
		}

		public void AddCaretAnnotation(ScrollAnnotationData scrollAnnotationData, ITextSource textSource) {
			Argument.VerifyNotNull(scrollAnnotationData, "scrollAnnotationData");

			// Placed on the caret's row. It uses the color fetched by the last ApplyVisualStyle
			// call.
			var scrollAnnotation = CreateAnnotation(textSource, textSource.Position.Y);
			scrollAnnotation.Color = markerColor;
			AddAnnotation(scrollAnnotationData, scrollAnnotation);
		}

		public void UpdateCaretAnnotation(ScrollAnnotation annotation, ITextSource textSource) {
			Argument.VerifyNotNull(annotation, "annotation");
			Argument.VerifyNotNull(textSource, "textSource");
			annotation.Index = textSource.Position.Y;
		}

		public override void ApplyVisualStyle(ScrollAnnotationData data, IVisualStyleService visualStyleService) {
			base.ApplyVisualStyle(data, visualStyleService);
			// Fetches the caret color from the skin, then recolors markers already present so a
			// style change shows without rebuilding them.
			markerColor = visualStyleService.GetColor(SkinColors.CaretMarkerColor);
			foreach (var annotation in GetVisibleAnnotations(data)) {
				annotation.Color = markerColor;
			}
		}

		public override void AdjustPositionInfo(ScrollAnnotationPositionInfo visual) {
			base.AdjustPositionInfo(visual);
			// The caret marker spans the full system scroll bar width, unlike the narrower
			// category markers.
			visual.Bounds = new Rectangle(visual.Bounds.X, visual.Bounds.Y, SystemInformation.VerticalScrollBarWidth, visual.Bounds.Height);
		}

		public bool RefreshCaretAnnotation(ScrollAnnotationData scrollAnnotationData, ITextSource textSource) {
			Argument.VerifyNotNull(scrollAnnotationData, "scrollAnnotationData");
			Argument.VerifyNotNull(textSource, "textSource");

			// Removes the old caret marker, then adds one at the current caret row if enabled.
			// Returns true when either step changed the data.
			var result = RemoveAllAnnotations(scrollAnnotationData);
			if (IsEnabled()) {
				AddCaretAnnotation(scrollAnnotationData, textSource);
				result = true;
			}

			return result;
		}
	}

	/// <summary>
	/// Error visual for code analysis errors, taking its option key and bounds from
	/// ErrorScrollBarBase.
	/// </summary>
	class CodeAnalysisErrorScrollBar : ErrorScrollBarBase {
		readonly AnnotationCategory markerKind = AnnotationCategory.CodeAnalysisError;

		public override AnnotationCategory GetMarkerKind() {
			return markerKind;
		}

		public override TextMarkerType MarkerType => TextMarkerType.CodeAnalysisError;

		protected override string GetColorKey() {
			return "CodeAnalysisError";
		}
	}

	/// <summary>
	/// Seals the option key and bounds, so every error-type visual shares the
	/// "ShowErrorsAndWarnings" switch and the minimum marker height.
	/// </summary>
	abstract class ErrorScrollBarBase : TextMarkerAnnotationProvider {
		readonly string ShowErrorsAndWarningsOption = "ShowErrorsAndWarnings";

		protected sealed override string GetOptionKey() {
			return ShowErrorsAndWarningsOption;
		}

		public sealed override void AdjustPositionInfo(ScrollAnnotationPositionInfo visual) {
			base.AdjustPositionInfo(visual);
			visual.Bounds = new Rectangle(visual.Bounds.X, visual.Bounds.Y, visual.Bounds.Width, Math.Max(GetMarkerWidth(), visual.Bounds.Height));
		}

		protected ErrorScrollBarBase() {
		}
	}
}
