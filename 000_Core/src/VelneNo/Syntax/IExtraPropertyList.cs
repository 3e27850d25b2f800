using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// The extra properties of an import block (ExtraPropertyCollection implements it).
  /// </summary>
  internal interface IExtraPropertyList : IList, ICollection, IEnumerable
  {
    IExtraPropertyEntry AddExtraProperty();

    IExtraPropertyEntry InsertExtraProperty(int index);

    IExtraPropertyEntry ExtraPropertyAt(int index);
  }
}
