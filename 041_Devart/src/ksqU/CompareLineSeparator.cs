/*
 * A line separator for compare editors that paints no highlight background but turns on
 * current-line highlighting. For each display line, it decides whether the separator applies,
 * based on the caret line or TempLine. When ShowOnFocusedEditorOnly is set, it applies only while
 * the owner editor has focus.
 */
using VelneNo.Editor;

namespace ksqU
{
  #region class CompareLineSeparator

  /// <summary>
  /// The CompareLineSeparator class.
  /// </summary>
  internal class CompareLineSeparator : LineSeparator
  {
    #region constructor

    public CompareLineSeparator(ISyntaxEdit edit)
      : base(edit)
    {
      this.HighlightBackColor = System.Drawing.Color.Empty;
      // Or-ing the flag keeps any options the base constructor already set.
      this.Options |= SeparatorOptions.HighlightCurrentLine;
    }

    #endregion constructor

    #region methods 

    public override bool NeedHighlightDisplayLine(int displayLine)
    {
      if (this.Owner != null)
      {
        // A TempLine of 0 or more enables the check even when HighlightCurrentLine is off.
        if ((this.Options & SeparatorOptions.HighlightCurrentLine) != 0 ||
            this.TempLine >= 0)
        {
          if (this.Owner.DisplayLines.WordWrap)
          {
            int displayPosLine = this.Owner.DisplayLines.GetLinePosition(displayLine);
            if (displayPosLine == this.Owner.Position.Y)
            {
              // Only the first display line of a wrapped text line qualifies. This holds here for
              // the caret line, and in the next branch for the line after it.
              return (displayLine == 0 || this.Owner.DisplayLines.GetLinePosition(displayLine - 1) != displayPosLine) &&
                     ((this.Options & SeparatorOptions.ShowOnFocusedEditorOnly) == 0 || this.Owner.Focused);
            }
            else if (displayPosLine - 1 == this.Owner.Position.Y &&
                     (displayLine == 0 || this.Owner.DisplayLines.GetLinePosition(displayLine - 1) != displayPosLine))
            {
              return (this.Options & SeparatorOptions.ShowOnFocusedEditorOnly) == 0 || this.Owner.Focused;
            }
          }
          else
          {
            // Without word wrap, a TempLine of 0 or more replaces the caret position. The display
            // line of that point and the one after it both qualify.
            var displayLinePoint = this.Owner.DisplayLines.PointToDisplayPoint(
              this.TempLine >= 0 ? new System.Drawing.Point(0, this.TempLine) : this.Owner.Position);
            if ((displayLinePoint.Y == displayLine ||
                 displayLinePoint.Y + 1 == displayLine))
            {
              return (this.Options & SeparatorOptions.ShowOnFocusedEditorOnly) == 0 || this.Owner.Focused;
            }
          }
        }
      }
      return false;
    }

    #endregion methods
  }

  #endregion class CompareLineSeparator
}
