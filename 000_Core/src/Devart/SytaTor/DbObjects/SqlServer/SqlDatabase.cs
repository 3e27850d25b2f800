using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Devart.Shell;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>
  /// A SQL Server database: its state (online, offline, restoring, standby), encryption, files and filegroups.
  /// </summary>
  public class SqlDatabase : SqlDbObject, IContainerObject, IDatabase
  {
    private static readonly string[] SystemDatabases = { "master", "model", "msdb", "tempdb" };

    public SqlDatabase(IIocContainer container, string name, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, null, null, connectionSupport, serverInformation)
    {
      ObjectType = "Database";
      DbFiles = new List<SqlDbFile>();
      Filegroups = new List<SqlDbFileGroup>();
    }

    public bool IsOffline { get; set; }
    public bool IsRestoring { get; set; }
    public bool IsInStandby { get; set; }
    public bool IsEncrypted { get; set; }
    public List<SqlDbFile> DbFiles { get; private set; }
    public List<SqlDbFileGroup> Filegroups { get; private set; }

    /// <summary>True for the server's own databases (master, model, msdb, tempdb), whatever their case.</summary>
    public static bool IsSystemDatabase(string name)
    {
      return Array.Exists(SystemDatabases, s => string.Equals(s, name, StringComparison.OrdinalIgnoreCase));
    }

    public override bool IsSystem { get { return IsSystemDatabase(Name); } }

    /// <summary>Reads the database's row of sys.databases: its name (first column), state_desc, is_in_standby and is_encrypted where the row has them.</summary>
    public void InitializeFromReader(IDataReader reader)
    {
      Name = reader.GetString(0);
      for (int i = 1; i < reader.FieldCount; i++)
      {
        object value = reader.IsDBNull(i) ? null : reader.GetValue(i);
        switch (reader.GetName(i).ToLowerInvariant())
        {
          case "state_desc":
            string state = Convert.ToString(value);
            IsOffline = string.Equals(state, "OFFLINE", StringComparison.OrdinalIgnoreCase);
            IsRestoring = string.Equals(state, "RESTORING", StringComparison.OrdinalIgnoreCase);
            break;
          case "is_in_standby":
            IsInStandby = value != null && Convert.ToBoolean(value);
            break;
          case "is_encrypted":
            IsEncrypted = value != null && Convert.ToBoolean(value);
            break;
        }
      }
      ObjectState = DbObjectState.Partial;
    }

    /// <summary>Forgets the files and filegroups read so far, and the objects of its folders, so that they are read again.</summary>
    public void ClearChildren()
    {
      DbFiles.Clear();
      Filegroups.Clear();
      if (folders != null)
        foreach (DbObjectCollection folder in folders)
          folder.ClearChildren();
    }

    private DbObjectCollection[] folders;

    /// <summary>
    /// Adds the database's folders (tables, views, procedures, functions) to <paramref name="list"/>; each folder
    /// reads its objects from the database's sys.objects when it is opened.
    /// </summary>
    public void CreateChildren(IList list, IDbCommandExtension command, bool force, SchemaType schemaType, IAsyncOperation asyncOperation)
    {
      if (folders == null)
        folders = new[]
        {
          Folder("Table", "'U'", (name, schema) => new SqlTable(Container, name, Name, schema, ConnectionSupport, ServerInformation)),
          Folder("View", "'V'", (name, schema) => new SqlView(Container, name, Name, schema, ConnectionSupport, ServerInformation)),
          Folder("Procedure", "'P', 'PC'", (name, schema) => new SqlProcedure(Container, name, Name, schema, ConnectionSupport, ServerInformation)),
          Folder("Function", "'FN', 'IF', 'TF', 'FS', 'FT'", (name, schema) => new SqlFunction(Container, name, Name, schema, ConnectionSupport, ServerInformation))
        };
      foreach (DbObjectCollection folder in folders)
        list.Add(folder);
    }

    /// <summary>Puts an object at the index of the folder of its type (the folders made first).</summary>
    public void InsertChild(int index, object child)
    {
      IDbObject dbObject = (IDbObject)child;
      CreateChildren(new ArrayList(), null, false, SchemaType.Full, null);
      DbObjectCollection folder = Array.Find(folders, f => f.ItemType == dbObject.ObjectType);
      if (folder == null)
        throw new ArgumentException(dbObject.ObjectType);
      folder.Insert(index, dbObject);
    }

    private DbObjectCollection Folder(string itemType, string types, Func<string, string, SqlDbObject> create)
    {
      string sql = SqlMetadataSql.SpecifyDatabase(Name, "SELECT o.name, s.name FROM sys.objects AS o JOIN sys.schemas AS s ON s.schema_id = o.schema_id WHERE o.type IN (" + types + ") AND o.is_ms_shipped = 0 ORDER BY s.name, o.name");
      var folder = new DbObjectCollection(this, itemType, (list, command, force, schemaType, asyncOperation) =>
        QueryHelper.ExecuteReader(ConnectionSupport, sql, reader =>
        {
          while (reader.Read())
          {
            SqlDbObject dbObject = create(reader.GetString(0), reader.GetString(1));
            dbObject.OwnerObject = this;
            list.Add(dbObject);
          }
        }));
      folder.ItemType = itemType;
      folder.OwnerObject = this;
      return folder;
    }

    private string collationName;

    /// <summary>The database's collation from its sys.databases row (the server's where the row has none), read once.</summary>
    public string CollationName
    {
      get
      {
        if (collationName == null)
          QueryHelper.ExecuteReader(ConnectionSupport, "SELECT CASE WHEN collation_name IS NULL THEN SERVERPROPERTY('Collation') ELSE collation_name END FROM sys.databases WHERE name = @p0",
            new object[] { Name }, reader => collationName = reader.Read() ? Convert.ToString(reader.GetValue(0)) : null, null);
        return collationName;
      }
    }

    /// <summary>The folder of the database's objects of that type (Table, View, Procedure, Function), read unless it was (anew when force); null for another type.</summary>
    public IDbObjectCollection GetObjects(string objectType, IDbCommandExtension command, IAsyncOperation asyncOperation, bool force)
    {
      CreateChildren(new ArrayList(), null, false, SchemaType, null);
      DbObjectCollection folder = Array.Find(folders, f => f.ItemType == objectType);
      if (folder != null)
        folder.CreateChildren(null, command, force, SchemaType, asyncOperation);
      return folder;
    }

    public override string FullName { get { return QuoteName(Name); } set { } }

    public override string GetDdlText(IOptionGroup options)
    {
      return "CREATE DATABASE " + QuoteName(Name);
    }

    public override string GetAlterText(IDbObject originalObject, IOptionGroup options)
    {
      return originalObject != null && originalObject.Name != Name ? ((SqlDatabase)originalObject).GetRenameText(Name) : string.Empty;
    }

    public override string GetRenameText(string newName)
    {
      return "ALTER DATABASE " + QuoteName(Name) + " MODIFY NAME = " + QuoteName(newName);
    }

    public override string GetDropText(IOptionGroup options)
    {
      return "DROP DATABASE " + QuoteName(Name);
    }
  }
}
