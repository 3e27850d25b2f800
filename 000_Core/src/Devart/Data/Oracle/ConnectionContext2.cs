using System;
using System.Collections;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The session base of the Oracle provider, which no file holds; written from its one subclass
  /// OracleSession (its overrides, base(provider), base.Open, base.Close, base.GetStatement) and its
  /// callers (OracleCommandBase: GetProvider; a type's statement, made once a type and kept, is also
  /// LookupType (Data) and a (ValueSerializer)).
  /// </summary>
  internal abstract class ConnectionContext2
  {
    private readonly OracleProviderBase provider;
    private LoginInfo loginInfo;
    private ConnectionContext2 parent;
    private readonly Hashtable statements = new Hashtable();

    protected ConnectionContext2(OracleProviderBase provider)
    {
      this.provider = provider;
    }

    public OracleProviderBase GetProvider()
    {
      return provider;
    }

    public LoginInfo LoginInfo
    {
      get { return loginInfo; }
    }

    /// <summary>The session's attributes from the logon's last round (AuthRequestBase.SessionAttributes).</summary>
    public System.Collections.Generic.IDictionary<string, string> SessionAttributes { get; protected set; }

    public ConnectionContext2 Parent
    {
      get { return parent; }
    }

    public virtual void Open(LoginInfo loginInfo, ConnectionContext2 context)
    {
      this.loginInfo = loginInfo;
      this.parent = context;
    }

    public virtual void Close()
    {
    }

    public abstract void Commit();

    public abstract void Rollback();

    public abstract void Cancel();

    public abstract void ChangePassword(LoginInfo loginInfo, string newPassword);

    public abstract ColumnInfo2[] DescribeObject(string name, int overload, OracleConnection connection);

    public abstract DataReaderBase CreateReader(int kind, int bufferSize, Type dataType, OracleTypeInfo typeInfo);

    /// <summary>A value reader with no type of its own (TypeShapeLoader's calls).</summary>
    public DataReaderBase CreateReader(int kind, int bufferSize, Type dataType)
    {
      return CreateReader(kind, bufferSize, dataType, null);
    }

    /// <summary>A value reader of the default buffer in the given charset form (an attribute's).</summary>
    public DataReaderBase CreateConverter(int kind, int charsetForm, OracleTypeInfo typeInfo)
    {
      DataReaderBase reader = CreateReader(kind, 0, null, typeInfo);
      reader.CharsetForm = charsetForm;
      return reader;
    }

    /// <summary>A value reader for a call's own buffer (Data's large-object calls).</summary>
    public DataReaderBase CreateAccessor(int kind, int bufferSize, OracleTypeInfo typeInfo)
    {
      return CreateReader(kind, bufferSize, null, typeInfo);
    }

    protected abstract object CreateStatement(OracleTypeInfo typeInfo);

    public virtual object GetStatement(OracleTypeInfo typeInfo)
    {
      lock (statements)
      {
        object statement = statements[typeInfo];
        if (statement == null)
          statements[typeInfo] = statement = CreateStatement(typeInfo);
        return statement;
      }
    }

    public object LookupType(OracleTypeInfo typeInfo)
    {
      return GetStatement(typeInfo);
    }

    public CachedStatement a(byte[] typeId)
    {
      return ((OracleSession)this).GetOrAddStatement(typeId);
    }

    public object a(OracleTypeInfo typeInfo)
    {
      return GetStatement(typeInfo);
    }

    internal virtual void Detach(object statement)
    {
    }

    public abstract bool IsClosed { get; }

    public abstract int ConnectionTimeout { get; set; }

    public abstract int CommandTimeout { get; set; }

    public abstract int SessionId { get; set; }

    public abstract string ServerVersion { get; }

    /// <summary>The server's release with each number in two digits ("08.01.07..."), as the large objects compare it.</summary>
    public string j()
    {
      return OracleIdentifierUtils.FormatVersion(ServerVersion);
    }

    public abstract bool SupportsTransactions { get; }

    public abstract bool SupportsBatch { get; }
  }
}
