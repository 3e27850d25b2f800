namespace VelneNo.Editor
{
  /// <summary>
  /// A pop-up suggestion window (SuggestionForm, CompletionDropDown) as the pop-up tracker takes it
  /// (SuggestionPopupTracker.a registers the shown pop-up, b closes the others, c asks whether focus
  /// is within it). No member is called through it in the kept files.
  /// </summary>
  internal interface ISuggestionSource
  {
  }
}
