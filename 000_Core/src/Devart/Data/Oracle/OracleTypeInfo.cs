using System.Collections;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A user-defined Oracle type (object, collection, XMLTYPE), which no file holds; written from its
  /// callers. TypeShapeLoader fills it from the server (its OID, type code, attributes or element type) and
  /// registers it again under the owner and name the server stores; Lookup, Find and Create on a session
  /// load a type once, and later calls find it registered under its full name. The name form
  /// (a(name, session)) reads "schema.name" with a quoted part kept as written and a plain part upper-cased,
  /// and takes the session's user as the schema when none is given.
  /// </summary>
  internal class OracleTypeInfo
  {
    private static readonly Hashtable registered = new Hashtable();

    public static readonly OracleTypeInfo TableType = new OracleTypeInfo(null, null) { DbType = OracleDbType.Table };

    public string Schema;
    public string TypeName;
    public byte[] Oid;
    public int TypeCode;
    public int Length;
    public OracleDbType DbType;
    /// <summary>The type is final (no subtype may stand in its place), as its type image says.</summary>
    public bool IsFinal;
    public ObjectAttribute ElementType;
    public readonly ObjectAttributeCollection Attributes = new ObjectAttributeCollection();

    public OracleTypeInfo(string schema, string typeName)
    {
      Schema = schema;
      TypeName = typeName;
    }

    public string GetSchema()
    {
      return Schema;
    }

    public string GetName()
    {
      return TypeName;
    }

    public string GetFullName()
    {
      return string.IsNullOrEmpty(Schema) ? TypeName : Schema + "." + TypeName;
    }

    public OracleDbType GetDbType()
    {
      return DbType;
    }

    public ObjectAttributeCollection GetAttributes()
    {
      return Attributes;
    }

    public static void Register(OracleTypeInfo info)
    {
      lock (registered)
        registered[info.GetFullName()] = info;
    }

    public static OracleTypeInfo FindByOid(byte[] oid)
    {
      lock (registered)
        foreach (OracleTypeInfo info in registered.Values)
          if (info.Oid != null && oid != null && System.Linq.Enumerable.SequenceEqual(info.Oid, oid))
            return info;
      return null;
    }

    public OracleDbType g() => DbType;

    public ObjectAttributeCollection e() => Attributes;

    /// <summary>A collection type's element, under the property descriptors' name.</summary>
    public ObjectAttribute dde => ElementType;

    public static OracleTypeInfo Create(string schema, string typeName, OracleSession session)
    {
      OracleTypeInfo info = new OracleTypeInfo(schema, typeName);
      session.GetStatement(info);
      Register(info);
      return info;
    }

    public static OracleTypeInfo Lookup(string schema, string typeName, OracleSession session)
    {
      OracleTypeInfo info;
      lock (registered)
        info = (OracleTypeInfo)registered[new OracleTypeInfo(schema, typeName).GetFullName()];
      return info ?? Create(schema, typeName, session);
    }

    public static OracleTypeInfo Find(string schema, string typeName, OracleSession session)
    {
      return Lookup(schema, typeName, session);
    }

    public static OracleTypeInfo a(string name, ConnectionContext2 session)
    {
      string[] parts = name.Split('.');
      string typeName = NamePart(parts[parts.Length - 1]);
      string schema = parts.Length > 1 ? NamePart(parts[0]) : NamePart(session.LoginInfo.UserId);
      return Lookup(schema, typeName, (OracleSession)session);
    }

    private static string NamePart(string part)
    {
      part = part.Trim();
      if (part.Length > 1 && part[0] == '"' && part[part.Length - 1] == '"')
        return part.Substring(1, part.Length - 2);
      return part.ToUpperInvariant();
    }
  }
}
