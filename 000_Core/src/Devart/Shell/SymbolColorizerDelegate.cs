namespace Devart.Shell
{
  /// <summary>
  /// Colours one character of an editor's text on behalf of its user (a compare view): given its
  /// line and column, it sets the marker type whose line style the character is painted with, or
  /// leaves it as it came (TextMarkerType.Identifier, the editor's own colour).
  /// </summary>
  public delegate void SymbolColorizerDelegate(int line, int column, ref TextMarkerType markerType);
}
