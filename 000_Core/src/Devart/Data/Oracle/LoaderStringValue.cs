using System;
using System.Collections;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The direct-mode object value (an instance of a user-defined object type), which no file holds:
  /// written from its callers (ValueSerializer makes and fills it, the loaders take it, the data table and
  /// the property descriptors read and set its attributes by name). Its attributes' values are kept by
  /// attribute; an attribute not set reads as DBNull. The name is the loader's, the one its callers use.
  /// </summary>
  internal sealed class LoaderStringValue : IObjectValue, BindHandle
  {
    public static readonly LoaderStringValue Empty = new LoaderStringValue(null);

    private readonly OracleTypeInfo typeInfo;
    private readonly Hashtable values = new Hashtable();

    public LoaderStringValue(OracleTypeInfo typeInfo)
    {
      this.typeInfo = typeInfo;
    }

    /// <summary>A new value of the type of that name, as the connection's session knows it (an empty object parameter's).</summary>
    public LoaderStringValue(string typeName, OracleConnection connection)
      : this(OracleTypeInfo.a(typeName, connection.GetSession()))
    {
    }

    public OracleTypeInfo TypeInfo { get { return typeInfo; } }

    public OracleTypeInfo a() { return typeInfo; }

    /// <summary>True while no attribute holds a value.</summary>
    public bool IsNull
    {
      get
      {
        foreach (object value in values.Values)
          if (value != null && value != DBNull.Value)
            return false;
        return true;
      }
    }

    public ObjectAttributeCollection GetAttributes()
    {
      return typeInfo.GetAttributes();
    }

    private ObjectAttribute Find(string name)
    {
      ObjectAttribute attribute = typeInfo.GetAttributes().FindAttribute(name);
      if (attribute == null)
        throw new ArgumentException(string.Format("The type {0} has no attribute {1}.", typeInfo.GetFullName(), name));
      return attribute;
    }

    public object GetAttributeValue(ObjectAttribute attribute)
    {
      object value = values[attribute];
      return value ?? DBNull.Value;
    }

    public object GetAttributeValue(string name) { return GetAttributeValue(Find(name)); }
    public void SetAttributeValue(ObjectAttribute attribute, object value) { values[attribute] = value; }
    public void SetAttributeValue(string name, object value) { SetAttributeValue(Find(name), value); }
    public object GetValue(ObjectAttribute attribute) { return GetAttributeValue(attribute); }
    public void SetValue(string name, object value) { SetAttributeValue(name, value); }
    public object GetRawValue(ObjectAttribute attribute) { return values[attribute]; }
    public void SetRawValue(ObjectAttribute attribute, object value) { values[attribute] = value; }

    public object GetAt(ObjectAttribute attribute) { return GetAttributeValue(attribute); }
    public void SetAt(ObjectAttribute attribute, object value) { SetAttributeValue(attribute, value); }
    public object GetField(ObjectAttribute attribute) { return GetAttributeValue(attribute); }
    public void RemoveAt(ObjectAttribute attribute) { values.Remove(attribute); }
  }
}
