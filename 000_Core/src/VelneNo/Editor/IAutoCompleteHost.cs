namespace VelneNo.Editor
{
  /// <summary>
  /// A completion list window (CompletionDropDown). Nothing calls through it; it only marks its implementer.
  /// </summary>
  internal interface IAutoCompleteHost
  {
  }
}
