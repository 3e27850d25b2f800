/*
 * Turns on current-line highlighting with an empty highlight back color and decides which display
 * lines get the highlight: the display line where the caret's line starts and the one where the
 * next line starts. Nothing is highlighted without an owner, or when neither the current-line
 * option is set nor TempLine is set.
 */
using System.Drawing;
using VelneNo.Editor;

namespace Devart.SytaTor.TextComparer
{
    internal class CaretLineSeparator : LineSeparator
    {
        public CaretLineSeparator(ISyntaxEdit owner) : base(owner)
        {
            HighlightBackColor = Color.Empty;
            Options |= SeparatorOptions.HighlightCurrentLine;
        }

        public override bool NeedHighlightDisplayLine(int index)
        {
            if (base.Owner != null 
                && ((Options & SeparatorOptions.HighlightCurrentLine) != 0 || base.TempLine >= 0))
            {
                bool wordWrap = base.Owner.DisplayLines.WordWrap;
                // With word wrap one text line spans several display lines, so only the first
                // display line of the caret line and of the line below it qualify.
                if (wordWrap)
                {
                    int linePosition = base.Owner.DisplayLines.GetLinePosition(index);
                    if (linePosition == base.Owner.Position.Y)
                    {
                        // When HideHighlighting is set, the highlight shows only while the owner
                        // editor has focus.
                        return (index == 0 || 
                            base.Owner.DisplayLines.GetLinePosition(index - 1) != linePosition) 
                            && ((Options & SeparatorOptions.HideHighlighting) == 0 || base.Owner.Focused);
                    }

                    if (linePosition - 1 == base.Owner.Position.Y && (index == 0 
                        || base.Owner.DisplayLines.GetLinePosition(index - 1) != linePosition))
                    {
                        return (Options & SeparatorOptions.HideHighlighting) == 0 || base.Owner.Focused;
                    }
                }
                else
                {
                    // Without word wrap, TempLine replaces the caret position when it is set, and
                    // the display line of that point and the one after it are highlighted.
                    System.Drawing.Point point = base.Owner.DisplayLines.PointToDisplayPoint((base.TempLine >= 0) 
                        ? new System.Drawing.Point(0, base.TempLine) : base.Owner.Position);
                    if (point.Y == index || point.Y + 1 == index)
                    {
                        return (Options & SeparatorOptions.HideHighlighting) == 0 || base.Owner.Focused;
                    }
                }
            }

            return false;
        }
    }
}
