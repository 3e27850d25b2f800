using System.Collections;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A connection's or command's number mappings (the type a NUMBER of a given precision is read as),
  /// which no file holds; written from its callers: LazyDataReader takes it from its connection or
  /// command and hands it on to the reader it opens, and reads no member of it.
  /// </summary>
  internal sealed class OracleNumberMappingCollection : CollectionBase
  {
  }
}
