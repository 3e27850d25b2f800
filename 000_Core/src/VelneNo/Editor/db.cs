namespace VelneNo.Editor
{
  /// <summary>
  /// Handles a window message a suggestion pop-up received (SuggestionForm.MessageReceived);
  /// a subscriber sets the arguments' Handled to take it.
  /// </summary>
  internal delegate void db(object sender, MessageEventArgs e);
}
