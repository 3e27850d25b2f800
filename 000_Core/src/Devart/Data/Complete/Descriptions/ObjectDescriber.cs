using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using ServerRepository;

namespace Devart.Data.Complete.Descriptions
{
  /// <summary>
  /// The base of the SQL Server describers (027's Devart.Data.Complete.Descriptions.SqlServer): a server reader
  /// (027's ServerReaderBase) of one query whose rows describe objects or extend objects that other readers described
  /// (their extended properties, ranges, file groups, numbered bodies). Helpers for the query text (names as string
  /// literals, the server version, sys.objects type codes) and for the models read (an extended property of a row,
  /// references to the objects named).
  /// </summary>
  internal abstract class ObjectDescriber : ServerReaderBase
  {
    /// <summary>The sys.objects type codes of each kind.</summary>
    private static readonly KeyValuePair<DbObjectType, string[]>[] TypeCodes =
    {
      Codes(DbObjectType.Table, "U"), Codes(DbObjectType.View, "V"), Codes(DbObjectType.Procedure, "P", "PC", "RF", "X"),
      Codes(DbObjectType.Function, "FN", "FS"), Codes(DbObjectType.TableValuedFunction, "IF", "TF", "FT"),
      Codes(DbObjectType.Aggregate, "AF"), Codes(DbObjectType.Trigger, "TR", "TA"), Codes(DbObjectType.Synonym, "SN"),
      Codes(DbObjectType.Sequence, "SO"), Codes(DbObjectType.Rule, "R"), Codes(DbObjectType.Default, "D"),
      Codes(DbObjectType.Queue, "SQ"), Codes(DbObjectType.UserTableType, "TT")
    };

    protected ObjectDescriber(string typeName)
      : base(typeName)
    {
    }

    /// <summary>A name as the query's string literal (its quotes cleared, inner quotes doubled), after an N.</summary>
    protected string TrimName(string name)
    {
      if (name != null && Context != null && Context.NameConverter != null)
        name = Context.NameConverter.ClearQuotes(name);
      return "'" + (name ?? string.Empty).Replace("'", "''") + "'";
    }

    /// <summary>True where the server has the catalog views (2005 and later) or is not known yet.</summary>
    protected bool IsSqlServer2005OrLater()
    {
      IServerInformation info = GetServerInfo();
      return info == null || info.ServerVersionNumber >= 9000000;
    }

    protected bool IsNewServerVersion()
    {
      return IsSqlServer2005OrLater();
    }

    /// <summary>The location of the models read: the described object's.</summary>
    protected ILocation GetDescription()
    {
      return GetLocation();
    }

    protected IPropertiesCache GetDescriptionCache()
    {
      return GetPropertiesCache();
    }

    /// <summary>The type codes of the kinds in a mask, as a list for IN (...).</summary>
    protected internal static string GetObjectType(DbObjectType type)
    {
      return string.Join(",", TypeCodes.Where(p => type.Contains(p.Key)).SelectMany(p => p.Value).Select(c => "'" + c + "'"));
    }

    /// <summary>The kind of a type code (padded codes are trimmed where trim is set); Unknown where none is.</summary>
    protected internal static DbObjectType EnsureType(string code, bool trim)
    {
      if (trim && code != null)
        code = code.Trim();
      return TypeCodes.Where(p => p.Value.Contains(code)).Select(p => p.Key).FirstOrDefault() ?? DbObjectType.Unknown;
    }

    /// <summary>An extended property of a row: its name, value, and the value's type and collation.</summary>
    protected SqlExtendedPropertyModel GetModel(IDataReader reader)
    {
      return DescriberHelper.ReadExtendedProperty(reader, Context.NameConverter, GetDescription());
    }

    /// <summary>Keeps a model read (under the second kind too where one is given) for the context and the readers after.</summary>
    protected void AddExtendingModel(IDbObjectModel model, DbObjectType secondType = null)
    {
      AddModel(model, secondType);
    }

    protected IDbObjectReference GetIdentifierModel(string name, DbObjectType type, string description = null)
    {
      return CreateLocalReference(name, type, description);
    }

    /// <summary>An object under its schema.</summary>
    protected IDbObjectReference GetIdentifierModel(string schemaName, string name, DbObjectType type, string description = null)
    {
      return new DbObjectReference(type, name, CreateLocalReference(schemaName, DbObjectType.Schema), description) { Location = GetLocation() };
    }

    /// <summary>An item (a column, index or parameter) of an object under its schema.</summary>
    protected IDbObjectReference GetItemModel(string schemaName, string objectName, string itemName, DbObjectType itemType)
    {
      return new DbObjectReference(itemType, itemName, GetIdentifierModel(schemaName, objectName, DbObjectType.SchemaLevelObjects)) { Location = GetLocation() };
    }

    private static KeyValuePair<DbObjectType, string[]> Codes(DbObjectType type, params string[] codes)
    {
      return new KeyValuePair<DbObjectType, string[]>(type, codes);
    }
  }
}
