namespace Devart.Data.FreshBooks
{
  /// <summary>Handles FreshBooksDataAdapter's row updated event.</summary>
  internal delegate void FreshBooksRowUpdatedEventHandler(object sender, FreshBooksRowUpdatedEventArgs e);
}
