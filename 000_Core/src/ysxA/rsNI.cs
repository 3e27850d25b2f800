namespace ysxA
{
  /// <summary>
  /// What a positioned suggestion match is taken against (PositionedSuggestionMatch.Source, given to its
  /// constructor); its callers only hold it and read nothing from it.
  /// </summary>
  internal class rsNI
  {
  }
}
