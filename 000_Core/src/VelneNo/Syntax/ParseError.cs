using VelneNo.Common;

namespace VelneNo.Syntax
{
  /// <summary>
  /// A parse error as a mark of the node it was found in (SyntaxNode2.AddError/a9t): its span is
  /// GetSpan()/bbe().
  /// </summary>
  public interface ParseError : LineEntry
  {
    CellRange bbe();
  }
}
