using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The direct mode's ANYDATA value (written from its callers, the typed value serializer and the object
  /// converter): the type code of the value it holds, that value's object type when it has one, and the
  /// value's own image. An empty image stands for no data.
  /// </summary>
  internal class TypedValue : AnyDataValueBase
  {
    private readonly ConnectionContext2 session;
    private readonly int dataType;
    private readonly CachedStatement objectType;
    private readonly byte[] data;

    public TypedValue(ConnectionContext2 session, int dataType, CachedStatement objectType, byte[] data)
    {
      this.session = session;
      this.dataType = dataType;
      this.objectType = objectType;
      this.data = data;
    }

    public ConnectionContext2 GetSession()
    {
      return session;
    }

    public int GetDataType()
    {
      return dataType;
    }

    public CachedStatement GetObjectType()
    {
      return objectType;
    }

    public byte[] GetData()
    {
      return data ?? new byte[0];
    }
  }
}
