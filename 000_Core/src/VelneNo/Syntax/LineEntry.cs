using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Syntax
{
  /// <summary>
  /// A mark a syntax node keeps (TextToken): text and category over a span whose start is
  /// GetStart()/GetPosition().
  /// </summary>
  public interface LineEntry
  {
    string GetText();

    void SetText(string value);

    string GetCategory();

    void SetCategory(string value);

    CellRange GetSpan();

    void SetSpan(CellRange value);

    Point GetStart();

    void SetStart(Point value);

    Point GetPosition();

    Size GetSize();

    void SetSize(Size value);
  }
}
