namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// One column of a result's row description, or one parameter of a statement's parameter
  /// description, as the protocol handler reads it from the server (name, table and column, type
  /// OID, size and modifier, format code, and the provider's data type mapped from the OID).
  /// </summary>
  internal class ColumnDescriptor
  {
    public string Name;
    public int TableOid;
    public int ColumnIndex;
    public int TypeOid;
    public int TypeSize;
    public int TypeModifier;
    public short FormatCode;
    public int DataType;

    /// <summary>The type OID of a parameter (the command reads a parameter's type under this name).</summary>
    public int Oid
    {
      get { return TypeOid; }
      set { TypeOid = value; }
    }
  }
}
