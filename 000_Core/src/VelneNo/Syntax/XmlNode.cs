namespace VelneNo.Syntax
{
  /// <summary>
  /// A token as the node lists see it (XmlItemList's items, XmlNodeEntry's base).
  /// </summary>
  public interface XmlNode : NodeAnnotation
  {
  }
}
