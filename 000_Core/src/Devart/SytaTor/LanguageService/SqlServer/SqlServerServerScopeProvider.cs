using System.Collections.Generic;
using System.Data;
using Devart.SytaTor.Data;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.LanguageService.SqlServer
{
  /// <summary>
  /// SQL Server's server scopes ("ServerScopeProvider" of the SQL provider container's IScopeProviderFactory): the
  /// scope of a connection that ZalbeLiaUtils.AddServerScope keeps, read through that connection in its database,
  /// holds the database, its schemas and their tables and views; a table's or view's columns are read when first
  /// asked for (the declaration repository's loader, Load). 027's catalog queries read one object by a name
  /// formatted into their text, so these are catalog queries of their own, the names as parameters.
  /// </summary>
  public class SqlServerServerScopeProvider : IScopeProvider
  {
    private const string ObjectsQuery = "SELECT s.name, o.name, o.type FROM sys.schemas s LEFT JOIN sys.objects o ON o.schema_id = s.schema_id AND o.type IN ('U', 'V') AND o.is_ms_shipped = 0 ORDER BY s.name, o.name";
    private const string ColumnsQuery = "SELECT c.name FROM sys.columns c JOIN sys.objects o ON o.object_id = c.object_id JOIN sys.schemas s ON s.schema_id = o.schema_id WHERE s.name = @schema AND o.name = @name ORDER BY c.column_id";

    public IScope GetScope(string moniker)
    {
      ZalbeLiaUtils.ServerScope server = ZalbeLiaUtils.GetServerScope(moniker);
      if (server == null || server.Connection == null)
        return null;
      Scope scope = new Scope(server);
      CompositeDeclaration database = new CompositeDeclaration(server.Database, DeclarationType.Database, default(Devart.Windows.Forms.Drawing.ImageResource), server);
      scope.AddDeclaration(database);
      Dictionary<string, CompositeDeclaration> schemas = new Dictionary<string, CompositeDeclaration>();
      Read(server, ObjectsQuery, null, null, reader =>
      {
        CompositeDeclaration schema;
        if (!schemas.TryGetValue(reader.GetString(0), out schema))
          database.Members.Add(schemas[reader.GetString(0)] = schema = new CompositeDeclaration(reader.GetString(0), DeclarationType.Schema, default(Devart.Windows.Forms.Drawing.ImageResource), server) { Parent = database });
        if (reader.IsDBNull(1))
          return;
        CompositeDeclaration table = new CompositeDeclaration(reader.GetString(1), reader.GetString(2).Trim() == "V" ? DeclarationType.View : DeclarationType.Table, default(Devart.Windows.Forms.Drawing.ImageResource), server) { Parent = schema };
        table.Members.LoadUpMask = DeclarationType.Column;
        schema.Members.Add(table);
      });
      return scope;
    }

    /// <summary>The repository's loader: reads the columns of a table or view of a server scope; whether it did.</summary>
    public static bool Load(DeclarationUpdateInfo info)
    {
      CompositeDeclaration table = info.Declaration as CompositeDeclaration;
      ZalbeLiaUtils.ServerScope server = table == null ? null : table.Location as ZalbeLiaUtils.ServerScope;
      if (server == null || table.Parent == null || !table.Members.NeedLoadMembers || (table.Members.LoadUpMask & DeclarationType.Column).IsEmpty)
        return false;
      List<IDeclaration> columns = new List<IDeclaration>();
      Read(server, ColumnsQuery, table.Parent.Name, table.Name, reader => columns.Add(new Declaration(reader.GetString(0), DeclarationType.Column, default(Devart.Windows.Forms.Drawing.ImageResource), server) { Parent = table }));
      lock (table.Members.SyncRoot)
      {
        foreach (IDeclaration column in columns)
          table.Members.Add(column);
        table.Members.LoadUpMask = DeclarationType.None;
      }
      return true;
    }

    private static void Read(ZalbeLiaUtils.ServerScope server, string query, string schema, string name, System.Action<IDataReader> row)
    {
      IDbConnectionExtension connection = server.Connection.LockIDbConnection(server.Database);
      try
      {
        using (IDbCommand command = connection.CreateCommand())
        {
          command.CommandText = query;
          foreach (KeyValuePair<string, string> value in new Dictionary<string, string> { { "@schema", schema }, { "@name", name } })
            if (value.Value != null)
            {
              IDbDataParameter parameter = command.CreateParameter();
              parameter.ParameterName = value.Key;
              parameter.Value = value.Value;
              command.Parameters.Add(parameter);
            }
          using (IDataReader reader = command.ExecuteReader())
            while (reader.Read())
              row(reader);
        }
      }
      finally
      {
        server.Connection.UnlockIDbConnection(connection);
      }
    }
  }
}
