using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Devart.Common;
using Devart.Data.MySql;
using Devart.Shell;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The MySQL provider's connection support (the "DataConnectionSupport" of its factory, IDataConnectionSupport
  /// of its container), on 095's connection, command, adapter, data table and command builder: it opens the
  /// connection the studio's way (002's pool), names itself by host and database, lists the server's databases
  /// (SHOW DATABASES), splits a script at its delimiters (MySqlStatementScript), and finds tables and views with their
  /// columns and keys (DbObjects.MySql, for the query builder). Its explorer tree holds one folder, the tables of its
  /// database; it finds no database.
  /// </summary>
  public class MySqlDataConnectionSupport : DataConnectionSupport
  {
    private string[] databaseNames;
    private DbObjects.DbObjectCollection tables;

    public MySqlDataConnectionSupport()
      : base(Constants.MySqlProviderId)
    {
    }

    public override IServerInformation ServerInformation
    {
      get
      {
        if (base.ServerInformation == null)
          ServerInformation = new MySqlServerInformation();
        return base.ServerInformation;
      }
    }

    public override Dictionary<string, string> GetSecurityInfo()
    {
      var builder = new MySqlConnectionStringBuilder(ConnectionString ?? string.Empty);
      return new Dictionary<string, string>(1) { { "Password", builder.ContainsKey("Password") ? builder.Password : null } };
    }

    /// <summary>The server's databases (SHOW DATABASES), read once until forceUpdate; none while closed.</summary>
    public override string[] GetDatabaseNames(IDbCommandExtension command, bool forceUpdate)
    {
      if (!IsOpen)
        return new string[0];
      lock (SyncRoot)
      {
        if (!forceUpdate && databaseNames != null)
          return databaseNames;
        var names = new List<string>();
        Action<IDataReader> read = reader => { while (reader.Read()) names.Add(reader.GetString(0)); };
        if (command != null)
          using (IDataReader reader = command.ExecuteReader("SHOW DATABASES", ServerInformation))
            read(reader);
        else
          QueryHelper.ExecuteReader(this, "SHOW DATABASES", read);
        databaseNames = names.ToArray();
        return databaseNames;
      }
    }

    public override DataSet CreateDataSet()
    {
      return new MySqlDataSet();
    }

    public override IDbDataTable CreateDataTable()
    {
      var table = new MySqlDataTable();
      table.ExtendedProperties["DataConnectionSupport"] = this;
      return table;
    }

    public override IDbScript CreateScript(string scriptText)
    {
      return new MySqlStatementScript(scriptText) { CommandTimeout = ExecutionTimeout };
    }

    /// <summary>Host, with the database before it when the connection names one ("studio_test.127.0.0.1").</summary>
    protected override string GetDefaultNameInternal()
    {
      var builder = new MySqlConnectionStringBuilder(ConnectionString ?? string.Empty);
      return string.IsNullOrEmpty(builder.Database) ? builder.Host : builder.Database + "." + builder.Host;
    }

    public override IDbObject FindDatabase(string databaseName, IDbCommandExtension command)
    {
      return null;
    }

    protected override bool IsFatalError(DbConnectionErrorEventArgs e)
    {
      return IsFatalError(e.Exception);
    }

    protected override void DoInsertChild(int index, object child)
    {
      throw new NotSupportedException("The MySQL provider has no object tree in this build.");
    }

    public override IDbConnectionExtension CreateIDbConnection()
    {
      return new MySqlConnection(ConnectionString);
    }

    public override IDbCommandExtension CreateCommand(string commandText)
    {
      return TuneCommand(new MySqlExtendedCommand(commandText));
    }

    public override IDbCommandBuilder CreateCommandBuilder()
    {
      return new MySqlCommandBuilder();
    }

    public override IDbDataAdapterExtension CreateDataAdapter()
    {
      return new MySqlDataAdapter();
    }

    /// <summary>The same login: user, host, port and database (host and database without regard to case).</summary>
    public override bool LoginEquivalentTo(string connectionString)
    {
      var other = new MySqlConnectionStringBuilder(connectionString);
      var own = new MySqlConnectionStringBuilder(ConnectionString ?? string.Empty);
      return ConnectionStringHelper.CompareStrings(own.UserId, other.UserId, false)
        && ConnectionStringHelper.CompareStrings(own.Host, other.Host, true)
        && own.Port == other.Port
        && ConnectionStringHelper.CompareStrings(own.Database, other.Database, true);
    }

    /// <summary>
    /// A table or view of the types asked (its database named before it, else the connection's), found in
    /// information_schema.TABLES (the connection opened first) and described when asked; the MySQL model holds no other kinds of object.
    /// </summary>
    public override IDbObject CreateObjectByType(string fullName, bool cacheObject, bool describe, bool throwError, string parentType, params string[] types)
    {
      var converter = new MySqlNameConverter();
      string[] parts = converter.Split(fullName ?? string.Empty);
      string database = parts.Length > 1 ? converter.ClearQuotes(parts[parts.Length - 2]) : null;
      DbObjects.MySql.MySqlView found = null;
      Open(); // as the SQL document's Design view asks before Execute opened the connection
      QueryHelper.ExecuteReader(this, "SELECT TABLE_SCHEMA, TABLE_NAME, TABLE_TYPE FROM information_schema.TABLES WHERE TABLE_SCHEMA = COALESCE(@p0, DATABASE()) AND TABLE_NAME = @p1",
        new object[] { database, converter.ClearQuotes(parts[parts.Length - 1]) }, reader =>
        {
          if (!reader.Read())
            return;
          if (reader.GetString(2) == "BASE TABLE" && Array.IndexOf(types, "Table") >= 0)
            found = new DbObjects.MySql.MySqlTable(reader.GetString(1), reader.GetString(0), this);
          else if (reader.GetString(2) != "BASE TABLE" && Array.IndexOf(types, "View") >= 0)
            found = new DbObjects.MySql.MySqlView(reader.GetString(1), reader.GetString(0), this);
        }, null);
      if (found == null && throwError)
        throw new MessageException(new DbObjects.NotExistedException(fullName).Message);
      if (found != null && describe)
        found.Describe(true);
      return found;
    }

    public override IDbObject DescribeDatabaseObject(string name, bool throwError, params string[] types)
    {
      return CreateObjectByType(name, true, true, throwError, null, types);
    }

    /// <summary>The connection's children in the explorer: the folder of the tables of its database, read when it is expanded.</summary>
    public override void CreateChildren(IList list, IDbCommandExtension command, bool force, SchemaType schemaType, IAsyncOperation asyncOperation)
    {
      if (tables == null)
        tables = new DbObjects.DbObjectCollection(this, "Table", ReadTables);
      list.Add(tables);
    }

    private void ReadTables(IList list, IDbCommandExtension command, bool force, SchemaType schemaType, IAsyncOperation asyncOperation)
    {
      Open();
      QueryHelper.ExecuteReader(this, "SELECT TABLE_NAME, TABLE_SCHEMA FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = @p0 ORDER BY TABLE_NAME",
        new object[] { "BASE TABLE" }, reader => { while (reader.Read()) list.Add(new DbObjects.MySql.MySqlTable(reader.GetString(0), reader.GetString(1), this)); }, null);
    }

    public override void ClearChildren()
    {
      databaseNames = null;
    }

    /// <summary>A MySQL connection has no schema of its own below its database: the connection (054's DataConnection) shows all objects.
    /// It goes to a server, never to an embedded one ("IsEmbedded", which 019's user page unboxes).</summary>
    public override object GetProperty(string propertyName)
    {
      return propertyName == "CanShowCurrentSchema" || propertyName == "IsEmbedded" ? false : base.GetProperty(propertyName);
    }

    /// <summary>The server's security objects (its "SecurityObject"): the global privileges it knows.</summary>
    protected override Devart.SytaTor.Security.DbSecurity CreateSecurityObject()
    {
      return new Devart.SytaTor.Security.MySql.MySqlSecurity(this);
    }

    public override object Clone()
    {
      var support = new MySqlDataConnectionSupport();
      CopyTo(support);
      return support;
    }

    public override string ToString()
    {
      return new MySqlConnectionStringBuilder(ConnectionString ?? string.Empty).Host;
    }
  }
}
