using System.Data;

namespace Devart.Data.Zoho
{
  /// <summary>
  /// The reader a ZohoCommand returns over its result records (API 1's paged reader of the same
  /// name is Devart.Data.Zoho.APIVersion1.ZohoDataReader).
  /// </summary>
  internal sealed class ZohoDataReader : ResultSetDataReaderBase
  {
    internal ZohoDataReader(ZohoCommand command, IDataRecordReader resultSet, CommandBehavior behavior)
      : base(command, resultSet, behavior)
    {
    }
  }
}
