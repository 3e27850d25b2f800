using System.Data.Common;

namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// The ExactTarget provider's command builder (the provider factory's CreateCommandBuilder): the
  /// INSERT, UPDATE and DELETE of an adapter's table, hooked to the adapter's RowUpdating.
  /// </summary>
  internal class ExactTargetCommandBuilder : QuotedCommandBuilderBase
  {
    protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
    {
      ExactTargetDataAdapter target = adapter as ExactTargetDataAdapter;
      if (target == null)
        return;
      if (adapter == DataAdapter)
        target.RowUpdating -= OnRowUpdating;
      else
        target.RowUpdating += OnRowUpdating;
    }

    private void OnRowUpdating(object sender, RowUpdatingEventArgs e)
    {
      RowUpdatingHandler(e);
    }
  }
}
