namespace VelneNo.Syntax
{
  /// <summary>
  /// The mark list of a syntax node under the name its list class implements.
  /// </summary>
  public interface IXmlElementCollection : MarkList
  {
  }
}
