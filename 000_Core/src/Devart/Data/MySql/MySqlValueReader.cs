using System.Data;
using System.Text;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The making of a MySQL value converter (the rest of the class stands in 095's
  /// MySqlValueReader.cs, whose GetInstance calls this constructor): a value of the field type
  /// stands in the bytes as that type's wire form (MapDbType: numbers binary, little-endian;
  /// strings as text). The text protocol's rows are read through the String converter.
  /// </summary>
  internal partial class MySqlValueReader
  {
    private readonly bool signed;

    private MySqlValueReader(MySqlFieldType dataType, bool signed, Encoding stringEncoding)
      : base(MapDbType(dataType), stringEncoding)
    {
      _dataType = dataType;
      this.signed = signed;
    }

    /// <summary>An unsigned number of the given count of bytes, little-endian (the column definition's one-byte type and decimals).</summary>
    public int l(byte[] buffer, int offset, int length)
    {
      int value = 0;
      for (int i = 0; i < length; i++)
        value |= buffer[offset + i] << (8 * i);
      return value;
    }
  }
}
