namespace VelneNo.Syntax
{
  /// <summary>
  /// Handler of a list's opening (ItemCollection.AddItemSelected, SuggestionForm.Opening).
  /// </summary>
  internal delegate void bz(object sender, b5 e);
}
