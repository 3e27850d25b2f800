using System.Data.Common;

namespace Devart.Data.Marketo
{
  /// <summary>
  /// The handler of MarketoDataAdapter's RowUpdating event, through which MarketoCommandBuilder
  /// (SetRowUpdatingHandler) fills a row's generated command before it runs.
  /// </summary>
  internal delegate void RowUpdatingListener(object sender, RowUpdatingEventArgs e);
}
