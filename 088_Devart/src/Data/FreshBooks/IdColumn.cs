namespace Devart.Data.FreshBooks {
  /// <summary>
  /// For internal use only.
  /// </summary>
  internal class IdColumn : RecordJsonExporter {
    /// <summary>
    /// For internal use only.
    /// </summary>
    public IdColumn(TableDefinition Table, RequestContext Context)
      : base(Table, Context) {

    }
  }
}
