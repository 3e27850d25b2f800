using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A DDL trigger of a database (dropped ON DATABASE): scripted from its text (Text) as the server gives it, dropped by its kind and name.</summary>
  public class SqlDdlTrigger : SqlSourceObject
  {
    public SqlDdlTrigger(IIocContainer container, string name, string database, string schema, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, schema, connectionSupport, serverInformation)
    {
      ObjectType = "DdlTrigger";
    }

    protected override string Keyword
    {
      get { return "TRIGGER"; }
    }

    public override string GetDropText(IOptionGroup options)
    {
      return base.GetDropText(options) + " ON DATABASE";
    }
  }
}
