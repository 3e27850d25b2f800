namespace VelneNo.Syntax
{
  /// <summary>
  /// Handler of a list's item change or dismissal (ItemCollection.AddItemChanged,
  /// SuggestionForm.Dismissing).
  /// </summary>
  internal delegate void by(object sender, ValueChangedEventArgs e);
}
