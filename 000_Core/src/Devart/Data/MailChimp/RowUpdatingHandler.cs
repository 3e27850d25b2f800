using System.Data.Common;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// The handler of MailChimpDataAdapter's RowUpdating event (AddRowUpdatingHandler), through which
  /// MailChimpCommandBuilder fills a row's generated command before it runs.
  /// </summary>
  internal delegate void RowUpdatingHandler(object sender, RowUpdatingEventArgs e);
}
