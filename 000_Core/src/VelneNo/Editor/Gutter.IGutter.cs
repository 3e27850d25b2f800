using System.Drawing;
using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// 080's Gutter under SyntaxEdit's property API: each property is one of its get/set pairs.
  /// </summary>
  internal partial class Gutter : IGutter
  {
    GutterOptions IGutter.Options
    {
      get { return Options(); }
      set { Options(value); }
    }

    bool IGutter.Visible
    {
      get { return ShowLineNumbers(); }
      set { ShowLineNumbers(value); }
    }

    int IGutter.Width
    {
      get { return LineNumberWidth(); }
      set { LineNumberWidth(value); }
    }

    int IGutter.DisplayWidth
    {
      get { return GetTotalWidth(); }
    }

    Rectangle IGutter.Rect
    {
      get { return GetGutterBounds(); }
    }

    Color IGutter.LineNumbersForeColor
    {
      get { return NumberTextColor(); }
      set { NumberTextColor(value); }
    }

    Color IGutter.LineNumbersBackColor
    {
      get { return NumberBandColor(); }
      set { NumberBandColor(value); }
    }

    Color IGutter.PenColor
    {
      get { return BorderColor(); }
      set { BorderColor(value); }
    }

    Color IGutter.BrushColor
    {
      get { return BackColor(); }
      set { BackColor(value); }
    }

    /// <summary>Marks lines changed since the last save.</summary>
    Color IGutter.LineModificatorChangedColor
    {
      get { return LineNumberColor(); }
      set { LineNumberColor(value); }
    }

    /// <summary>Marks lines changed and saved.</summary>
    Color IGutter.LineModificatorSavedColor
    {
      get { return ActiveLineNumberColor(); }
      set { ActiveLineNumberColor(value); }
    }

    ImageList IGutter.Images
    {
      get { return Images(); }
      set { Images(value); }
    }

    /// <summary>The image a bookmark without its own image shows.</summary>
    int IGutter.BookMarkImageIndex
    {
      get { return FallbackImageIndex(); }
      set { FallbackImageIndex(value); }
    }

    bool IGutter.DrawLineBookmarks
    {
      get { return (Options() & GutterOptions.PaintBookMarks) != 0; }
      set { Options(value ? Options() | GutterOptions.PaintBookMarks : Options() & ~GutterOptions.PaintBookMarks); }
    }
  }
}
