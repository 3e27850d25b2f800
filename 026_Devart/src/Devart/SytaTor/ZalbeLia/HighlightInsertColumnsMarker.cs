/*
 * Defines a text marker that fills the given span with the supplied background color. Its
 * constructor turns border drawing off and background drawing on.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;

using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.TextEditor;

namespace Devart.SytaTor.ZalbeLia
{
  internal class HighlightInsertColumnsMarker : HighlightTextMarkerBase
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public HighlightInsertColumnsMarker(TextSpan span, Color backColor)
      : base("HighlightInsertColumnsMarker", span)

    {
      DrawBorder = false;
      DrawBackground = true;

      BackColor = backColor;

      BorderStyle = DashStyle.Dot;
    }
  }
}
