namespace VelneNo.Syntax
{
  /// <summary>
  /// Handler of a list's opening (ItemCollection.AddItemSelected, SuggestionForm.Opening).
  /// </summary>
  internal delegate void ListOpeningEventHandler(object sender, ListOpeningEventArgs e);
}
