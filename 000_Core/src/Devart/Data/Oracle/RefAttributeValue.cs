using System;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// An object reference (REF) as an object's attribute holds it (written from its callers, the object
  /// image serializer and the type converter): the session's REF with its object type, or the reference's
  /// bytes given as hex text, which b makes into the connection's REF before the image is written.
  /// </summary>
  internal class RefAttributeValue
  {
    private LobHandle handle;
    private readonly OracleTypeInfo typeInfo;
    private readonly byte[] bytes;
    private OracleConnection connection;

    public RefAttributeValue(LobHandle handle, OracleTypeInfo typeInfo, OracleConnection connection)
    {
      this.handle = handle;
      this.typeInfo = typeInfo;
      this.connection = connection;
    }

    public RefAttributeValue(string text)
    {
      bytes = OracleBinaryValue.Parse(text).GetValue();
    }

    public OracleTypeInfo ObjectType
    {
      get { return typeInfo; }
    }

    /// <summary>The reference made the connection's: one given as bytes becomes the session's REF.</summary>
    internal void b(OracleConnection target)
    {
      if (handle == null)
      {
        ConnectionContext2 session = target.GetSession();
        if (session == null)
          throw new InvalidOperationException("The connection is not open.");
        handle = session.GetProvider().CreateLob(session, typeInfo, bytes);
      }
      connection = target;
    }

    /// <summary>The session's REF that the image holds.</summary>
    internal LobHandle g()
    {
      return handle;
    }

    public override string ToString()
    {
      RefDereferencer reference = handle as RefDereferencer;
      byte[] value = reference != null ? reference.GetRefBytes() : bytes;
      return value == null ? string.Empty : BitConverter.ToString(value).Replace("-", string.Empty);
    }
  }
}
