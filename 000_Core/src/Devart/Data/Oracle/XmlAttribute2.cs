using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The base of 097's user-defined-type wrapper (OracleRecordWrapper in Data.cs), which no file holds;
  /// written from the wrapper: it holds the wrapped value (a direct-mode object value made for the type,
  /// or a value handed in) and its type, and reads and writes items by position or by
  /// name through the wrapper's four steps. A wrapper made from a type's name looks the type up on the
  /// open connection's session; an attribute's value is handed out with a nested object wrapped, and a
  /// value set is kept in the attribute's CLR type.
  /// </summary>
  internal abstract class XmlAttribute2
  {
    private readonly object inner;
    private readonly OracleTypeInfo typeInfo;
    private readonly OracleConnection connection;

    /// <summary>A wrapper of a type named as "SCHEMA.TYPE" (or the user's TYPE), looked up on the open connection's session.</summary>
    protected XmlAttribute2(string typeName, OracleConnection connection)
      : this(OracleTypeInfo.a(typeName, SessionOf(connection)), connection)
    {
    }

    protected XmlAttribute2(OracleTypeInfo typeInfo, OracleConnection connection)
    {
      this.typeInfo = typeInfo;
      this.connection = connection;
      inner = new LoaderStringValue(typeInfo);
    }

    protected XmlAttribute2(BindHandle source, OracleConnection connection, bool ownsSource)
    {
      inner = source;
      this.connection = connection;
      LoaderStringValue value = source as LoaderStringValue;
      typeInfo = value != null ? value.TypeInfo : null;
    }

    public object this[int index]
    {
      get { return GetItemAt(index); }
      set { SetItemAt(value, index); }
    }

    public object this[string name]
    {
      get { return GetItemByName(name); }
      set { SetItemByName(value, name); }
    }

    protected object GetInnerValue()
    {
      return inner;
    }

    public OracleTypeInfo GetObjectType()
    {
      return typeInfo;
    }

    private static ConnectionContext2 SessionOf(OracleConnection connection)
    {
      ConnectionContext2 session = connection != null ? connection.GetSession() : null;
      if (session == null)
        throw new InvalidOperationException("The connection is not open.");
      return session;
    }

    /// <summary>An attribute's value as the wrapper gives it: a nested object value wrapped on the same connection.</summary>
    protected object ConvertValue(object value, ObjectAttribute attribute)
    {
      IObjectValue nested = value as IObjectValue;
      if (nested != null && !(value is XmlAttribute2))
        return new OracleRecordWrapper(nested, connection, false);
      return value;
    }

    /// <summary>A value set on an attribute as the record keeps it: a wrapper's own value, a plain value in the attribute's CLR type.</summary>
    protected object ConvertValue(object value, Type attributeType)
    {
      OracleRecordWrapper wrapper = value as OracleRecordWrapper;
      if (wrapper != null)
        return wrapper.AsRecord();
      if (value is IConvertible && attributeType != null && attributeType != typeof(object) && !attributeType.IsInstanceOfType(value)
          && typeof(IConvertible).IsAssignableFrom(attributeType))
        return Convert.ChangeType(value, attributeType, System.Globalization.CultureInfo.InvariantCulture);
      return value;
    }

    protected abstract object GetItemAt(int index);

    protected abstract void SetItemAt(object value, int index);

    protected abstract object GetItemByName(string name);

    protected abstract void SetItemByName(object value, string name);
  }
}
