using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The provider of the direct mode (the wire protocol, no client library), which no file holds: the one
  /// OracleProviderBase that makes OracleSession (the OCI mode's is not written, see OciCommand); written
  /// from the base's slots and the direct-mode classes that fill them (the statement, the large-object
  /// locator, the object value, the XML value, the REF). OracleConnection opens its session through it.
  /// In Unicode the session speaks UTF-16 (charset 1000); else the system's charset (SystemCharsetResolver).
  /// The direct mode has no ANYDATA value, and nothing calls the slots that have no direct-mode class
  /// (PrepareCommand), nor asks the buffer size of a scalar.
  /// </summary>
  internal sealed class DirectProvider : OracleProviderBase
  {
    public DirectProvider(bool unicode)
      : base(unicode)
    {
    }

    public override void Disconnect()
    {
    }

    public override ConnectionContext2 CreateSession()
    {
      return new OracleSession(this);
    }

    public override IOciStatement CreateReader(ConnectionContext2 env, bool bCopy)
    {
      return new OracleStatement(env);
    }

    public override ConvertedValue CreateCommand(ConnectionContext2 env, LobCreateMode mode, bool createV8)
    {
      return new OracleLobLocator(env, mode, createV8);
    }

    public override ConvertedValue PrepareCommand(ConnectionContext2 env)
    {
      throw new NotSupportedException();
    }

    public override BindHandle CreateBinding(ConnectionContext2 env, OracleTypeInfo typeInfo)
    {
      return new LoaderStringValue(typeInfo);
    }

    public override OracleXmlValue CreateTransaction(ConnectionContext2 env, string name)
    {
      return new OracleXmlValue(name, (OracleSession)env);
    }

    public override AnyDataValueBase CreateParameter(ConnectionContext2 env, OracleDbType xType, object pData, OracleConnection value)
    {
      throw new NotSupportedException();
    }

    public override LobHandle CreateLob(ConnectionContext2 env, OracleTypeInfo typeInfo, byte[] objNativeHandle)
    {
      return new RefDereferencer(objNativeHandle, typeInfo, (OracleSession)env);
    }

    /// <summary>
    /// A large object's, REF's, object's or XML value's slot in a bind buffer: it lies in the statement's
    /// value table and its slot holds 4 bytes (as OracleLobLocator's and RefDereferencer's binds have it).
    /// </summary>
    public override int ComputeBufferSize(int type)
    {
      switch (type)
      {
        case 108:
        case 111:
        case 112:
        case 113:
        case 114:
          return 4;
        default:
          throw new NotSupportedException();
      }
    }

    public override int GetMaxCharacterSize()
    {
      return NetProtocol.GetMaxCharBytes(GetDefaultEncoding());
    }

    public override bool IsUnicodeSupported()
    {
      return UsesUnicode();
    }
  }
}
