using System.Collections;

namespace VelneNo.Editor
{
  /// <summary>
  /// The styles of a list box's columns (SyntaxListBox.Styles): a list whose entries are read as
  /// IStyle. StyleList implements it.
  /// </summary>
  internal interface IStyleList : IList, ICollection, IEnumerable
  {
    IStyle GetStyle(int index);
  }
}
