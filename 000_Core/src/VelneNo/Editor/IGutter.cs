using System.Drawing;
using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// The gutter as SyntaxEdit's property API shows it (077: edit.Gutter.Options, .Visible,
  /// .Rect, colours); 080's Gutter implements it over its get/set method pairs.
  /// </summary>
  internal interface IGutter
  {
    GutterOptions Options { get; set; }

    /// <summary>Whether the gutter's image column is shown.</summary>
    bool Visible { get; set; }

    /// <summary>Width of the image column.</summary>
    int Width { get; set; }

    /// <summary>Width the gutter takes on screen (all its columns).</summary>
    int DisplayWidth { get; }

    /// <summary>The gutter's client rectangle.</summary>
    Rectangle Rect { get; }

    Color LineNumbersForeColor { get; set; }

    Color LineNumbersBackColor { get; set; }

    Color PenColor { get; set; }

    Color BrushColor { get; set; }

    Color LineModificatorChangedColor { get; set; }

    Color LineModificatorSavedColor { get; set; }

    ImageList Images { get; set; }

    int BookMarkImageIndex { get; set; }

    bool DrawLineBookmarks { get; set; }
  }
}
