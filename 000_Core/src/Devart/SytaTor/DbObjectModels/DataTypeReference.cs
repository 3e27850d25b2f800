using System.Collections.Generic;

namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// A typed object's data type: the type's name and its size arguments (length, or precision and
  /// scale; -1 for max), with the reference to the type's object as its parent.
  /// </summary>
  public class DataTypeReference : DbObjectReference
  {
    public DataTypeReference(string name, IList<int> sizes)
      : base(DbObjectType.DataType, name, null, "DataType")
    {
      Sizes = sizes;
    }

    public IList<int> Sizes { get; private set; }
  }
}
