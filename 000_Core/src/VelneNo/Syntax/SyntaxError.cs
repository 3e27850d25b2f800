using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Syntax
{
  /// <summary>
  /// The parsers' parse error: a TextToken at the error's start with the offending text, the
  /// message standing as its category (as XmlHighlighter adds its errors as TextTokens).
  /// </summary>
  internal class SyntaxError : TextToken, ParseError
  {
    public SyntaxError(Point start, string text, string message)
      : base(start, text, message)
    {
    }

    public CellRange bbe()
    {
      return this.GetSpan();
    }
  }
}
