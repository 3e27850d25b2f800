using System.Data.Common;

namespace Devart.Data.BigQuery
{
  /// <summary>
  /// The BigQuery command builder that BigQueryProviderFactory.CreateCommandBuilder creates (no file holds it):
  /// 080's QuotedCommandBuilderBase, as the other cloud providers' builders are, listening to its adapter's
  /// RowUpdating.
  /// </summary>
  internal class BigQueryCommandBuilder : QuotedCommandBuilderBase
  {
    protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
    {
      if (adapter == DataAdapter)
        ((BigQueryDataAdapter)adapter).RowUpdating -= OnRowUpdating;
      else
        ((BigQueryDataAdapter)adapter).RowUpdating += OnRowUpdating;
    }

    private void OnRowUpdating(object sender, RowUpdatingEventArgs e)
    {
      RowUpdatingHandler(e);
    }
  }
}
