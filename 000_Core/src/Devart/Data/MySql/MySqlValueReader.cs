using System.Data;
using System.Text;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The making of a MySQL value converter (the rest of the class stands in 095's
  /// MySqlValueReader.cs, whose GetInstance calls this constructor): a column of the binary
  /// protocol (the Prepared field types) stands in the row as its type's binary form
  /// (MapDbType); any other column of a result stands there as text.
  /// </summary>
  internal partial class MySqlValueReader
  {
    private readonly bool signed;

    private MySqlValueReader(MySqlFieldType dataType, bool signed, Encoding stringEncoding)
      : base(IsBinaryProtocol(dataType) ? MapDbType(dataType) : DbType.AnsiString, stringEncoding)
    {
      _dataType = dataType;
      this.signed = signed;
    }

    private static bool IsBinaryProtocol(MySqlFieldType dataType)
    {
      return dataType == MySqlFieldType.PreparedDate || dataType == MySqlFieldType.PreparedDateTime
        || dataType == MySqlFieldType.PreparedTime || dataType == MySqlFieldType.PreparedTimeStamp;
    }
  }
}
