namespace Devart.SytaTor.LanguageService
{
  /// <summary>
  /// A kind of token set of the SQL grammar (the keywords expected at a place), as the parser's actions pass it to the
  /// code context collector and the syntax schema lists it (ISyntaxSchema.GetTokenSet). The grammar that defines the
  /// kinds is in no file, so none is named here.
  /// </summary>
  public enum TokenSetKind
  {
  }
}
