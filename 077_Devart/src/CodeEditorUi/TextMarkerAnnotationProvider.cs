/*
 * Mirrors text markers of a single MarkerType as scroll-bar annotations. Each annotation carries
 * its marker and sits at the row (Y) where the marker's span starts. ApplyMarkerAnnotations
 * rebuilds all annotations from a marker collection. The other methods add, move or remove one
 * annotation as individual markers change. Derived classes decide which marker type they track.
 */
using System;
using Devart.ComponentModel;
using Devart.Shell;
using DevExpress.XtraEditors.Annotations;

namespace CodeEditorUi
{
    internal abstract class TextMarkerAnnotationProvider : AnnotationColorBase
    {
        public abstract TextMarkerType MarkerType { get; }

        public void AddMarkerAnnotation(ScrollAnnotationData scrollAnnotationData, ITextMarker marker)
        {
            Argument.VerifyNotNull(marker, nameof(marker));

            // The row where the span starts serves as the annotation's line index, and the colour
            // is applied before the annotation is added.
            var annotation = CreateAnnotation(marker, marker.TextSpan.Start.Y);
            ApplyColor(annotation);

            AddAnnotation(scrollAnnotationData, annotation);
        }

        /// <summary>
        /// Finds the annotation by the marker's previous start row, takes it out of its kind's
        /// list, and re-adds it at the new row. For example, a marker moved from row 4 to row 9 is
        /// looked up at 4 and re-added at 9. The result is false when no annotation is at the old
        /// row.
        /// </summary>
        public bool UpdateMarkerAnnotation(ScrollAnnotationData scrollAnnotationData, TextMarkerChangedEventArgs args)
        {
            Argument.VerifyNotNull(scrollAnnotationData, nameof(scrollAnnotationData));
            Argument.VerifyNotNull(args, nameof(args));

            ScrollAnnotation annotation;
            int annotationIndex;
            if (TryFindAnnotation(scrollAnnotationData, args.PreviousTextSpan.Start.Y, out annotationIndex, out annotation))
            {
                // Removing the annotation before re-adding it keeps it from being listed twice.
                scrollAnnotationData.Data[annotation.Kind].RemoveAt(annotationIndex);

                annotation.Index = args.TextMarker.TextSpan.Start.Y;
                AddAnnotation(scrollAnnotationData, annotation);

                return true;
            }

            return false;
        }

        public bool ContainsMarkerAnnotation(ScrollAnnotationData scrollAnnotationData, ITextMarker marker)
        {
            Argument.VerifyNotNull(marker, nameof(marker));

            // Removal is looked up by the marker's current start row.
            return RemoveAnnotation(scrollAnnotationData, marker.TextSpan.Start.Y, marker);
        }

        public bool ApplyMarkerAnnotations(ScrollAnnotationData scrollAnnotationData,
            ITextMarkerCollection markers)
        {
            Argument.VerifyNotNull(scrollAnnotationData, nameof(scrollAnnotationData));
            Argument.VerifyNotNull(markers, nameof(markers));

            // The result is true if the removal reported a change or any marker was added. When
            // IsEnabled is false, the method only clears the existing annotations.
            var isChanged = RemoveAllAnnotations(scrollAnnotationData);

            if (IsEnabled())
            {
                foreach (var marker in markers)
                {
                    // Markers of other types are left to other providers.
                    if (marker.MarkerType == MarkerType)
                    {
                        AddMarkerAnnotation(scrollAnnotationData, marker);
                        isChanged = true;
                    }
                }
            }

            return isChanged;
        }
    }
}
