using System;
using System.Xml;

namespace Devart.SytaTor
{
  public static class XmlHelper
  {
    /// <summary>
    /// Reads the start (or, with endTag, the end) tag of the element of that name where the reader
    /// stands; throws XmlException where another node stands there.
    /// </summary>
    public static void CheckTag(XmlReader reader, string name, bool endTag)
    {
      reader.MoveToContent();
      if (endTag)
      {
        if (reader.NodeType != XmlNodeType.EndElement || reader.Name != name)
          throw new XmlException(string.Format("</{0}> expected, {1} '{2}' found.", name, reader.NodeType, reader.Name));
        reader.ReadEndElement();
      }
      else
      {
        if (!reader.IsStartElement(name))
          throw new XmlException(string.Format("<{0}> expected, {1} '{2}' found.", name, reader.NodeType, reader.Name));
        reader.ReadStartElement(name);
      }
    }
  }
}
