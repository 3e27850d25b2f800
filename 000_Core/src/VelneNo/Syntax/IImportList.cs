using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// The imports of a snippet (ImportCollection implements it).
  /// </summary>
  internal interface IImportList : IList, ICollection, IEnumerable
  {
    IImport AddImport();

    IImport InsertImport(int index);

    IImport ImportAt(int index);
  }
}
