namespace Devart.Data.Oracle
{
  /// <summary>
  /// A user-defined type as one session knows it (written from its callers): the session makes it once
  /// a type (ConnectionContext2.GetStatement) and keeps it under its key, the type's 16-byte OID, which
  /// object images carry. f() is that OID, g() the type's version, h() its flags (0: an image always
  /// carries its type header), and a(connection) the serializer of the type's values. The session's
  /// kind is 097's TypeShapeLoader, which loads the type's shape, version and flags from the server.
  /// </summary>
  internal class CachedStatement
  {
    private readonly OracleTypeInfo typeInfo;
    private readonly OracleSession session;
    public int Version = 1;
    public int Flags;

    public CachedStatement(OracleTypeInfo typeInfo, OracleSession session)
    {
      this.typeInfo = typeInfo;
      this.session = session;
    }

    public OracleTypeInfo e() => typeInfo;

    public OracleSession GetSession() => session;

    public OracleSession d() => session;

    public byte[] GetKeyBytes() => typeInfo.Oid ?? new byte[16];

    public byte[] GetTypeId() => GetKeyBytes();

    public byte[] f() => GetKeyBytes();

    public virtual int g() => Version;

    public virtual int h() => Flags;

    public virtual ValueSerializer a(OracleConnection connection)
    {
      OracleDbType kind = typeInfo.GetDbType();
      if (kind == OracleDbType.Array || kind == OracleDbType.Table)
        return new CollectionSerializer(connection, this);
      return new ValueSerializer(connection, this);
    }

    /// <summary>Names the type of a key (OID) among the types loaded so far.</summary>
    public static void ParseKey(byte[] keyBytes, OracleSession session, out string schema, out string text)
    {
      OracleTypeInfo known = OracleTypeInfo.FindByOid(keyBytes);
      if (known == null)
        throw new OracleException(22303, "Type with this identifier is not loaded in the session.");
      schema = known.GetSchema();
      text = known.GetName();
    }
  }
}
