namespace VelneNo.Syntax
{
  /// <summary>
  /// The token list of a syntax node under the name its list class implements.
  /// </summary>
  public interface IXmlNodeCollection : TokenList2
  {
  }
}
