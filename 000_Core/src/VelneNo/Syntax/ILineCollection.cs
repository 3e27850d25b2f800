using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// The reserved-word lines of a scheme section (LineCollection implements it): each line is a word set (IFolder); a3u() is LineAt().
  /// </summary>
  internal interface ILineCollection : IList, ICollection, IEnumerable
  {
    IFolder AddLine();

    IFolder InsertLine(int index);

    int IndexOfLine(string value);

    IFolder LineAt(int index);

    IFolder a3u(int index);
  }
}
