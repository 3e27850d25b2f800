using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// A syntax node's child nodes (XmlNodeList).
  /// </summary>
  public interface ElementList : IList
  {
    new HighlightRun this[int index] { get; set; }
  }
}
