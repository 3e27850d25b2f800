using System.Drawing;
using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// The gutter of an editor (Gutter) as its settings are read: widths, paddings, colours,
  /// images and line-number format, copied from one gutter to another (Gutter.CopyFrom) and read
  /// by the renderer and the printer.
  /// </summary>
  internal interface CaretMarkerStyle
  {
    int AnnotationWidth();

    Brush BackBrush();

    Pen BorderPen();

    int CurrentImageIndex();

    int FallbackImageIndex();

    Color FoldBackColor();

    Color FoldLineColor();

    int ImageLeftMargin();

    int ImageRightMargin();

    ImageList Images();

    int LeftPadding();

    int LineNumberStart();

    void LineNumberStart(int value);

    int LineNumberWidth();

    StringAlignment NumberAlignment();

    Color NumberBandColor();

    string NumberFormat();

    Color NumberTextColor();

    GutterOptions Options();

    int RightPadding();

    Color ShadowColor();

    bool ShowLineNumbers();
  }
}
