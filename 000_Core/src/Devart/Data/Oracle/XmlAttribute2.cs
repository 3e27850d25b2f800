namespace Devart.Data.Oracle
{
  /// <summary>
  /// The base of 097's user-defined-type wrapper (OracleRecordWrapper in Data.cs), which no file holds;
  /// written from the wrapper: it holds the wrapped value (a direct-mode object value made for the type,
  /// or a value handed in) and its type, and reads and writes items by position or by
  /// name through the wrapper's four steps. A wrapper made from a type's name needs the connection's
  /// session to look the type up, which is not built (OracleConnection opens no session yet).
  /// </summary>
  internal abstract class XmlAttribute2
  {
    private readonly object inner;
    private readonly OracleTypeInfo typeInfo;

    protected XmlAttribute2(OracleTypeInfo typeInfo, OracleConnection connection)
    {
      this.typeInfo = typeInfo;
      inner = new LoaderStringValue(typeInfo);
    }

    protected XmlAttribute2(BindHandle source, OracleConnection connection, bool ownsSource)
    {
      inner = source;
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

    protected abstract object GetItemAt(int index);

    protected abstract void SetItemAt(object value, int index);

    protected abstract object GetItemByName(string name);

    protected abstract void SetItemByName(object value, string name);
  }
}
