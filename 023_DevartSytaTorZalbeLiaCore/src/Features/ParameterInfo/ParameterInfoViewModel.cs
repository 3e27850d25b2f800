/*
 * Parameter-info state for the UI: the candidate signatures, the bracket range, comma positions
 * and the highlighted parameter index, which is recomputed as the caret moves.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo
{
    public class ParameterInfoViewModel
    {
        public TextSpan BracesRange { get; set; }

        public IList<FunctionViewModel> Functions { get; set; }

        public int ParameterIndex { get; set; }

        public ParameterInfoUpdateViewModel UpdateInfo { get; set; }

        public bool IsParameterDefined { get; set; }

        public IList<Point> CommaLocations { get; set; }

        public IList<TextSpan> InnerCallStackItemRanges { get; set; }

        /// <summary>
        /// The model is valid when there is at least one function or the search was incomplete.
        /// UpdateInfo must be non-null for this check.
        /// </summary>
        public bool IsValid => Functions?.Count > 0 || UpdateInfo.IncompleteInfo.IsIncomplete;

        public virtual bool UpdateParameterByPosition(Point caretPosition)
        {
            // Returns false, leaving the index unchanged, when the caret is outside the bracket
            // range or inside a nested call's range. The code treats a Contains result of 0 as
            // inside.
            if (BracesRange.Contains(caretPosition) != 0 || InnerCallStackItemRanges?.Any(item => item.Contains(caretPosition) == 0) == true)
            {
                return false;
            }

            this.UpdateParameterIndex(caretPosition);
            return true;
        }

        private void UpdateParameterIndex(Point caretPosition)
        {
            if (this.CommaLocations?.Count() > 0)
            {
                // The index becomes the number of commas that lie before the caret. For example,
                // with commas at (10,0) and (20,0) and the caret at (15,0), the loop stops at 1; a
                // caret exactly on a comma stays on the earlier parameter.
                for (this.ParameterIndex = 0; this.ParameterIndex < this.CommaLocations.Count() &&
                                              !this.IsBeforePosition(this.CommaLocations[this.ParameterIndex], caretPosition);
                    this.ParameterIndex++)
                {
                }
            }
        }

        protected bool IsBeforePosition(Point point, Point caretPosition)
        {
            // True when the point is at or after the caret, comparing the line (Y) first and then
            // the column (X).
            return point.Y > caretPosition.Y || (point.Y == caretPosition.Y && point.X >= caretPosition.X);
        }
    }
}
