namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// An extended property of an object; its text value's collation is the database's unless given.
  /// </summary>
  public class SqlExtendedPropertyModel : DbObjectModel
  {
    /// <summary>A model that a script reader names later (its Name is set from the script).</summary>
    public SqlExtendedPropertyModel(ObjectModelName name, ILocation location)
      : this(name, null, location)
    {
    }

    public SqlExtendedPropertyModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.ExtendedProperty, name, parent, location)
    {
    }

    public string Collation { get; set; }

    public IDbObjectReference DataType { get; set; }

    public object Value { get; set; }

    /// <summary>The object kinds that sp_addextendedproperty's level types name (lower case), as the model's kinds.</summary>
    public static readonly System.Collections.Generic.Dictionary<string, DbObjectType> SupportedLevelTypes = new System.Collections.Generic.Dictionary<string, DbObjectType>
    {
      { "schema", DbObjectType.Schema }, { "user", DbObjectType.User }, { "assembly", DbObjectType.Assembly },
      { "contract", DbObjectType.Contract }, { "event notification", DbObjectType.EventNotification },
      { "filegroup", DbObjectType.FileGroup }, { "message type", DbObjectType.MessageType },
      { "partition function", DbObjectType.PartitionFunction }, { "partition scheme", DbObjectType.PartitionScheme },
      { "remote service binding", DbObjectType.RemoteServiceBinding }, { "route", DbObjectType.Route },
      { "service", DbObjectType.Service }, { "trigger", DbObjectType.Trigger }, { "type", DbObjectType.AllDataTypes },
      { "aggregate", DbObjectType.Aggregate }, { "default", DbObjectType.Default }, { "function", DbObjectType.Function },
      { "logical file name", DbObjectType.DatabaseFile }, { "procedure", DbObjectType.Procedure }, { "queue", DbObjectType.Queue },
      { "rule", DbObjectType.Rule }, { "sequence", DbObjectType.Sequence }, { "synonym", DbObjectType.Synonym },
      { "table", DbObjectType.Table }, { "table_type", DbObjectType.UserTableType }, { "view", DbObjectType.View },
      { "xml schema collection", DbObjectType.XmlSchemaCollection }, { "column", DbObjectType.Column },
      { "constraint", DbObjectType.UniqueKey | DbObjectType.ForeignKey | DbObjectType.CheckConstraint | DbObjectType.DefaultConstraint },
      { "index", DbObjectType.Index }, { "parameter", DbObjectType.Parameter }
    };
  }
}
