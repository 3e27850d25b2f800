using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Devart.Shell
{
  /// <summary>
  /// An object storage in XML: built on a writer it writes each node as a Node element and each value as a Value
  /// element (both named by a Name attribute) as they come; built on a reader placed on the first element of the
  /// stored data it reads those elements up to the end of the reader.
  /// </summary>
  public class XmlStorage : IObjectStorage
  {
    private const string NodeTag = "Node";
    private const string ValueTag = "Value";
    private const string NameAttribute = "Name";

    private readonly XmlWriter writer;
    private readonly Stack<XElement> parents = new Stack<XElement>();
    private XElement current;

    public XmlStorage(XmlReader reader, XmlWriter writer)
    {
      this.writer = writer;
      current = new XElement(NodeTag);
      if (reader == null)
        return;
      if (reader.ReadState == ReadState.Initial)
        reader.Read();
      while (!reader.EOF)
      {
        if (reader.NodeType == XmlNodeType.Element)
          current.Add(XNode.ReadFrom(reader));
        else
          reader.Read();
      }
    }

    public object this[string name]
    {
      get
      {
        XElement value = Child(ValueTag, name);
        return value == null ? null : value.Value;
      }
      set
      {
        if (writer == null)
          throw new InvalidOperationException("The storage is read only.");
        if (value == null)
          return;
        writer.WriteStartElement(ValueTag);
        writer.WriteAttributeString(NameAttribute, name);
        writer.WriteString(Convert.ToString(value, CultureInfo.InvariantCulture));
        writer.WriteEndElement();
      }
    }

    public void OpenSubNode(string name, bool createNew)
    {
      if (writer != null)
      {
        writer.WriteStartElement(NodeTag);
        writer.WriteAttributeString(NameAttribute, name);
        parents.Push(current);
        return;
      }
      XElement child = Child(NodeTag, name);
      parents.Push(current);
      current = child == null || createNew ? new XElement(NodeTag) : child;
    }

    public void OpenSubNode(string name)
    {
      if (writer != null)
      {
        OpenSubNode(name, false);
        return;
      }
      XElement child = Child(NodeTag, name);
      if (child == null)
        throw new KeyNotFoundException(name);
      parents.Push(current);
      current = child;
    }

    public void CloseSubNode()
    {
      if (parents.Count == 0)
        throw new InvalidOperationException("No sub node is open.");
      current = parents.Pop();
      if (writer != null)
        writer.WriteEndElement();
    }

    public string[] GetChildrenNames()
    {
      return current.Elements().Select(element => (string) element.Attribute(NameAttribute)).Where(name => name != null).ToArray();
    }

    private XElement Child(string tag, string name)
    {
      return current.Elements(tag).FirstOrDefault(element => (string) element.Attribute(NameAttribute) == name);
    }
  }
}
