// Stand-in for the DevExpress.Utils.Serializing layout serializers: XtraSerializer and XmlXtraSerializer save the
// properties marked with XtraSerializablePropertyAttribute of an object (a dock manager, its panels) as XML and
// read them back, through the helpers of DevExpress.Utils.Serializing.Helpers.
using System;
using System.IO;
using System.Xml;
using DevExpress.Utils.Serializing.Helpers;

namespace DevExpress.Utils.Serializing
{
  public enum XtraSerializationVisibility
  {
    Hidden,
    Visible,
    Content,
    Collection,
    SimpleCollection
  }

  /// <summary>Marks a property that a layout serializer saves and restores.</summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class XtraSerializablePropertyAttribute : Attribute
  {
    public XtraSerializablePropertyAttribute()
      : this(XtraSerializationVisibility.Visible)
    {
    }

    public XtraSerializablePropertyAttribute(XtraSerializationVisibility visibility)
    {
      Visibility = visibility;
    }

    public XtraSerializablePropertyAttribute(XtraSerializationVisibility visibility, int order)
      : this(visibility)
    {
      Order = order;
    }

    public XtraSerializationVisibility Visibility { get; private set; }

    /// <summary>Properties with a lower order are restored first.</summary>
    public int Order { get; private set; }
  }

  /// <summary>An object whose collection items a deserializer asks for: found by the saved key, or made anew.</summary>
  public interface IXtraSupportDeserializeCollectionItem
  {
    object CreateCollectionItem(string propertyName, XtraPropertyInfo info);

    object FindCollectionItem(string propertyName, XtraPropertyInfo info);
  }

  /// <summary>An object told when its layout is restored.</summary>
  public interface IXtraSerializable
  {
    void OnStartDeserializing();

    void OnEndDeserializing(string restoredVersion);
  }

  public abstract class XtraSerializer
  {
    public bool SerializeObject(object obj, Stream stream, string appName)
    {
      XtraPropertyInfoCollection store = CreateSerializeHelper(obj, true).SerializeObject(obj);
      return SerializeCore(stream, store, appName);
    }

    public bool SerializeObject(object obj, string path, string appName)
    {
      using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
        return SerializeObject(obj, stream, appName);
    }

    public void DeserializeObject(object obj, Stream stream, string appName)
    {
      XtraPropertyInfoCollection store = DeserializeCore(stream, appName);
      if (store != null)
        CreateDeserializeHelper(obj, true).DeserializeObject(obj, store);
    }

    public void DeserializeObject(object obj, string path, string appName)
    {
      if (!File.Exists(path))
        return;
      using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
        DeserializeObject(obj, stream, appName);
    }

    protected virtual SerializeHelper CreateSerializeHelper(object rootObj, bool useRootObj)
    {
      return new SerializeHelper(rootObj);
    }

    protected virtual DeserializeHelper CreateDeserializeHelper(object rootObj, bool useRootObj)
    {
      return new DeserializeHelper(rootObj, useRootObj);
    }

    protected abstract bool SerializeCore(Stream stream, XtraPropertyInfoCollection store, string appName);

    protected abstract XtraPropertyInfoCollection DeserializeCore(Stream stream, string appName);
  }

  /// <summary>Writes the property tree as nested property elements under an XtraSerializer root.</summary>
  public class XmlXtraSerializer : XtraSerializer
  {
    private const string RootName = "XtraSerializer";
    private const string PropertyName = "property";

    protected override bool SerializeCore(Stream stream, XtraPropertyInfoCollection store, string appName)
    {
      XmlWriterSettings settings = new XmlWriterSettings();
      settings.Indent = true;
      settings.CloseOutput = false;
      // The shell puts this text inside its own layout file, where a second XML declaration is not allowed.
      settings.OmitXmlDeclaration = true;
      using (XmlWriter writer = XmlWriter.Create(stream, settings))
      {
        writer.WriteStartElement(RootName);
        writer.WriteAttributeString("version", "1.0");
        writer.WriteAttributeString("application", appName ?? string.Empty);
        WriteProperties(writer, store);
        writer.WriteEndElement();
      }
      return true;
    }

    private static void WriteProperties(XmlWriter writer, XtraPropertyInfoCollection store)
    {
      foreach (XtraPropertyInfo info in store)
      {
        writer.WriteStartElement(PropertyName);
        writer.WriteAttributeString("name", info.Name);
        if (info.IsKey)
        {
          writer.WriteAttributeString("iskey", "true");
          writer.WriteAttributeString("value", info.Value == null ? string.Empty : info.Value.ToString());
          WriteProperties(writer, info.ChildProperties);
        }
        else if (info.Value == null)
          writer.WriteAttributeString("isnull", "true");
        else
          writer.WriteString(info.Value.ToString());
        writer.WriteEndElement();
      }
    }

    protected override XtraPropertyInfoCollection DeserializeCore(Stream stream, string appName)
    {
      XmlDocument document = new XmlDocument();
      document.Load(stream);
      XmlElement root = document.DocumentElement;
      if (root == null || root.Name != RootName)
        return null;
      string application = root.GetAttribute("application");
      if (!string.IsNullOrEmpty(appName) && !string.IsNullOrEmpty(application) && application != appName)
        return null;
      return ReadProperties(root);
    }

    private static XtraPropertyInfoCollection ReadProperties(XmlElement parent)
    {
      XtraPropertyInfoCollection store = new XtraPropertyInfoCollection();
      foreach (XmlNode node in parent.ChildNodes)
      {
        XmlElement element = node as XmlElement;
        if (element == null || element.Name != PropertyName)
          continue;
        string name = element.GetAttribute("name");
        if (element.GetAttribute("iskey") == "true")
        {
          XtraPropertyInfo info = new XtraPropertyInfo(name, typeof(object), element.GetAttribute("value"), true);
          info.ChildProperties.AddRange(ReadProperties(element));
          store.Add(info);
        }
        else
        {
          object value = element.GetAttribute("isnull") == "true" ? null : element.InnerText;
          store.Add(new XtraPropertyInfo(name, typeof(string), value, false));
        }
      }
      return store;
    }
  }
}
