using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// A syntax node's marks (XmlAttributeList).
  /// </summary>
  public interface MarkList : IList
  {
    new LineEntry this[int index] { get; set; }
  }
}
