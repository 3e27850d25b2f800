using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>An event notification of a database (dropped ON DATABASE): scripted from its text (Text) as the server gives it, dropped by its kind and name.</summary>
  public class SqlEventNotification : SqlSourceObject
  {
    public SqlEventNotification(IIocContainer container, string name, string database, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, null, connectionSupport, serverInformation)
    {
      ObjectType = "EventNotification";
    }

    protected override string Keyword
    {
      get { return "EVENT NOTIFICATION"; }
    }

    public override string GetDropText(IOptionGroup options)
    {
      return base.GetDropText(options) + " ON DATABASE";
    }
  }
}
