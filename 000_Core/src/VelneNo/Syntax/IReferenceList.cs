using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// The assembly references of a snippet's data (ReferenceCollection implements it).
  /// </summary>
  internal interface IReferenceList : IList, ICollection, IEnumerable
  {
    IReference AddReference();

    IReference InsertReference(int index);

    IReference ReferenceAt(int index);
  }
}
