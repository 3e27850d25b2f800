using System.Data.Common;

namespace Devart.Data.Marketo
{
  /// <summary>
  /// The Marketo data adapter that MarketoCommandBuilder is given (no file holds it): 080's DataAdapterBase over
  /// Marketo commands, which raises RowUpdating before each row is sent, where the command builder makes the row's command.
  /// </summary>
  internal class MarketoDataAdapter : DataAdapterBase
  {
    public event RowUpdatingListener RowUpdating;

    protected override void OnRowUpdating(RowUpdatingEventArgs value)
    {
      if (RowUpdating != null)
        RowUpdating(this, value);
    }
  }
}
