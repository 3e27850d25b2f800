// Stand-in for DevExpress.Utils.Serializing.Helpers: the property store of a layout (XtraPropertyInfo), the helpers
// that read an object's serializable properties into it and write them back, and the context that decides which
// properties a restore may touch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace DevExpress.Utils.Serializing.Helpers
{
  /// <summary>Converts simple values to and from their invariant text form.</summary>
  public class ObjectConverterImplementation
  {
    public virtual string ObjectToString(object value)
    {
      if (value == null)
        return null;
      if (value is string)
        return (string)value;
      TypeConverter converter = TypeDescriptor.GetConverter(value.GetType());
      return converter.ConvertToString(null, CultureInfo.InvariantCulture, value);
    }

    public virtual object StringToObject(string text, Type type)
    {
      if (text == null || type == typeof(string) || type == typeof(object))
        return text;
      if (type.IsEnum)
        return Enum.Parse(type, text);
      TypeConverter converter = TypeDescriptor.GetConverter(type);
      return converter.ConvertFromString(null, CultureInfo.InvariantCulture, text);
    }
  }

  /// <summary>One saved property: a simple value, or (IsKey) a collection or object whose parts are its children.</summary>
  public class XtraPropertyInfo
  {
    private readonly XtraPropertyInfoCollection childProperties = new XtraPropertyInfoCollection();
    private ObjectConverterImplementation converter = new ObjectConverterImplementation();

    public XtraPropertyInfo(string name, Type propertyType, object value, bool isKey)
    {
      Name = name;
      PropertyType = propertyType;
      Value = value;
      IsKey = isKey;
    }

    public XtraPropertyInfo(string name, Type propertyType, object value)
      : this(name, propertyType, value, false)
    {
    }

    public string Name { get; set; }

    public Type PropertyType { get; set; }

    public object Value { get; set; }

    public bool IsKey { get; set; }

    public XtraPropertyInfoCollection ChildProperties
    {
      get { return childProperties; }
    }

    public bool HasChildren
    {
      get { return childProperties.Count > 0; }
    }

    public void SetObjectConverterImpl(ObjectConverterImplementation converterImpl)
    {
      if (converterImpl != null)
        converter = converterImpl;
    }

    /// <summary>The saved value as an object of the given type (text values are converted).</summary>
    public object ValueToObject(Type type)
    {
      string text = Value as string;
      if (text != null && type != typeof(string))
        return converter.StringToObject(text, type);
      return Value;
    }

    public override string ToString()
    {
      return Name + "=" + Value;
    }
  }

  public class XtraPropertyInfoCollection : List<XtraPropertyInfo>
  {
    public XtraPropertyInfo this[string name]
    {
      get { return this.FirstOrDefault(p => p.Name == name); }
    }
  }

  /// <summary>Reads the serializable properties of an object into a property store.</summary>
  public class SerializeHelper
  {
    private readonly object rootObject;
    private readonly ObjectConverterImplementation converter = new ObjectConverterImplementation();

    public SerializeHelper(object rootObject)
    {
      this.rootObject = rootObject;
    }

    public SerializeHelper()
      : this(null)
    {
    }

    public object RootObject
    {
      get { return rootObject; }
    }

    public ObjectConverterImplementation ObjectConverterImpl
    {
      get { return converter; }
    }

    public virtual XtraPropertyInfoCollection SerializeObject(object obj)
    {
      XtraPropertyInfoCollection store = new XtraPropertyInfoCollection();
      SerializeProperties(store, obj);
      return store;
    }

    protected virtual void SerializeProperties(XtraPropertyInfoCollection store, object obj)
    {
      foreach (PropertyDescriptor property in SerializableProperties.Get(obj))
      {
        XtraSerializablePropertyAttribute attribute = SerializableProperties.GetAttribute(property);
        switch (attribute.Visibility)
        {
          case XtraSerializationVisibility.Collection:
          case XtraSerializationVisibility.SimpleCollection:
            SerializePropertyAsCollection(store, obj, property, attribute.Visibility == XtraSerializationVisibility.SimpleCollection);
            break;
          case XtraSerializationVisibility.Content:
            SerializePropertyAsContent(store, obj, property);
            break;
          default:
            SerializePropertyAsSimple(store, obj, property);
            break;
        }
      }
    }

    protected virtual void SerializePropertyAsSimple(XtraPropertyInfoCollection store, object obj, PropertyDescriptor property)
    {
      store.Add(CreateXtraPropertyInfo(property, property.GetValue(obj), false));
    }

    protected virtual void SerializePropertyAsContent(XtraPropertyInfoCollection store, object obj, PropertyDescriptor property)
    {
      object value = property.GetValue(obj);
      XtraPropertyInfo info = new XtraPropertyInfo(property.Name, property.PropertyType, value == null ? null : "content", true);
      if (value != null)
        SerializeProperties(info.ChildProperties, value);
      store.Add(info);
    }

    protected virtual void SerializePropertyAsCollection(XtraPropertyInfoCollection store, object obj, PropertyDescriptor property, bool simple)
    {
      IEnumerable items = property.GetValue(obj) as IEnumerable;
      List<object> list = items == null ? new List<object>() : items.Cast<object>().ToList();
      XtraPropertyInfo info = new XtraPropertyInfo(property.Name, property.PropertyType, list.Count, true);
      for (int i = 0; i < list.Count; i++)
      {
        string itemName = "Item" + (i + 1);
        if (simple || list[i] == null)
          info.ChildProperties.Add(new XtraPropertyInfo(itemName, list[i] == null ? typeof(object) : list[i].GetType(), converter.ObjectToString(list[i]), false));
        else
        {
          XtraPropertyInfo item = new XtraPropertyInfo(itemName, list[i].GetType(), "item", true);
          SerializeProperties(item.ChildProperties, list[i]);
          info.ChildProperties.Add(item);
        }
      }
      store.Add(info);
    }

    protected XtraPropertyInfo CreateXtraPropertyInfo(PropertyDescriptor property, object value, bool isKey)
    {
      return new XtraPropertyInfo(property.Name, property.PropertyType, isKey ? value : converter.ObjectToString(value), isKey);
    }
  }

  /// <summary>Writes a property store back into an object, asking its context which properties it may set.</summary>
  public class DeserializeHelper
  {
    private readonly object rootObject;
    private readonly bool useRootObject;
    private readonly ObjectConverterImplementation converter = new ObjectConverterImplementation();
    private SerializationContext context;

    public DeserializeHelper(object rootObject, bool useRootObject)
    {
      this.rootObject = rootObject;
      this.useRootObject = useRootObject;
    }

    public DeserializeHelper(object rootObject, bool useRootObject, object options)
      : this(rootObject, useRootObject)
    {
      Options = options;
    }

    public DeserializeHelper()
      : this(null, false)
    {
    }

    public object RootObject
    {
      get { return rootObject; }
    }

    public object Options { get; private set; }

    public ObjectConverterImplementation ObjectConverterImpl
    {
      get { return converter; }
    }

    public SerializationContext Context
    {
      get { return context ?? (context = CreateSerializationContext()); }
    }

    protected virtual SerializationContext CreateSerializationContext()
    {
      return new SerializationContext();
    }

    public void DeserializeObject(object obj, XtraPropertyInfoCollection store)
    {
      IXtraSerializable serializable = obj as IXtraSerializable;
      if (serializable != null)
        serializable.OnStartDeserializing();
      DeserializeProperties(obj, store);
      if (serializable != null)
        serializable.OnEndDeserializing(null);
    }

    protected virtual void DeserializeProperties(object obj, XtraPropertyInfoCollection store)
    {
      foreach (PropertyDescriptor property in SerializableProperties.Get(obj))
      {
        XtraPropertyInfo info = store[property.Name];
        if (info == null || !Context.CanDeserializeProperty(obj, property))
          continue;
        XtraSerializablePropertyAttribute attribute = SerializableProperties.GetAttribute(property);
        if (attribute.Visibility == XtraSerializationVisibility.Collection)
          DeserializeCollection(obj, property, info);
        else if (attribute.Visibility == XtraSerializationVisibility.Content)
        {
          object value = property.GetValue(obj);
          if (value != null)
            DeserializeProperties(value, info.ChildProperties);
        }
        else if (attribute.Visibility == XtraSerializationVisibility.SimpleCollection)
          DeserializeSimpleCollection(obj, property, info);
        else
          DeserializeSimple(obj, property, info);
      }
    }

    private void DeserializeSimple(object obj, PropertyDescriptor property, XtraPropertyInfo info)
    {
      if (Context.CustomDeserializeProperty(this, obj, property, info) || property.IsReadOnly)
        return;
      info.SetObjectConverterImpl(converter);
      object value = info.ValueToObject(property.PropertyType);
      if (value == null && property.PropertyType.IsValueType)
        return;
      property.SetValue(obj, value);
    }

    private void DeserializeSimpleCollection(object obj, PropertyDescriptor property, XtraPropertyInfo info)
    {
      IList list = property.GetValue(obj) as IList;
      if (list == null || list.IsReadOnly)
        return;
      Type itemType = typeof(object);
      Type listType = list.GetType();
      if (listType.IsGenericType)
        itemType = listType.GetGenericArguments()[0];
      list.Clear();
      foreach (XtraPropertyInfo item in info.ChildProperties)
      {
        item.SetObjectConverterImpl(converter);
        list.Add(item.ValueToObject(itemType));
      }
    }

    private void DeserializeCollection(object obj, PropertyDescriptor property, XtraPropertyInfo info)
    {
      IXtraSupportDeserializeCollectionItem owner = obj as IXtraSupportDeserializeCollectionItem;
      IList list = property.GetValue(obj) as IList;
      int index = 0;
      foreach (XtraPropertyInfo item in info.ChildProperties)
      {
        object target = null;
        if (owner != null)
          target = owner.FindCollectionItem(property.Name, item) ?? owner.CreateCollectionItem(property.Name, item);
        else if (list != null && index < list.Count)
          target = list[index];
        if (target != null && item.IsKey)
          DeserializeProperties(target, item.ChildProperties);
        index++;
      }
    }
  }

  /// <summary>Decides, property by property, what a restore may set, and may set a property itself.</summary>
  public class SerializationContext
  {
    protected internal virtual bool CanDeserializeProperty(object obj, PropertyDescriptor property)
    {
      return true;
    }

    /// <summary>Returns true when the property was set here; false lets the helper set it from the (possibly changed) info.</summary>
    protected internal virtual bool CustomDeserializeProperty(DeserializeHelper helper, object obj, PropertyDescriptor property, XtraPropertyInfo info)
    {
      return false;
    }
  }

  internal static class SerializableProperties
  {
    public static IEnumerable<PropertyDescriptor> Get(object obj)
    {
      if (obj == null)
        return Enumerable.Empty<PropertyDescriptor>();
      return TypeDescriptor.GetProperties(obj).Cast<PropertyDescriptor>()
        .Where(p => GetAttribute(p) != null && GetAttribute(p).Visibility != XtraSerializationVisibility.Hidden)
        .OrderBy(p => GetAttribute(p).Order);
    }

    public static XtraSerializablePropertyAttribute GetAttribute(PropertyDescriptor property)
    {
      return property.Attributes[typeof(XtraSerializablePropertyAttribute)] as XtraSerializablePropertyAttribute;
    }
  }
}
