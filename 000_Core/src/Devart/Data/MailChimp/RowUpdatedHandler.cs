using System.Data.Common;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// The handler of MailChimpDataAdapter's RowUpdated event (AddRowUpdatedHandler), raised after a
  /// row's command has run.
  /// </summary>
  internal delegate void RowUpdatedHandler(object sender, RowUpdatedEventArgs e);
}
