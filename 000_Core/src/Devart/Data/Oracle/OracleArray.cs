using System.Collections;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The direct-mode collection value (a VARRAY; OracleNestedTable derives from it for a nested table),
  /// which no file holds: written from its callers (the collection serializer fills it, the data table and
  /// the property descriptors make and read it). Its elements stand in order; MetaData is the collection's
  /// type.
  /// </summary>
  internal class OracleArray : ArrayList
  {
    public static readonly OracleArray Empty = new OracleArray(null);

    private readonly OracleTypeInfo metaData;

    public OracleArray(OracleTypeInfo metaData)
    {
      this.metaData = metaData;
    }

    public OracleTypeInfo MetaData { get { return metaData; } }

    /// <summary>A null collection: the data table's marker of a new row, which stands until a typed value is made.</summary>
    public bool IsNull
    {
      get { return this == Empty || this == OracleNestedTable.EmptyTable; }
    }

    /// <summary>An empty collection of the same kind and type.</summary>
    protected virtual OracleArray CreateEmptyCopy()
    {
      return new OracleArray(metaData);
    }
  }
}
