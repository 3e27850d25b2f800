using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>A named line style of an edit (SyntaxEdit.LineStyles[i]): colours (text, back, outline pen), gutter image and options of the marked ranges that use it.</summary>
  internal interface IEditLineStyle
  {
    string Name { get; }

    Color ForeColor { get; set; }

    Color BackColor { get; set; }

    Color PenColor { get; set; }

    int ImageIndex { get; set; }

    LineStyleOptions Options { get; set; }
  }
}
