namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// The body of a line's delete (088 RestCommandFactory.SelectDelete): the parent's lines written back
  /// without the line that the row's id names.
  /// </summary>
  internal class DeleteRequestWriter : RecordJsonExporter
  {
    public DeleteRequestWriter(TableDefinition table, RequestContext context)
      : base(table, context)
    {
    }
  }
}
