namespace VelneNo.Syntax
{
  /// <summary>
  /// The child-node list of a syntax node under the name its list class implements.
  /// </summary>
  public interface IXmlNodeContainerCollection : ElementList
  {
  }
}
