namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>The captions of the SQL Server object groups (the resource names stand for their texts).</summary>
  internal static class DbObjectSqlSR
  {
    public static string Programmability { get { return "Programmability"; } }

    public static string ServiceBroker { get { return "ServiceBroker"; } }

    public static string Storage { get { return "Storage"; } }

    public static string SecurityObjects { get { return "SecurityObjects"; } }

    public static string CategoryGeneral { get { return "CategoryGeneral"; } }
  }
}
