using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A DML trigger of a table or view (its parent, named with its kind).</summary>
  public class SqlDmlTrigger : SqlTrigger
  {
    public SqlDmlTrigger(IIocContainer container, string name, string database, string schema, string parentName, string parentType, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, schema, connectionSupport, serverInformation)
    {
      TableName = parentName;
      ParentType = parentType;
    }

    /// <summary>The kind of the trigger's parent: Table or View.</summary>
    public string ParentType { get; set; }
  }
}
