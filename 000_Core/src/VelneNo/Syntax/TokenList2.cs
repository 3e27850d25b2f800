using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// A syntax node's tokens (XmlItemList).
  /// </summary>
  public interface TokenList2 : IList
  {
    new XmlNode this[int index] { get; set; }
  }
}
