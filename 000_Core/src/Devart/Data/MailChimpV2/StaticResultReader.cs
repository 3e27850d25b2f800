namespace Devart.Data.MailChimpV2
{
  /// <summary>
  /// Reads the rows of a StaticRowWriter with the command's parameters filled in, under the given
  /// columns: the values an insert or update returns, and the rows that drive a chained request.
  /// IsLoaded moves to the first row.
  /// </summary>
  internal sealed class StaticResultReader : JsonDataReader
  {
    private StaticRowWriter source;
    private IParameterCollection context;

    internal StaticResultReader(StaticRowWriter source, ColumnInfoCollection fields, IParameterCollection context)
      : base(fields, 0)
    {
      this.source = source;
      this.context = context;
      hasMorePages = true;
    }

    internal bool IsLoaded()
    {
      return NextResult();
    }

    protected override bool LoadNextPage()
    {
      _rows = source.GetRows(context);
      rowCount = _rows.Count;
      position = -1;
      hasMorePages = false;
      return rowCount > 0;
    }
  }
}
