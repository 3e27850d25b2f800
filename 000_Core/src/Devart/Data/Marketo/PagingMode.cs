namespace Devart.Data.Marketo
{
  /// <summary>
  /// How a table's reads are paged (094's LimitMode a-d). None: one page, no size sent.
  /// OffsetPaging: maxReturn and offset, an SQL OFFSET goes to the service (the asset lists).
  /// PagePaging: maxReturn and offset, the OFFSET is applied locally (the two folder tables,
  /// read as a tree with maxDepth). BatchSize: batchSize and nextPageToken.
  /// </summary>
  internal enum PagingMode
  {
    None,
    OffsetPaging,
    PagePaging,
    BatchSize
  }
}
