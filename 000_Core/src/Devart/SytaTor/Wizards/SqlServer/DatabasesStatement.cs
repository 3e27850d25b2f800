using System.Collections.Generic;
using System.Data;

namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>The databases that have backups in the server's history (msdb), for the restore wizard's source list.</summary>
  internal class DatabasesStatement : NamedStatement
  {
    private readonly List<string> databases = new List<string>();

    public DatabasesStatement(string name, IDataConnectionSupport connectionSupport)
      : base(name, connectionSupport)
    {
    }

    public IList<string> Databases
    {
      get { return databases; }
    }

    public override string GetQuery(IServerInformation serverInformation)
    {
      return RestoreQueries.Databases;
    }

    public override void ReadRow(IDataReader reader, IServerInformation serverInformation)
    {
      string database = GetValue(reader, "database_name", reader.GetString);
      if (!string.IsNullOrEmpty(database))
        databases.Add(database);
    }
  }
}
