using System.Collections.Generic;
using System.Data;
using Devart.Data.Complete.Descriptions;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace o9CP
{
  /// <summary>
  /// The base of 027's o9CP readers (the SQL Server readers of one object that the go-to-definition provider makes):
  /// the object loaders' reader (inrNc9y4MVf3h4Hjd8y.ObjectLoaderBase) under the names o9CP's readers call: names as
  /// string literals, the server's version, the query's #if parts, references, models kept, sys.objects type codes.
  /// </summary>
  internal abstract class M9Ni : inrNc9y4MVf3h4Hjd8y.ObjectLoaderBase
  {
    protected M9Ni(string name)
      : base(name)
    {
    }

    /// <summary>A name as the query's string literal (its quotes cleared, inner quotes doubled), after an N.</summary>
    protected string K9N2(string name)
    {
      if (name != null && Context != null && Context.NameConverter != null)
        name = Context.NameConverter.ClearQuotes(name);
      return SQuoted(name);
    }

    /// <summary>SQL Server 2005 or later (the catalog views), or not known yet.</summary>
    protected bool R9NO()
    {
      return SupportSysCIs();
    }

    /// <summary>SQL Server 2008 or later (conversation priorities).</summary>
    protected bool X9N4()
    {
      return IsServerVersion(10000000);
    }

    /// <summary>SQL Server 2012 or later (sequences).</summary>
    protected bool f9NL()
    {
      return IsServer2012OrLater();
    }

    /// <summary>SQL Server 2019 or later (signed column master keys).</summary>
    protected bool z9Ny()
    {
      return IsServerVersion(15000000);
    }

    /// <summary>An Azure SQL database (its server info tells IsSqlAzure).</summary>
    protected bool y9NC()
    {
      IServerInformation info = GetServerInfo();
      return info != null && true.Equals(info.GetProperty("IsSqlAzure"));
    }

    protected ILocation w9Ss()
    {
      return GetLocation();
    }

    protected IDbObjectReference G9SX(string name, DbObjectType type, string description)
    {
      return CreateLocalReference(name, type, description);
    }

    protected IDbObjectReference y9SM(string name, DbObjectType type, string description, ILocation location)
    {
      return CreateReference(name, type, description, location);
    }

    /// <summary>An item (a column) of an object under its schema.</summary>
    protected IDbObjectReference l9NU(string schemaName, string objectName, string itemName, DbObjectType itemType, string description)
    {
      var owner = new DbObjectReference(DbObjectType.SchemaLevelObjects, objectName, G9SX(schemaName, DbObjectType.Schema, null)) { Location = w9Ss() };
      return new DbObjectReference(itemType, itemName, owner, description) { Location = w9Ss() };
    }

    protected void e9SK(IDbObjectModel model, DbObjectType secondType)
    {
      AddModel(model, secondType);
    }

    protected static string l9NY(string query, KeyValuePair<string, object>[] defines)
    {
      return FormatQuery(query, defines);
    }

    protected KeyValuePair<string, object> h9Ns()
    {
      return Is2008Define();
    }

    protected SqlExtendedPropertyModel g9NA(IDataReader reader)
    {
      return ReadExtendedProperty(reader);
    }

    protected IDbObjectReference f9N8(IDataReader reader, string column, bool withLength)
    {
      return ReadDataType(reader, column, withLength);
    }

    /// <summary>A rule's expression (its module's text).</summary>
    protected static void O9Nc(SqlRuleModel model, string text)
    {
      model.Expression = text;
    }

    /// <summary>The sys.objects type codes of the kinds in a mask, as a list for IN (...).</summary>
    protected static string F9NP(DbObjectType type)
    {
      return ObjectDescriber.GetObjectType(type);
    }

    protected static DbObjectType x9N1(string code, bool trim)
    {
      return ObjectDescriber.EnsureType(code, trim);
    }

    /// <summary>The kinds a principal type code (sys.*_principals.type) names: a role, an application role, else a user or login.</summary>
    protected static DbObjectType K9NZ(string type)
    {
      switch ((type ?? string.Empty).Trim())
      {
        case "R": return DbObjectType.DatabaseRole | DbObjectType.ServerRole;
        case "A": return DbObjectType.ApplicationRole;
        default: return DbObjectType.User | DbObjectType.Login;
      }
    }
  }
}
