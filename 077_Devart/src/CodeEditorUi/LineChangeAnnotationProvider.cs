/*
 * Keeps scroll-bar annotations in step with per-line change records, either by rebuilding them all
 * from a list or by handling single-line add, recolour, remove and shift events. The list position
 * of each record is used as its line index. ApplyVisualStyle reads two colours from the visual
 * style service and caches them in fields, and SetAnnotationColor picks one of them from the
 * record's state. Colouring an annotation before the first ApplyVisualStyle therefore gives it
 * default(Color). Ownership of an annotation is tested by reference against this instance, so
 * several providers can share one ScrollAnnotationData.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.ComponentModel;
using Devart.Shell;
using Devart.Shell.Common;
using DevExpress.XtraEditors.Annotations;

namespace CodeEditorUi
{
    internal class LineChangeAnnotationProvider : ScrollAnnotationVisual
    {
        /// <summary>
        /// Category returned by GetMarkerKind.
        /// </summary>
        private readonly AnnotationCategory annotationId = AnnotationCategory.ShowChanges;
        /// <summary>
        /// Key returned by GetOptionKey.
        /// </summary>
        private readonly string regionKeyText = "ShowChanges";

        /// <summary>
        /// Cached by ApplyVisualStyle; both stay default(Color) until it runs.
        /// </summary>
        private Color lineChangeColor;
        private Color conflictChangeColor;

        public override AnnotationCategory GetMarkerKind()
        {
            return annotationId;
        }

        protected override string GetOptionKey()
        {
            return regionKeyText;
        }

        /// <summary>
        /// The colours are read before the loop so that visible annotations are recoloured with the
        /// new style rather than the old one.
        /// </summary>
        public override void ApplyVisualStyle(ScrollAnnotationData data, IVisualStyleService visualStyleService)
        {
            base.ApplyVisualStyle(data, visualStyleService);

            conflictChangeColor = visualStyleService.GetColor(SkinColors.ConflictText);
            lineChangeColor = visualStyleService.GetColor(SkinColors.InformationText);

            foreach (ScrollAnnotation annotation in GetVisibleAnnotations(data))
            {
                SetAnnotationColor(annotation);
            }
        }

        public bool ApplyLineChanges(ScrollAnnotationData scrollAnnotationData, IReadOnlyList<RetryCounter> lineChanges)
        {
            Argument.VerifyNotNull(scrollAnnotationData, nameof(scrollAnnotationData));
            Argument.VerifyNotNull(lineChanges, nameof(lineChanges));

            var isFilled = RemoveAllAnnotations(scrollAnnotationData);
            if (IsEnabled())
            {
                for (int i = 0; i < lineChanges.Count; ++i)
                {
                    var lineChange = lineChanges[i];
                    // Records in the None state are skipped, because AddLineChangeAnnotation
                    // throws for them.
                    if (lineChange.GetState() != SlotState.None)
                    {
                        AddLineChangeAnnotation(scrollAnnotationData, lineChange, i);
                        isFilled = true;
                    }
                }
            }

            return isFilled;
        }

        /// <summary>
        /// There is no IsEnabled check here, and the null check on annotationData is left to
        /// AddLineChangeAnnotation.
        /// </summary>
        internal void HandleLineChanged(ScrollAnnotationData annotationData, LineChangesEventArgs<RetryCounter> args)
        {
            Argument.VerifyNotNull(args, nameof(args));

            AddLineChangeAnnotation(annotationData, args.LineChange, args.LineNumber);
        }

        internal void AddLineChangeAnnotation(ScrollAnnotationData scrollAnnotationData, RetryCounter lineChange, int lineIndex)
        {
            Argument.VerifyNotNull(scrollAnnotationData, nameof(scrollAnnotationData));
            Argument.VerifyNotNull(lineChange, nameof(lineChange));

            // Only Changed and ChangeConflict produce an annotation. Any other state throws, so
            // callers must filter out None first.
            switch (lineChange.GetState())
            {
                case SlotState.Changed:
                case SlotState.ChangeConflict:
                {
                    // The colour is set before the annotation is added, so it never appears
                    // uncoloured.
                    var annotation = CreateAnnotation(lineChange, lineIndex);
                    SetAnnotationColor(annotation);
                    AddAnnotation(scrollAnnotationData, annotation);
                    return;
                }

                default:
                    throw new InvalidOperationException(string.Format("Line change notification about '{0}' must not be raised.", lineChange.GetState()));
            }
        }

        /// <summary>
        /// Recolours the annotation found at the event's line, if there is one. It returns false
        /// whether or not an annotation was found.
        /// </summary>
        internal bool RefreshLineChangeAnnotation(ScrollAnnotationData scrollAnnotationData, LineChangesEventArgs<RetryCounter> args)
        {
            Argument.VerifyNotNull(scrollAnnotationData, nameof(scrollAnnotationData));
            Argument.VerifyNotNull(args, nameof(args));

            ScrollAnnotation annotation;
            int annotationIndex;
            if (TryFindAnnotation(scrollAnnotationData, args.LineNumber, out annotationIndex, out annotation))
            {
                SetAnnotationColor(annotation);
            }

            return false;
        }

        /// <summary>
        /// Passes the event's line number and change to RemoveAnnotation and returns its result.
        /// </summary>
        internal bool ContainsLineChange(ScrollAnnotationData scrollAnnotationData, LineChangesEventArgs<RetryCounter> args)
        {
            Argument.VerifyNotNull(args, nameof(args));

            return RemoveAnnotation(scrollAnnotationData, args.LineNumber, args.LineChange);
        }

        /// <summary>
        /// Moves each annotation owned by this instance at or after args.LineNumber by args.Shift.
        /// For example, with LineNumber 10 and Shift -2, an annotation at 12 moves to 10 and one at
        /// 9 stays.
        /// </summary>
        internal bool ShiftAnnotations(ScrollAnnotationData scrollAnnotationData, LineChangesShiftEventArg args)
        {
            #region Contract

            Argument.VerifyNotNull(args, nameof(args));

            #endregion

            return ProcessAnnotations(scrollAnnotationData,
                processCandidate => processCandidate.IsDescriptionOf(this) && processCandidate.Index >= args.LineNumber,
                processingAnnotation => processingAnnotation.Index += args.Shift);
        }

        internal bool ResetAnnotationColors(ScrollAnnotationData scrollAnnotationData)
        {
            // Every owned annotation gets the colour that matches the state of its line change.
            return ProcessAnnotations(scrollAnnotationData, processCandidate => processCandidate.IsDescriptionOf(this),
                processingAnnotation => SetAnnotationColor(processingAnnotation));
        }

        /// <summary>
        /// Casts the annotation's Data to RetryCounter, so it throws InvalidCastException for any
        /// other data. States it has no colour for are logged and leave the colour unchanged.
        /// </summary>
        private void SetAnnotationColor(ScrollAnnotation annotation)
        {
            Argument.VerifyNotNull(annotation, nameof(annotation));

            var lineChange = (RetryCounter)annotation.Data;
            switch (lineChange.GetState())
            {
                case SlotState.ChangeConflict:
                    annotation.Color = conflictChangeColor;
                    break;

                case SlotState.Changed:
                    annotation.Color = lineChangeColor;
                    break;

                default:
                    Tracer.WriteErrorLine(string.Format("LineChange annotation color is not defined for {0}.", lineChange.GetState()));
                    break;
            }
        }
    }
}
