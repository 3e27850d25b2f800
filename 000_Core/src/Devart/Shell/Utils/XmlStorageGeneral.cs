using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Devart.Shell.Utils
{
  /// <summary>
  /// An object storage in an XML settings file (054's connection and category export; no file held it). Given a writer,
  /// it writes as it goes at the writer's place: a node is a Node element and a value a Value element, each with its
  /// name in a Name attribute (node names such as "0" or a GUID are no element names). Given a reader placed on the
  /// first child of a setting, it reads the sibling elements up to the setting's end element (left to the caller) and
  /// answers from them; values come back as text.
  /// </summary>
  public class XmlStorageGeneral : IObjectStorage
  {
    private const string NodeElement = "Node";
    private const string ValueElement = "Value";
    private const string NameAttribute = "Name";
    private readonly XmlWriter writer;
    private XElement current;

    public XmlStorageGeneral(XmlReader reader, XmlWriter writer)
    {
      this.writer = writer;
      current = new XElement(NodeElement);
      if (reader != null)
        while (reader.MoveToContent() == XmlNodeType.Element)
          current.Add(XNode.ReadFrom(reader));
    }

    public object this[string name]
    {
      get
      {
        XElement value = Child(ValueElement, name);
        return value != null ? value.Value : null;
      }
      set
      {
        string text = Convert.ToString(value, CultureInfo.InvariantCulture);
        if (writer != null)
        {
          writer.WriteStartElement(ValueElement);
          writer.WriteAttributeString(NameAttribute, name);
          writer.WriteString(text);
          writer.WriteEndElement();
          return;
        }
        XElement element = Child(ValueElement, name);
        if (element == null)
          current.Add(element = new XElement(ValueElement, new XAttribute(NameAttribute, name)));
        element.Value = text ?? string.Empty;
      }
    }

    public void OpenSubNode(string name, bool createNew)
    {
      if (writer != null)
      {
        writer.WriteStartElement(NodeElement);
        writer.WriteAttributeString(NameAttribute, name);
      }
      XElement child = Child(NodeElement, name);
      if (child == null || createNew)
      {
        if (child != null)
          child.Remove();
        current.Add(child = new XElement(NodeElement, new XAttribute(NameAttribute, name)));
      }
      current = child;
    }

    public void OpenSubNode(string name)
    {
      XElement child = Child(NodeElement, name);
      if (child == null)
        throw new KeyNotFoundException(name);
      if (writer != null)
      {
        writer.WriteStartElement(NodeElement);
        writer.WriteAttributeString(NameAttribute, name);
      }
      current = child;
    }

    public void CloseSubNode()
    {
      if (current.Parent == null)
        throw new InvalidOperationException("No sub node is open.");
      if (writer != null)
        writer.WriteEndElement();
      current = current.Parent;
    }

    public string[] GetChildrenNames()
    {
      return current.Elements().Select(e => (string)e.Attribute(NameAttribute)).Where(n => n != null).ToArray();
    }

    private XElement Child(string kind, string name)
    {
      return current.Elements(kind).FirstOrDefault(e => (string)e.Attribute(NameAttribute) == name);
    }
  }
}
