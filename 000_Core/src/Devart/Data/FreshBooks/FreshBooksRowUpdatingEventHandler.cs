namespace Devart.Data.FreshBooks
{
  /// <summary>Handles FreshBooksDataAdapter's row updating event.</summary>
  internal delegate void FreshBooksRowUpdatingEventHandler(object sender, FreshBooksRowUpdatingEventArgs e);
}
