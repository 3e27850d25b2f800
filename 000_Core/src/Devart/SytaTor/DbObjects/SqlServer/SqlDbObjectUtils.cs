namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>Maps the type codes that the object search's queries give (sys.objects.type and their own) to SchemaObjectType names.</summary>
  public static class SqlDbObjectUtils
  {
    public static string GetType(string dbType)
    {
      switch ((dbType ?? string.Empty).Trim())
      {
        case "U": return SchemaObjectType.Table;
        case "V": return SchemaObjectType.View;
        case "COL": return SchemaObjectType.Column;
        case "IX": return SchemaObjectType.Index;
        case "C": case "F": case "PK": case "UQ": case "D": return SchemaObjectType.Constraint;
        case "TA": case "TR": return SchemaObjectType.Trigger;
        case "RF": case "P": case "PC": case "X": return SchemaObjectType.Procedure;
        case "AF": case "FN": case "FS": case "IF": case "TF": case "FT": return SchemaObjectType.Function;
        case "SN": return SchemaObjectType.Synonym;
        case "SO": return SchemaObjectType.Sequence;
        case "R": return SchemaObjectType.Rule;
        case "SQ": return SchemaObjectType.Queue;
        case "FENRINIX": return SchemaObjectType.User;
        case "SCH": return SchemaObjectType.Schema;
        case "RL": return SchemaObjectType.DatabaseRole;
        case "ARL": return SchemaObjectType.ApplicationRole;
        case "FTC": return SchemaObjectType.FullTextCatalog;
        case "UT": return SchemaObjectType.UserDataType;
        case "TT": return SchemaObjectType.UserTableType;
        case "CLR": return SchemaObjectType.ClrType;
        case "AK": return SchemaObjectType.AsymmetricKey;
        case "CE": return SchemaObjectType.Certificate;
        case "SK": return SchemaObjectType.SymmetricKey;
        case "PS": return SchemaObjectType.PartitionScheme;
        case "PF": return SchemaObjectType.PartitionFunction;
        case "FTS": return SchemaObjectType.FullTextStoplist;
        case "FP": return SchemaObjectType.SearchPropertyList;
        case "MT": return SchemaObjectType.MessageType;
        case "SC": return SchemaObjectType.Contract;
        case "SV": return SchemaObjectType.Service;
        case "RT": return SchemaObjectType.Route;
        case "RSB": return SchemaObjectType.RemoteServiceBinding;
        case "BP": return SchemaObjectType.BrokerPriority;
        case "EN": return SchemaObjectType.EventNotification;
        case "ASM": return SchemaObjectType.Assembly;
        case "XML": return SchemaObjectType.XmlSchemaCollection;
        default: return SchemaObjectType.Unknown;
      }
    }
    private static readonly string[] SchemaObjectTypes =
    {
      "Table", "View", "Procedure", "Function", "Trigger", "Synonym", "Default", "Rule", "Sequence", "Queue",
      "UserTableType", "UserDataType", "ClrType", "XmlSchemaCollection", "SecurityPolicy", "Unknown"
    };

    /// <summary>Whether objects of that kind stand in a schema (their names are schema.name).</summary>
    public static bool IsSchemaObject(string objectType)
    {
      return System.Array.IndexOf(SchemaObjectTypes, objectType) >= 0;
    }
  }
}
