using System.Data.Common;

namespace Devart.Data.BigQuery
{
  /// <summary>
  /// The BigQuery data adapter that BigQueryProviderFactory.CreateDataAdapter creates (no file holds it): 080's
  /// DataAdapterBase, whose select, insert, update and delete commands are the BigQuery commands it is given, and
  /// which raises RowUpdating before each row is sent, where BigQueryCommandBuilder makes the row's command.
  /// </summary>
  internal class BigQueryDataAdapter : DataAdapterBase
  {
    public event System.EventHandler<RowUpdatingEventArgs> RowUpdating;

    protected override void OnRowUpdating(RowUpdatingEventArgs value)
    {
      if (RowUpdating != null)
        RowUpdating(this, value);
    }
  }
}
