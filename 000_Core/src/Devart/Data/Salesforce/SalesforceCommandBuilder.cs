using System.Data.Common;

namespace Devart.Data.Salesforce
{
  /// <summary>
  /// The Salesforce provider's command builder (the provider factory's CreateCommandBuilder): the
  /// INSERT, UPDATE and DELETE of an adapter's table, hooked to the adapter's RowUpdating.
  /// </summary>
  internal class SalesforceCommandBuilder : QuotedCommandBuilderBase
  {
    protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
    {
      SalesforceDataAdapter target = adapter as SalesforceDataAdapter;
      if (target == null)
        return;
      if (adapter == DataAdapter)
        target.RemoveRowUpdatingHandler(OnRowUpdating);
      else
        target.AddRowUpdatingHandler(OnRowUpdating);
    }

    private void OnRowUpdating(object sender, SalesforceRowUpdatingEventArgs e)
    {
      RowUpdatingHandler(e);
    }
  }
}
