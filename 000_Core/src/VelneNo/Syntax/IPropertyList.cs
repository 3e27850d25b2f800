using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// The properties of an import block (PropertyCollection implements it).
  /// </summary>
  internal interface IPropertyList : IList, ICollection, IEnumerable
  {
    IPropertyEntry AddProperty();

    IPropertyEntry InsertProperty(int index);

    IPropertyEntry PropertyAt(int index);
  }
}
