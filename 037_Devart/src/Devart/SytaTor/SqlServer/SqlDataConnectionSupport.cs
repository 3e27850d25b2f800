/*
 * Connects the program to SQL Server: it builds connections, commands, data tables and scripts,
 * and turns object names into cached metadata objects. The constructor wires three database
 * collections (user, system, snapshot) to fill callbacks that all run one metadata query through
 * InternalCreateDatabases and CreateSchemaObjects. CreateObjectByType, ResolveObjectName and
 * FindDatabase work together to split a dotted name, find its database (loading the database list
 * on demand) and fetch or describe the object through DbObjectManager. A cached array of database
 * names is rebuilt by GetDatabaseNames and trimmed or reset by CreateChildren, database changes
 * and object removal. Connection lifetime hooks undo leftover transactions, restore session
 * options and follow transaction state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Devart.Common;
using Devart.Data.SqlServer;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.DbObjects.SqlServer;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.Data;
using Devart.Shell.Common.OptionGroup;
using Tracer = Devart.Shell.Common.Tracer;

namespace Devart.SytaTor.SqlServer
{
#region DataConnectionSupport

  /// <summary>
  /// Provider-specific connection support; most members override DataConnectionSupport hooks and
  /// are called by the base class rather than directly.
  /// </summary>
  public class SqlDataConnectionSupport : DataConnectionSupport
  {
    #region Constructor & Fields

    /// <summary>
    /// Substituted wherever a connection string has an empty data source, so display names and
    /// login comparisons treat an empty server and "(local)" as the same.
    /// </summary>
    public const string LocalServerName = "(local)";

    /// <summary>
    /// Each collection gets a callback that fills it on demand; the system and snapshot collections
    /// are later attached as sub-collections of databases in CreateChildren, and ItemType marks
    /// their entries as databases.
    /// </summary>
    public SqlDataConnectionSupport() : base(Constants.SqlProviderId)
    {
      databases = new DbObjectExtendedCollection(this, Devart.Shell.GlossaryRes.Databases, CreateDatabases);
      systemDatabases = new DbObjectCollection(this, MsSqlSR.SystemDatabases, CreateSystemDatabases);
      systemDatabases.ItemType = "Database";

      snapshots = new DbObjectCollection(this, MsSqlSR.Snapshots, CreateSnapshots);
      snapshots.ItemType = "Database";
    }

    #endregion

    [Browsable(false)]
    internal DbObjectCollection Databases
    {
      [DebuggerStepThrough]
      get { return databases; }
    }

    /// <summary>
    /// Built lazily on first read and stored through the base setter, so every later read returns
    /// the same instance.
    /// </summary>
    public override IServerInformation ServerInformation
    {
      get
      {
        if (base.ServerInformation == null)
          ServerInformation = new SqlServerInformation(this);
        return base.ServerInformation;
      }
    }

    /// <summary>
    /// Integrated security and ActiveDirectoryPassword authentication both suppress the prompt even
    /// when the base class would ask; a connection string the builder cannot parse leaves the
    /// decision to the base class alone.
    /// </summary>
    public override bool PromptForPassword
    {
      get
      {
        try
        {
          var csb = new SqlConnectionStringBuilder(ConnectionString);

          return base.PromptForPassword && !csb.IntegratedSecurity && csb.Authentication != SqlAuthenticationMethod.ActiveDirectoryPassword;
        }
        catch(ArgumentException)
        {
          return base.PromptForPassword;
        }
      }
    }

    protected override string DefaultDatabase
    {
      get { return "master"; }
    }

    /// <summary>
    /// Always false here; InitializeSession skips the language switch only when this returns true.
    /// </summary>
    protected virtual bool IsBackup
    {
      get { return false; }
    }

    /// <summary>
    /// Returns null when no hierarchy is registered in the container, so callers such as
    /// FindDatabase use a null-conditional call on Hierarchy.
    /// </summary>
    protected override IDataConnectionHierarchy CreateHierarchyInternal()
    {
      if (Container.IsRegistered<IDataConnectionHierarchy>())
        return Container.Resolve<IDataConnectionHierarchy>(this, true);
      return null;
    }

    /// <summary>
    /// The dictionary always has exactly one "Password" entry; its value is null unless the
    /// connection string builder would serialize a password.
    /// </summary>
    public override Dictionary<string, string> GetSecurityInfo()
    {
      var csb = new SqlConnectionStringBuilder(ConnectionString);
      return new Dictionary<string, string>(1) { { "Password", csb.ShouldSerialize("Password") ? csb.Password : null } };
    }

    /// <summary>
    /// Reads the "IsSqlAzure" property from server information and unboxes it; many branches below
    /// choose Azure-specific database filters from this.
    /// </summary>
    private bool IsAzureServer()
    {
      return (bool)ServerInformation.GetProperty("IsSqlAzure");
    }

    #region Databases

    /// <summary>
    /// Returns an empty array while the connection is closed. Otherwise results are cached in users
    /// under SyncRoot and reused unless forceUpdate is set. The cache is cleared before the query,
    /// so a failing query leaves it null and the next call queries again.
    /// </summary>
    public override string[] GetDatabaseNames(IDbCommandExtension command, bool forceUpdate)
    {
      if (!IsOpen)
        return new string[0];
      lock (SyncRoot)
      {
        if (!forceUpdate && users != null)
          return users;
        users = null;
        List<string> names = new List<string>();
        ServiceManager.Wait.Start();
        try
        {
          // On Azure the filter depends on the current database: "master" (case-insensitive) lists
          // system databases, any other lists user databases with schema; elsewhere all databases
          // are listed. For example, Database "Sales" on Azure yields DatabaseTypes.UserSchema.
          string text = SqlMetadataSql.GetDatabasesText(ServerInformation, (IsAzureServer() ? String.Compare(Database, "master", StringComparison.CurrentCultureIgnoreCase) == 0
                                                                            ? DatabaseTypes.System : DatabaseTypes.UserSchema
                                                                          : DatabaseTypes.All), true);
          // A caller-supplied command runs on its own connection and its reader is closed here;
          // without one, QueryHelper runs the query through this support object and passes each
          // reader to the callback.
          if (command != null)
          {
            var reader = QueryHelper.ExecuteReader(command, text, ServerInformation);
            try
            {
              while (reader.Read())
                names.Add(reader.GetString(0));
            }
            finally
            {
              if (reader != null && !reader.IsClosed)
                reader.Close();
            }
          }
          else
          {
            QueryHelper.ExecuteReader(this, text,
                                      delegate(IDataReader reader)
                                      {
                                        while (reader.Read())
                                          names.Add(reader.GetString(0));
                                      });
          }
        }
        finally
        {
          ServiceManager.Wait.Stop();
        }
        // Only the first column of each row is kept; the array is published only after the whole
        // read succeeded.
        users = names.ToArray();
        return users;
      }
    }

    #endregion

    #region Protected member overrides

    public override DataSet CreateDataSet()
    {
      return new SqlDataSet();
    }

    /// <summary>
    /// Tables start without fetching all rows and with provider-specific types, quoted identifiers
    /// and overwrite-on-conflict updates. The extended property "DataConnectionSupport" is how the
    /// static row handlers find this object to lock and unlock a connection around each row update.
    /// </summary>
    public override IDbDataTable CreateDataTable()
    {
      var table = new SqlDataTable();
      table.FetchAll = false;
      table.ExtendedProperties["DataConnectionSupport"] = this;
      table.ReturnProviderSpecificTypes = true;
      table.ConflictOption = ConflictOption.OverwriteChanges;
      table.Quoted = true;
      table.RefreshMode = RefreshRowMode.WithoutKeyOnInsert;
      table.RowUpdated += table_RowUpdated;
      table.RowUpdating += table_RowUpdating;
      table.FillError += ProcessTableFillError;
      return table;
    }

    /// <summary>
    /// Builds "database.server" when the connection string names an initial catalog and the open
    /// connection reports a database, else just the server. Example: InitialCatalog "Sales" and an
    /// empty DataSource give "Sales.(local)".
    /// </summary>
    protected override string GetDefaultNameInternal()
    {
      SqlConnection connection = (SqlConnection)NonexclusiveConnection;
      string name = string.Empty;
      if (!string.IsNullOrEmpty(new SqlConnectionStringBuilder(ConnectionString).InitialCatalog) && !string.IsNullOrEmpty(connection.Database))
        name = connection.Database + ".";

      if (string.IsNullOrEmpty(connection.DataSource))
        name += LocalServerName;
      else
        name += connection.DataSource;

      return name;
    }

    /// <summary>
    /// Raised for each info message of any connection made by CreateIDbConnection; the relay there
    /// checks for subscribers at message time.
    /// </summary>
    public event SqlInfoMessageEventHandler InfoMessage;

    /// <summary>
    /// Tries each requested type in order and stops at the first that yields an object, or at the
    /// first DbException or MessageException. When throwError is set, a recorded exception is
    /// rethrown, and otherwise a null result becomes NotExistedException for the original name.
    /// Child types (column, index, constraint, parameter, statistics, four-part trigger) resolve
    /// their parent with a recursive call first.
    /// </summary>
    public override IDbObject CreateObjectByType(string fullName, bool cacheObject, bool describe,
                                                 bool throwError, string parentType, params string[] types)
    {
      IDbObject obj = null;
      Exception lastException = null;
      // The name converter validates, trims and splits dotted, possibly quoted names; the same
      // converter is used in ResolveObjectName.
      ISchemaObjectNameConverter nameConverter = ServiceManager.GetContainer(Provider).Resolve<ISchemaObjectNameConverter>();
      // Shared by all iterations and filled by ResolveObjectName through ref, so a database found
      // while resolving one type is reused for the next.
      SqlDatabase foundDatabase = null;

      // Kept unchanged for the not-found message and for login and server role names, because
      // fullName is rewritten on every iteration.
      string sourceFullname = fullName;
      string dbName = String.Empty;
      string schemaName = String.Empty;
      string tableName = String.Empty;
      string columnName = String.Empty;
      string parentFullName = String.Empty;

      foreach (string type in types)
      {
        string[] parts;

        char delimiter = '.';

        try
        {
          // Skipped without touching obj, so a list holding only this type ends with a null
          // result.
          if (type == "Programmability")
          {
            continue;
          }
          if (type == "Database")
          {
            parts = ResolveObjectName(fullName, type, ref foundDatabase);
            fullName = nameConverter.Validate(parts[0], ValidateOptions.Trim | ValidateOptions.Description);
          }
          else if (type == "Login" || type == "ServerRole")
          {
            // Logins and server roles are server-level, so the whole name is one part and no
            // database is looked up.
            parts = new string[] { fullName };
            fullName = nameConverter.Validate(sourceFullname, ValidateOptions.Trim | ValidateOptions.Description);
          }
          else if ( type == "Unknown")
          {
            string result = nameConverter.Validate(fullName, true);
            parts = nameConverter.Split(result);
          }
          else
          {
            parts = ResolveObjectName(fullName, type, ref foundDatabase);

            // Schema-object names get the connection's database inserted by ResolveObjectName
            // without a lookup, so the database is fetched here; an empty connection database
            // raises NoDatabaseSelected.
            if (foundDatabase == null)
            {
              if (!String.IsNullOrEmpty(parts[0]))
                foundDatabase = (SqlDatabase)FindDatabase(parts[0], null);
              else
                throw new MessageException(Devart.SytaTor.DbErrorsRes.DbObject_NoDatabaseSelected);
            }

            // Database.Schema.Name

            // if we have database name: database-name.
            // else database-name = database-in-connection-string
            if (parts.Length < 2)
              break;
            fullName = String.Empty;

            if (parts.Length != 0 && parts[0].Length > 0)
              fullName += nameConverter.Validate(parts[0], ValidateOptions.Trim | ValidateOptions.Description);
            if (parts.Length > 1 && parts[1].Length > 0)
              fullName += delimiter + nameConverter.Validate(parts[1], ValidateOptions.Trim | ValidateOptions.Description);
            if (parts.Length > 2 && parts[2].Length > 0)
              fullName += delimiter + nameConverter.Validate(parts[2], ValidateOptions.Trim | ValidateOptions.Description);
            if (parts.Length > 3 && parts[3].Length > 0)
              fullName += delimiter + nameConverter.Validate(parts[3], ValidateOptions.Trim | ValidateOptions.Description);
          }
        }
        catch (DbException e)
        {
          Tracer.WriteException(e);
          obj = null;
          lastException = e;
          break;
        }
        catch (MessageException e)
        {
          Tracer.WriteException(e);
          obj = null;
          lastException = e;
          break;
        }

        // Maps the part count onto names: one part is the object, two are database and object,
        // three add the schema. With four, the third part is the parent and columnName holds the
        // child's name (column, index, trigger and others), and parentFullName is the validated
        // three-part parent name.
        if (parts.Length == 1)
        {
          tableName = parts[0];
        }
        else if (parts.Length == 2)
        {
          dbName = parts[0];
          tableName = parts[1];
        }
        else if (parts.Length == 3)
        {
          dbName = parts[0];
          schemaName = parts[1];
          tableName = parts[2];
        }
        else if (parts.Length == 4)
        {
          dbName = parts[0];
          schemaName = parts[1];
          tableName = parts[2];
          columnName = parts[3];

          parentFullName = nameConverter.Validate(dbName, ValidateOptions.Trim | ValidateOptions.Description) +
                           delimiter + nameConverter.Validate(schemaName, ValidateOptions.Trim | ValidateOptions.Description) +
                           delimiter + nameConverter.Validate(tableName, ValidateOptions.Trim | ValidateOptions.Description);
        }

        switch (type)
        {
          case "Database":
            // DbObjectManager.GetObject looks up or creates the cached object by full name; the
            // trailing arguments are the constructor values for the requested type.
            obj = DbObjectManager.GetObject(fullName, typeof(SqlDatabase), Container, tableName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "Table":
            // Schema-bound types need database, schema and name; with fewer parts obj stays null
            // and the next type is tried.
            if (parts.Length >= 3)
            {
              obj = DbObjectManager.GetObject(fullName, typeof(SqlTable), Container, tableName, dbName, schemaName, this, ServerInformation);
              if (describe)
                DescribeDbObject(ref obj, ref lastException, "Minimal");
            }
            break;
          case "View":
            if (parts.Length >= 3)
            {
              obj = DbObjectManager.GetObject(fullName, typeof(SqlView), Container, tableName, dbName, schemaName, this, ServerInformation);
              if (describe)
                DescribeDbObject(ref obj, ref lastException, "Minimal");
            }
            break;
          case "Procedure":
            if (parts.Length >= 3)
            {
              obj = DbObjectManager.GetObject(fullName, typeof(SqlProcedure), Container, tableName, dbName,
                                              schemaName, this, ServerInformation);
              if (describe)
                DescribeDbObject(ref obj, ref lastException, "Minimal");
            }
            break;
          case "Function":
            if (parts.Length >= 3)
            {
              obj = DbObjectManager.GetObject(fullName, typeof(SqlFunction), Container, tableName, dbName,
                                              schemaName, this, ServerInformation);
              if (describe)
                DescribeDbObject(ref obj, ref lastException, "Minimal");
            }
            break;
          case "Assembly":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlAssembly), Container, tableName, dbName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "Certificate":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlCertificate), Container, tableName, dbName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "XmlSchemaCollection":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlXmlSchemaCollection), Container, tableName, dbName,
                                            schemaName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "Default":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlDefault), Container, tableName, dbName, schemaName, this,
                                            ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "PartitionScheme":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlPartitionScheme), Container, tableName, dbName, this,
                                            ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "PartitionFunction":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlPartitionFunction), Container, tableName, dbName, this,
                                            ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "FullTextStoplist":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlFullTextStopList), Container, tableName, dbName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "FullTextCatalog":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlFullTextCatalog), Container, tableName, dbName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          // Users and roles come from the security object returned by
          // GetProperty("SecurityObject"), not from DbObjectManager.
          case "User":
            obj = ((Security.DbSecurity)GetProperty("SecurityObject")).GetObject(fullName, typeof(SqlUser), Container, tableName, dbName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "DatabaseRole":
            // Database roles and application roles share SqlRole; the boolean argument tells them
            // apart, false here and true for ApplicationRole.
            obj = ((Security.DbSecurity)GetProperty("SecurityObject")).GetObject(fullName, typeof(SqlRole), Container,
                                                                                 tableName, dbName, false, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "ApplicationRole":
            obj = ((Security.DbSecurity)GetProperty("SecurityObject")).GetObject(fullName, typeof(SqlRole), Container,
                                                                                 tableName, dbName, true, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "Schema":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlSchema), Container, tableName, dbName,
                                            string.Empty, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "DdlTrigger":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlDdlTrigger), Container, tableName, dbName,
                                            string.Empty, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          // A four-part trigger name belongs to a table or view; without a parentType, the parent
          // is resolved as "Table" then "View" and its ObjectType becomes the trigger's parent
          // type. Trigger descriptions use the default describe data, not "Minimal".
          case "Trigger":
            if (parts.Length == 4)
            {
              if (string.IsNullOrEmpty(parentType))
              {
                obj = CreateObjectByType(parentFullName, true, true, throwError, null, "Table", "View");
                parentType = obj.ObjectType;
              }
              obj = DbObjectManager.GetObject(fullName, typeof(SqlDmlTrigger), Container, columnName, dbName, schemaName,
                                              tableName, parentType, this, ServerInformation);
            }
            else
            {
              obj = DbObjectManager.GetObject(fullName, typeof(SqlDmlTrigger), Container, tableName, dbName, schemaName,
                                              string.Empty, parentType, this, ServerInformation);
            }
            if (describe)
              DescribeDbObject(ref obj, ref lastException);
            break;
          case "UserTableType":
            if (parts.Length >= 3)
            {
              obj = DbObjectManager.GetObject(fullName, typeof(SqlUserTableType), Container,
                                              tableName, dbName, schemaName, this, ServerInformation);
              if (describe)
                DescribeDbObject(ref obj, ref lastException, "Minimal");
            }
            break;
          case "UserDataType":
            if (parts.Length >= 3)
            {
              obj = DbObjectManager.GetObject(fullName, typeof(SqlUserDataType), Container, tableName, dbName,
                                              schemaName, this, ServerInformation);
              if (describe)
                DescribeDbObject(ref obj, ref lastException, "Minimal");
            }
            break;
          case "ClrType":
            if (parts.Length >= 3)
            {
              obj = DbObjectManager.GetObject(fullName, typeof(SqlClrType), Container, tableName, dbName,
                                              schemaName, this, ServerInformation);
              if (describe)
                DescribeDbObject(ref obj, ref lastException, "Minimal");
            }
            break;
          case "Contract":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlContract), Container, tableName, dbName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "Service":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlService), Container, tableName, dbName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "Route":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlRoute), Container, tableName, dbName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          // The parent is resolved with describe on, its column list is filled only if not yet
          // filled, and the child is found by name; a missing column leaves obj null so the next
          // type is tried.
          case "Column":
            if (parts.Length >= 4)
            {
              if (string.IsNullOrEmpty(parentType))
                obj = CreateObjectByType(parentFullName, true, true, throwError,
                                         null, "Table", "View");
              else
                obj = CreateObjectByType(parentFullName, true, true, throwError,
                                         null, parentType);

              if (obj != null)
              {
                var columns = (DbObjectCollection)((IDbColumnsContainer)obj).Columns;
                if (!columns.Filled)
                  columns.CreateChildren(null, null, false, SchemaType, null);
                int index = columns.IndexOf(columnName);
                obj = index > -1 ? columns[index] : null;
              }
            }
            break;
          case "BrokerPriority":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlBrokerPriority), Container, tableName, dbName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "EventNotification":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlEventNotification), Container, tableName, dbName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "UniqueKey":
          case "Primary":
          case "CheckConstraint":
          case "DefaultConstraint":
          case "ForeignKey":
          case "Constraint":
            {
              if (parts.Length >= 4)
              {
                if (string.IsNullOrEmpty(parentType))
                  obj = CreateObjectByType(parentFullName, true, true, throwError, null, "Table");
                else
                  obj = CreateObjectByType(parentFullName, true, true, throwError, null, parentType);

                // Constraints are looked up only when the parent is a table; any other parent type
                // leaves the parent object itself in obj.
                if (obj != null && obj is IDbTable)
                {
                    var constraints = (DbObjectCollection)((IDbTable)obj).Constraints;
                    if (!constraints.Filled)
                        constraints.CreateChildren(null, null, false, SchemaType, null);

                    int index = constraints.IndexOf(columnName);
                    obj = index > -1 ? constraints[index] : null;
                }
              }
            }
            break;
          case "Index":
          case "XmlIndex":
          case "SpatialIndex":
          case "ColumnstoreIndex":
          case "HashIndex":
            {
              if (parts.Length >= 4)
              {
                if (string.IsNullOrEmpty(parentType))
                  obj = CreateObjectByType(parentFullName, true, true, throwError,
                                           null, "Table", "View");
                else
                  obj = CreateObjectByType(parentFullName, true, true, throwError, null, parentType);

                if (obj != null)
                {
                  var indexes = (DbObjectCollection)((IDbTable)obj).Indexes;
                  if (!indexes.Filled)
                    indexes.CreateChildren(null, null, false, SchemaType, null);

                  int index = indexes.IndexOf(columnName);
                  obj = index > -1 ? indexes[index] : null;
                }
              }
            }
            break;
          case "MessageType":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlMessageType), Container, tableName, dbName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "Queue":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlQueue), Container, tableName, dbName, schemaName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "RemoteServiceBinding":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlRemoteServiceBinding), Container, tableName, dbName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "SymmetricKey":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlSymmetricKey), Container, tableName, dbName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "AsymmetricKey":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlAsymmetricKey), Container, tableName, dbName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "Synonym":
            // Synonyms are created only when the server version number is at least 9000000 and the
            // name has three parts.
            if (parts.Length >= 3 && ServerInformation.ServerVersionNumber >= 9000000)
            {
              obj = DbObjectManager.GetObject(fullName, typeof(SqlSynonym), Container, tableName, dbName, schemaName, this,
                                              ServerInformation);
              if (describe)
                DescribeDbObject(ref obj, ref lastException, "Minimal");
            }
            break;
          // Parameters belong to a procedure or function; the parent is cast to DbStoredProcedure
          // and its Parameters collection is searched without a fill step.
          case "Parameter":
            if (parts.Length >= 4)
            {
              if (string.IsNullOrEmpty(parentType))
                obj = CreateObjectByType(parentFullName, true, true, throwError,
                                         null, "Procedure", "Function");
              else
                obj = CreateObjectByType(parentFullName, true, true, throwError,
                                         null, parentType);

              if (obj != null)
              {
                var storedProcedure = (DbStoredProcedure)obj;
                int index = storedProcedure.Parameters.IndexOf(columnName);
                if (index >= 0)
                  obj = storedProcedure.Parameters[index];
                else
                  obj = null;
              }
            }
            break;
          case "Rule":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlRule), Container, tableName, dbName,
                                            schemaName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "Login":
            obj = ((Security.DbSecurity)GetProperty("SecurityObject")).GetObject(fullName, typeof(SqlLogin), Container, tableName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "ServerRole":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlServerRole), Container, tableName, this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "Statistics":
            {
              if (parts.Length >= 4)
              {
                if (string.IsNullOrEmpty(parentType))
                  obj = CreateObjectByType(parentFullName, true, true, throwError,
                                           null, "Table", "View");
                else
                  obj = CreateObjectByType(parentFullName, true, true, throwError,
                                           null, parentType);

                if (obj != null)
                {
                  // The parent is treated as a SqlTable if it is one and as a SqlView otherwise.
                  DbObjectCollection statistics =
                    obj is SqlTable ? ((SqlTable)obj).Statistics : ((SqlView)obj).Statistics;
                  if (!statistics.Filled)
                    statistics.CreateChildren(null, null, false, SchemaType, null);
                  int index = statistics.IndexOf(columnName);
                  obj = index > -1 ? statistics[index] : null;
                }
              }
            }
            break;
          case "SearchPropertyList":
            // Search property lists accept a schema when the name has more than two parts; shorter
            // names use the database-level constructor arguments.
            if (parts.Length > 2)
              obj = DbObjectManager.GetObject(fullName, typeof(SqlSearchPropertyList), Container, tableName, dbName,
                                              schemaName, this, ServerInformation);
            else
              obj = DbObjectManager.GetObject(fullName, typeof(SqlSearchPropertyList), Container, tableName, dbName,
                                              this, ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "Sequence":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlSequence), Container, tableName, dbName, schemaName, this,
                                            ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          case "SecurityPolicy":
            obj = DbObjectManager.GetObject(fullName, typeof(SqlSecurityPolicy), Container, tableName, dbName, schemaName, this,
                                            ServerInformation);
            if (describe)
              DescribeDbObject(ref obj, ref lastException, "Minimal");
            break;
          // Unknown objects are created without describing, so no database round trip is made
          // here.
          case "Unknown":
            obj = DbObjectManager.GetObject(fullName, typeof(UnknownDbObject), Container, tableName, dbName, schemaName, this,
                                            ServerInformation);
            break;
          // An empty type raises ArgumentNullException and any unlisted type raises
          // ArgumentException; neither is caught by the loop.
          default:
            if (string.IsNullOrEmpty(type)) throw new ArgumentNullException("type");
            throw new ArgumentException("Unknown object type name: " + type);
        }
        if (obj != null)
          break;
      }

      if (throwError)
      {
        if (lastException != null)
          throw lastException;

        if (obj == null)
          throw new DbObjects.NotExistedException(sourceFullname);
      }
      return obj;
    }

    /// <summary>
    /// Resolves and describes the object; with throwError off any exception, including not found,
    /// is swallowed and null is returned.
    /// </summary>
    public override IDbObject DescribeDatabaseObject(string name, bool throwError, params string[] types)
    {
      IDbObject dbObject = null;

      try
      {
        dbObject = CreateObjectByType(name, true, true, throwError, null, types);
        if (dbObject == null)
          throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, DbErrorsRes.ObjectNotExists, name));
      }
      catch (Exception)
      {
        if (throwError)
          throw;
        dbObject = null;
      }
      return dbObject;
    }

    /// <summary>
    /// TuneCommand is applied to every command built here, so commands made directly with new
    /// SqlCommand elsewhere in this class do not get it.
    /// </summary>
    public override IDbCommandExtension CreateCommand(string commandText)
    {
      return
        TuneCommand(
          new SqlCommand(commandText));
    }

    public override IDbDataAdapterExtension CreateDataAdapter()
    {
      return new SqlDataAdapter();
    }

    /// <summary>
    /// Scripts take ExecutionTimeout as their command timeout when created; later timeout changes
    /// do not reach scripts already built.
    /// </summary>
    public override IDbScript CreateScript(string scriptText)
    {
      var sqlScript = new SqlScript(scriptText, null);
      sqlScript.CommandTimeout = ExecutionTimeout;
      return sqlScript;
    }

    public override IDbCommandBuilder CreateCommandBuilder()
    {
        var commandBuilder = new SqlCommandBuilder();
        commandBuilder.Quoted = true;
        return commandBuilder;
    }

    /// <summary>
    /// Runs the base checks first, and the LocalDB check only on runtimes whose major version is
    /// below 4. There a data source starting with "(localdb)\" (any case, leading spaces ignored)
    /// throws a message built from the entry assembly's file name and folder.
    /// </summary>
    protected override void CheckConnectionString()
    {
      base.CheckConnectionString();

      if (Environment.Version.Major >= 4)
        return;

      var builder = new SqlConnectionStringBuilder(ConnectionString);
      var dataSource = builder.DataSource.TrimStart();
      Assembly entryAssembly = Assembly.GetEntryAssembly();
      if (dataSource.StartsWith("(localdb)\\", StringComparison.OrdinalIgnoreCase))
        throw new MessageException(String.Format(CultureInfo.InvariantCulture, MsSqlSR.LocalDBUsingMessage,
                                                 Path.GetFileName(entryAssembly.Location),
                                                 Path.GetDirectoryName(entryAssembly.Location)));
    }

    /// <summary>
    /// Any round trip will do; an exception from this trivial query signals a broken connection.
    /// </summary>
    public override void Ping()
    {
      ExecuteNonQuery("SELECT ''");
    }

    /// <summary>
    /// Only SqlException counts; an error class of 20 or above is fatal, so an error of class 16 or
    /// a non-SQL exception is not.
    /// </summary>
    public override bool IsFatalError(Exception e)
    {
      var exception = e as SqlException;
      return exception != null && exception.Class >= 20;
    }

    /// <summary>
    /// Every connection gets local failover, the shared ConnectionLost handler and a relay of its
    /// info messages to this object's InfoMessage event.
    /// </summary>
    public override IDbConnectionExtension CreateIDbConnection()
    {
      var connection = new SqlConnection
      {
        ConnectionString = ConnectionString,
        LocalFailover = true
      };
      connection.ConnectionLost += connection_Failover;
      connection.InfoMessage += delegate(object sender, SqlInfoMessageEventArgs e)
                                {
                                  if (InfoMessage != null)
                                    InfoMessage(sender, e);
                                };
      return connection;
    }

    /// <summary>
    /// Does nothing unless the SQL Server editors module is registered; otherwise it opens the
    /// connection before showing the new-object dialog so the dialog can query the server.
    /// </summary>
    public override void CreateDatabaseObject()
    {
      if (ServiceManager.Modules.IsModuleRegistered(Modules.SqlServerEditorsGuid))
      {
        Open();
        Container.Resolve<IDialog>("NewSqlServerObjectForm", Container, this).ShowDialog();
      }
    }

    /// <summary>
    /// Four keys are answered here; every other key, including "SecurityObject" used above, goes to
    /// the base class.
    /// </summary>
    public override object GetProperty(string propertyName)
    {
      switch (propertyName)
      {
        case "CanShowCurrentSchema":
          return true;
        case "Databases":
          return databases;
        case "Unicode":
          return true;
        case "CanShowAllSchemas":
          return true;
        default:
          return base.GetProperty(propertyName);
      }
    }

    /// <summary>
    /// Looks in cheap places first under StructureSyncRoot: the database collection, its
    /// sub-collections, a system database built without describing (marked Partial), then the
    /// object cache by object id. Only if all miss does it open the connection, sync the hierarchy
    /// and reload the list under a second lock. These two steps run between the two locked
    /// sections.
    /// </summary>
    public override IDbObject FindDatabase(string databaseName, IDbCommandExtension command)
    {
      // Lockable section
      lock (StructureSyncRoot)
      {
        int index = this.databases.IndexOf(databaseName);
        if (index > -1)
        {  // if connection structure was up to date.
          return this.databases[index] as SqlDatabase;
        }

        SqlDatabase db = databases.FindInSubCollection(databaseName) as SqlDatabase;
        if (db != null)
          return db;

        IDbObject dbObject = null;
        if (SqlDatabase.IsSystemDatabase(databaseName))
          if ((dbObject = CreateObjectByType(databaseName, true, false, false, null, "Database")) != null)
          {
            dbObject.ObjectState = DbObjectState.Partial;
            return dbObject;
          }

        string objectId = DbObjectManager.GetObjectId(typeof(SqlDatabase), databaseName, null);
        db = DbObjectManager.GetObject(objectId) as SqlDatabase;
        if (db != null)
          return db;
      }

      Open();
      Hierarchy?.Synchronize();

      // Lockable section
      lock (StructureSyncRoot)
      {
        var dbList = new ArrayList();
        try
        {
          // A filled collection is re-queried into a temporary list and only names not yet present
          // are added; an unfilled one is filled directly, with the loaded objects also copied
          // into dbList for the search below.
          if (this.databases.Filled)
          {
            InternalCreateDatabases(IsAzureServer() ? DatabaseTypes.User : DatabaseTypes.All,
                                    dbList, command, true, this.SchemaType, null,
                                    true);
            UpdateDatabases(dbList);
          }
          else
            this.databases.CreateChildren(dbList, command, true, this.SchemaType, null);

          SqlDatabase res = FindDatabase(dbList, databaseName, command);
          if (res != null)
            return res;

          // A database missing from the list but named as the connection's current database
          // (case-insensitive) is described directly; with throwError false this yields null if it
          // does not exist.
          if (string.Compare(Database, databaseName, true) == 0)
            return (SqlDatabase)DescribeDatabaseObject(databaseName, false, "Database");

          return null;
        }
        finally
        {
          dbList.Clear();
        }
      }
    }

    /// <summary>
    /// Adds only databases whose names are not already in the collection, so existing objects and
    /// their loaded state are kept.
    /// </summary>
    private void UpdateDatabases(ArrayList tempList)
    {
      foreach (SqlDatabase db in tempList)
      {
        if (databases.IndexOf(db.Name) == -1)
          databases.Add(db);
      }
    }

    /// <summary>
    /// Searches plain databases in the list first (case-insensitive; a null name matches the first
    /// database) and keeps nested collections for later. Each deferred collection is filled into a
    /// fresh list and searched recursively, so sub-collections are only loaded when the top level
    /// has no match.
    /// </summary>
    private SqlDatabase FindDatabase(IList list, string name, IDbCommandExtension command)
    {
      List<IDbObjectCollection> cols = new List<IDbObjectCollection>();

      for (int i = 0; i < list.Count; i++)
      {
        SqlDatabase tsqlDatabase = null;
        IDbObjectCollection col = list[i] as IDbObjectCollection;

        // Other Ways
        if (col != null)
        {
          cols.Add(col);
          continue;
        }

        tsqlDatabase = list[i] as SqlDatabase;
        if (tsqlDatabase != null)
          if ((name == null) || (string.Compare(tsqlDatabase.Name, name, true) == 0))
            return tsqlDatabase;
      }

      //Continue Search
      foreach (IDbObjectCollection col in cols)
      {
        var temp = new ArrayList();
        col.CreateChildren(temp, command, false, this.SchemaType, null);
        SqlDatabase tsqlDatabase = FindDatabase(temp, name, command);
        if (tsqlDatabase != null)
          return tsqlDatabase;
      }

      return null;
    }

    /// <summary>
    /// Compares user, authentication method, workstation, server and initial catalog of the two
    /// strings; passwords are not compared. An unparsable argument is wrapped in
    /// InvalidConnectionStringException, and an empty server on either side counts as "(local)".
    /// </summary>
    public override bool LoginEquivalentTo(string connectionString)
    {
      SqlConnectionStringBuilder builder, csb;

      try
      {
        builder = new SqlConnectionStringBuilder(connectionString);
      }
      catch (ArgumentException e)
      {
        throw new InvalidConnectionStringException(e, connectionString);
      }

      if (string.IsNullOrEmpty(builder.DataSource))
        builder.DataSource = LocalServerName;

      csb = new SqlConnectionStringBuilder(ConnectionString);

      if (string.IsNullOrEmpty(csb.DataSource))
        csb.DataSource = LocalServerName;

      return Devart.Common.ConnectionStringHelper.CompareStrings(csb.UserID, builder.UserID, false)
                   && csb.Authentication == builder.Authentication
                   && Devart.Common.ConnectionStringHelper.CompareStrings(csb.WorkstationID, builder.WorkstationID, true)
                   && Devart.Common.ConnectionStringHelper.CompareStrings(csb.DataSource, builder.DataSource, true)
                   && Devart.Common.ConnectionStringHelper.CompareStrings(csb.InitialCatalog, builder.InitialCatalog, true);
    }

    /// <summary>
    /// A new instance copies this one's settings through CopyTo; caches such as the database
    /// collections and name list start empty.
    /// </summary>
    public override object Clone()
    {
      var support = new SqlDataConnectionSupport();
      CopyTo(support);
      return support;
    }

    public override string ToString()
    {
      var csb = new SqlConnectionStringBuilder(ConnectionString);
      return csb.DataSource;
    }

    /// <summary>
    /// Joins the first two version parts as digits and compares them with a limit. Example:
    /// "13.0.4001" gives 130, and 130 &lt; 1401 means supported. An appSettings value
    /// "serverVersion" replaces the limit with its first four characters parsed as a number, so a
    /// value shorter than four characters throws.
    /// </summary>
    protected override bool IsServerConnectionSupported(IServerInformation serverInformation)
    {
      string[] versionParts = serverInformation.ServerVersion.Split('.');
      int currentVersion = Convert.ToInt32(versionParts[0] + versionParts[1]);

      int lastSupportedVersion = 1401;
      string maxSupportedVersion = ConfigurationSettings.AppSettings.Get("serverVersion");
      if (!string.IsNullOrEmpty(maxSupportedVersion))
        lastSupportedVersion = int.Parse(maxSupportedVersion.Substring(0, 4));

      return currentVersion < lastSupportedVersion;
    }

    /// <summary>
    /// The application name is always overwritten with the shell's name before storing. The
    /// database collection is cleared because its objects belong to the previous connection. A data
    /// source starting with "ADMIN:" (any case) switches to a single exclusive connection.
    /// </summary>
    protected override void SetConnectionString(string newConnectionString)
    {
      var csb = new SqlConnectionStringBuilder(newConnectionString);
      csb.ApplicationName = ServiceManager.Shell.ApplicationName;
      base.SetConnectionString(csb.ToString());

      databases.Clear();

      if (csb.DataSource.StartsWith("ADMIN:", StringComparison.OrdinalIgnoreCase))
        ConnectionLockingMode = ConnectionLockingMode.SingleExclusiveConnection;
    }

    protected override bool IsFatalError(DbConnectionErrorEventArgs e)
    {
      return IsFatalError(e.Exception);
    }

    /// <summary>
    /// Hooks ObjectRemoved so a dropped database is also removed from the cached name list.
    /// </summary>
    protected override DbObjectManager CreateObjectManager()
    {
      var res = base.CreateObjectManager();
      res.ObjectRemoved += objectManager_ObjectRemoved;
      return res;
    }

    protected override Security.DbSecurity CreateSecurityObject()
    {
      return new SqlSecurity(Container, this, ServerInformation);
    }

    /// <summary>
    /// On Azure the cached name list is replaced by the single current database.
    /// </summary>
    protected override void OnDatabaseChanged()
    {
      base.OnDatabaseChanged();
      if (IsAzureServer())
        users = new[] { Database };
    }

    /// <summary>
    /// On Azure the schema view is forced to a single database once a data connection exists.
    /// </summary>
    protected override void InternalOpenCallback()
    {
      if (DataConnection != null && IsAzureServer() && SchemaType != SchemaType.Database)
      {
        SchemaType = SchemaType.Database;
      }
    }

    /// <summary>
    /// When handing a connection back, a transaction whose nonpublic IsZombied property is true is
    /// ended first. Outside a transaction, the connection runs "SET NOEXEC OFF" and rolls back any
    /// open transaction count. If that fails, the connection is removed from the pool. Session
    /// options are then restored only if it is still open.
    /// </summary>
    protected override void OnIDbConnectionUnlocking(IDbConnection connection, bool doCommit, bool restoreSession)
    {
      base.OnIDbConnectionUnlocking(connection, doCommit, restoreSession);

      if (transaction != null)
      {
        // IsZombied is read by reflection; if the property is not found, the transaction is left
        // alone.
        PropertyInfo isZombiedProperty = transaction.GetType().GetProperty("IsZombied",
                                                            BindingFlags.Instance | BindingFlags.NonPublic);
        if (isZombiedProperty != null && (bool)isZombiedProperty.GetValue(transaction, null))
          EndTransaction();
      }

      if (!InTransaction && connection.State == ConnectionState.Open)
      {
        IDbCommandExtension command = new SqlCommand(string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}",
                                                                   "SET NOEXEC OFF", Environment.NewLine,
                                                                   "IF @@TRANCOUNT>0 ROLLBACK"));
        command.Connection = (SqlConnection)connection;
        try
        {
          command.ExecuteNonQuery();
        }
        catch
        {
          RemoveIDbConnection(connection);
        }
      }

      if (restoreSession && connection.State == ConnectionState.Open)
        RestoreSessionOptions(connection);
    }

    /// <summary>
    /// Never restores the database on Azure; elsewhere the base class decides.
    /// </summary>
    protected override bool IsDatabaseRestoreNeeded(IDbConnection connection, bool restoreDatabase)
    {
      return !IsAzureServer() && base.IsDatabaseRestoreNeeded(connection, restoreDatabase);
    }

    /// <summary>
    /// After the base setup, sets the session language to Russian when the product's default
    /// language is "Russian" and this is not a backup connection.
    /// </summary>
    protected override void InitializeSession(IDbConnectionExtension connection)
    {
      base.InitializeSession(connection);
      if (!IsBackup && ServiceManager.Shell.ProductInfo.GetString(Devart.Shell.ProductInfoString.DefaultLanguage) == "Russian")
      {
        IDbCommand command = connection.CreateCommand();
        command.CommandType = CommandType.Text;
        command.CommandText = string.Format(CultureInfo.InvariantCulture, "SET LANGUAGE '{0}'", "Russian");
        command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Each acquired transaction's connection is subscribed to TransactionStateChanged;
    /// LeaveTransaction removes the handler, so the two calls must stay paired.
    /// </summary>
    protected override IDbTransaction AquireTransaction(IDbConnectionExtension connection)
    {
      IDbTransaction res = base.AquireTransaction(connection);
      ((DbConnectionBase)connection).TransactionStateChanged += SqlDataConnectionSupport_TransactionStateChanged;
      return res;
    }

    protected override void LeaveTransaction(IDbTransaction transaction)
    {
      if (transaction.Connection != null)
        ((DbConnectionBase)transaction.Connection).TransactionStateChanged -= SqlDataConnectionSupport_TransactionStateChanged;
      base.LeaveTransaction(transaction);
    }

    /// <summary>
    /// A transaction removed on the connection side ends the tracked transaction here too.
    /// </summary>
    private void SqlDataConnectionSupport_TransactionStateChanged(object sender, TransactionStateChangedEventArgs e)
    {
      if (e.Action == TransactionAction.Removed)
        EndTransaction();
    }

    /// <summary>
    /// Children must be DbObject instances, otherwise ArgumentNullException is thrown. An empty
    /// collection or an index past the end appends: with 3 databases, index 5 appends and index 3
    /// inserts at the end.
    /// </summary>
    protected override void DoInsertChild(int index, object child)
    {
      var obj = child as DbObject;
      if (obj == null)
        throw new ArgumentNullException("child");

      if (databases.Count == 0 || index > databases.Count)
      {
        databases.Add(obj);
        return;
      }

      databases.Insert(index, obj);
    }

    /// <summary>
    /// When there is no connection or it is closed, switching only rewrites the initial catalog in
    /// the connection string; an open connection switches through the base class.
    /// </summary>
    protected override void ChangeDatabaseInternal(IDbConnection connection, string databaseName)
    {
      if (connection == null || !IsOpen)
      {
        SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(ConnectionString);
        sb.InitialCatalog = databaseName;
        ConnectionString = sb.ConnectionString;
      }
      else
        base.ChangeDatabaseInternal(connection, databaseName);
    }

    #endregion

    #region Private member

    /// <summary>
    /// Returned by GetSchemaInfoGroups when the server version number is at least 9000000;
    /// "Database" is the only group GetObjectsQuery builds a query for.
    /// </summary>
    private static string[] GroupNames2005 = new[]{"Database"};

    /// <summary>
    /// The lexer accepts unterminated prefixes and suffixes, so a partial statement still splits
    /// into tokens for CanReexecute.
    /// </summary>
    private Lexer GetLexer(string text)
    {
      return
        new Lexer(text, MsSqlLexem.symbols, MsSqlLexem.keywords,
                  LexerBehavior.AllowOpenPrefix | LexerBehavior.AllowOpenSuffix);
    }

    /// <summary>
    /// Describes an already-found object and reports failure through the ref arguments. Success
    /// clears lastException, so an error from an earlier type no longer counts. A not-existing
    /// object only nulls dbObject. Database and message errors are recorded, traced and also null
    /// the object.
    /// </summary>
    private void DescribeDbObject(ref IDbObject dbObject, ref Exception lastException, params string[] data)
    {
      if (dbObject == null)
        return;

      try
      {
        dbObject.PartialDescribe(false, data);
        lastException = null;
      }
      catch (DbException e)
      {
        lastException = e;
      }
      catch (DbObjects.NotExistedException)
      {
        dbObject = null;
      }
      catch (MessageException e)
      {
        lastException = e;
      }

      if (lastException != null)
      {
        Tracer.WriteException(lastException);
        dbObject = null;
      }
    }

    /// <summary>
    /// Returns name parts with a database first for all but database names. Schema types get the
    /// connection database added (and the default schema for one part). Longer names must start
    /// with an existing database. Four parts are allowed only for child types. Example: a
    /// non-schema type with "Sales.MyKey" returns {"Sales","MyKey"}, while plain "MyKey" throws
    /// NotExistedException.
    /// </summary>
    private string[] ResolveObjectName(string partialName, string objectType, ref SqlDatabase database)
    {
      if (string.IsNullOrEmpty(partialName))
        throw new DbObjects.NotExistedException("Unknown");

      ISchemaObjectNameConverter nameConverter = ServiceManager.GetContainer(Provider).Resolve<ISchemaObjectNameConverter>();

      partialName = nameConverter.Validate(partialName, true);
      string[] parts = nameConverter.Split(partialName);

      // Database names keep only the first part; "Sales.dbo" resolves to "Sales".
      if (objectType == "Database")
        return new[] { parts[0] };

      bool isSchemaObject = SqlDbObjectUtils.IsSchemaObject(objectType);
      if (isSchemaObject)
      {
        if (parts.Length == 2)
          return new[] { Database, parts[0], parts[1] };
        else if (parts.Length == 1)
          return new[] { Database, (string)ServerInformation.GetProperty("DefaultSchema"), parts[0] };
      }

      if (parts.Length > 2 || (parts.Length > 1 && !isSchemaObject))
      {
        database = (SqlDatabase)FindDatabase(parts[0], null);
        if (database == null)
          throw new DbObjects.NotExistedException(partialName);

        if (parts.Length == 2 || parts.Length == 3)
          return parts;
        if (parts.Length == 4)
        {
          if (objectType == "Column" || objectType == "Index" || objectType == "XmlIndex" || objectType == "SpatialIndex"
              || objectType == "ColumnstoreIndex"
              || objectType == "UniqueKey" || objectType == "Primary" || objectType == "CheckConstraint" || objectType == "DefaultConstraint"
              || objectType == "ForeignKey" || objectType == "Trigger" || objectType == "Parameter" || objectType == "Statistics" || objectType == "HashIndex")
            return parts;
        }
      }

      throw new DbObjects.NotExistedException(partialName);
    }

    /// <summary>
    /// Releases the connection locked in table_RowUpdating and detaches it from the select command;
    /// with cached updates nothing was locked, so nothing is released.
    /// </summary>
    private static void table_RowUpdated(object sender, SqlRowUpdatedEventArgs e)
    {
      SqlDataTable table = (SqlDataTable)e.Row.Table;
      if (!table.CachedUpdates)
      {
        var support = table.ExtendedProperties["DataConnectionSupport"] as IDataConnectionSupport;
        if (support != null)
        {
          support.UnlockIDbConnection(table.SelectCommand.Connection);
          table.SelectCommand.Connection = null;
        }
      }
    }

    /// <summary>
    /// Gives the update a connection unless updates are cached. A table still fetching with a
    /// stored "FetchConnection" and MultipleActiveResultSets enabled reuses that connection.
    /// Otherwise it opens, locks a pooled connection and switches to the table's "Database" if it
    /// differs (case-insensitive). Without a support object the update fails with NoConnection.
    /// </summary>
    private static void table_RowUpdating(object sender, SqlRowUpdatingEventArgs e)
    {
      SqlDataTable table = (SqlDataTable)e.Row.Table;
      if (!table.CachedUpdates)
      {
        var support = table.ExtendedProperties["DataConnectionSupport"] as IDataConnectionSupport;
        if (support != null)
        {
          if (!table.IsFetchFinished && table.ExtendedProperties.ContainsKey("FetchConnection") &&
              new SqlConnectionStringBuilder(support.ConnectionString).MultipleActiveResultSets)
          {
            table.SelectCommand.Connection = (SqlConnection)table.ExtendedProperties["FetchConnection"];
          }
          else
          {
            support.Open();
            table.SelectCommand.Connection = (SqlConnection)support.LockIDbConnection();

            if (table.ExtendedProperties.Contains("Database"))
            {
              string database = table.ExtendedProperties["Database"] as string;
              if (!string.IsNullOrEmpty(database) && !string.Equals(database, table.SelectCommand.Connection.Database, StringComparison.InvariantCultureIgnoreCase))
                table.SelectCommand.Connection.ChangeDatabase(database);
            }
          }
        }
        else
        {
          table.SelectCommand.Connection = null;
          throw new MessageException(DbErrorsRes.NoConnection);
        }
      }
    }

    /// <summary>
    /// Fill callback for the main collection: user databases with schema on Azure, user, schema and
    /// system databases elsewhere.
    /// </summary>
    private void CreateDatabases(IList list, IDbCommandExtension command, bool force, SchemaType schemaType,
                                 IAsyncOperation asyncOperation)
    {
      InternalCreateDatabases(IsAzureServer() ? DatabaseTypes.UserSchema : DatabaseTypes.UserSchemaSystem,
                              list, command, force, schemaType, asyncOperation,
                              true);
    }

    /// <summary>
    /// Fill callback for the system sub-collection; on Azure the filter is plain system databases.
    /// </summary>
    private void CreateSystemDatabases(IList list, IDbCommandExtension command, bool force, SchemaType schemaType,
                                       IAsyncOperation asyncOperation)
    {
      InternalCreateDatabases(IsAzureServer() ? DatabaseTypes.System : DatabaseTypes.SystemSchema, list, command, force, schemaType, asyncOperation,
                              true);
    }

    /// <summary>
    /// Fill callback for snapshots; InternalCreateDatabases returns nothing for this filter on
    /// servers numbered below 9000000.
    /// </summary>
    private void CreateSnapshots(IList list, IDbCommandExtension command, bool force, SchemaType schemaType, IAsyncOperation asyncOperation)
    {
      InternalCreateDatabases(DatabaseTypes.Snapshot, list, command, force, schemaType,
                              asyncOperation, true);
    }

    /// <summary>
    /// Removes the first name that matches the removed database exactly (ordinal, case-sensitive)
    /// by building a new array, so readers holding the old array are not affected.
    /// </summary>
    private void objectManager_ObjectRemoved(object sender, DbObjectEventArgs e)
    {
      if (users == null)
        return;

      SqlDatabase database = e.DbObject as SqlDatabase;
      if (database == null)
        return;

      for (int i = 0; i < users.Length; i++)
      {
        if (String.Equals(users[i], database.Name, StringComparison.Ordinal))
        {
          List<string> list = new List<string>(users);
          list.RemoveAt(i);

          users = list.ToArray();
          return;
        }
      }
    }

    /// <summary>
    /// When no command or no connection is given, it opens, creates a command and locks a
    /// connection, which the finally block unlocks. A command that already has a connection is used
    /// and left as is. The first row is read here because CreateSchemaObjects expects a reader
    /// already on a row, so an empty result adds nothing.
    /// </summary>
    private void InternalCreateDatabases(DatabaseTypes databaseTypeFilter, IList list, IDbCommandExtension command, bool force,
                                         SchemaType schemaType, IAsyncOperation asyncOperation, bool cacheObjects)
    {
      IDataReader reader = null;
      bool needReleaseCommand = command == null || command.Connection == null;
      try
      {
        if (needReleaseCommand)
        {
          Open();
          if (command == null)
            command = CreateCommand("");
          if (command.Connection == null)
            command.Connection = (SqlConnection)LockIDbConnection();
        }

        if (ServerInformation.ServerVersionNumber < 9000000 && databaseTypeFilter == DatabaseTypes.Snapshot)
          return;

        string text = SqlMetadataSql.GetDatabasesText(ServerInformation, databaseTypeFilter, false);
        reader = QueryHelper.ExecuteReader(command, text, ServerInformation);

        if (reader != null && reader.Read())
          CreateSchemaObjects(reader, "Database", list, force, asyncOperation, cacheObjects, null);
      }
      finally
      {
        if (reader != null && !reader.IsClosed)
          reader.Close();
        if (needReleaseCommand && command != null && command.Connection != null)
          UnlockIDbConnection(command.Connection);
      }
    }

    #endregion

    #region Connection

    /// <summary>
    /// Empty text yields only EndOfFile and returns true. Example: "USE db; UPDATE t" skips to
    /// "db", then past ";" to "UPDATE", and returns false; "USE db" alone reaches EndOfFile and
    /// returns true.
    /// </summary>
    protected override bool CanReexecute(string statement)
    {
      Lexer lexer = GetLexer(statement);
      // A statement can be re-executed if it starts with SELECT, or with USE followed by SELECT.
      // Any other leading word (identifier or keyword) means it may change data or state, so it is
      // not repeated.
      if (lexer.GetNextToken().Type == TokenType.Identifier || lexer.Current.Type == TokenType.Keyword)
      {
        if (lexer.Current.ToString().ToUpperInvariant() == "USE")
        {
          // Skips to the database name after USE, then up to the next word (or the end of the
          // text), which is then checked against SELECT.
          do
          {
          }
          while (lexer.GetNextToken().Type != TokenType.Identifier && lexer.Current.Type != TokenType.Keyword && lexer.Current.Type != TokenType.EndOfFile);
          do
          {
          }
          while (lexer.GetNextToken().Type != TokenType.Identifier && lexer.Current.Type != TokenType.Keyword && lexer.Current.Type != TokenType.EndOfFile);
        }
        if ((lexer.Current.Type == TokenType.Identifier || lexer.Current.Type == TokenType.Keyword) && lexer.Current.ToString().ToUpperInvariant() != "SELECT")
          return false;
      }
      return true;
    }

    #endregion

    #region MS SQL specific methods
    
    /// <summary>
    /// Resets the name cache and attaches the system and snapshot sub-collections once each. On
    /// Azure the list gets only the current database. A full schema view lists every database; any
    /// other view lists the children of the current database, creating a fresh SqlDatabase if it is
    /// not found.
    /// </summary>
    public override void CreateChildren(IList list, IDbCommandExtension command, bool force, SchemaType schemaType, IAsyncOperation asyncOperation)
    {
      lock (StructureSyncRoot)
      {
        users = null;

        if (!IsAzureServer() && !databases.SubCollections.Contains(systemDatabases))
          databases.SubCollections.Add(systemDatabases);

        if (ServerInformation.IsPropertySupported("SupportsSnapshot") && !databases.SubCollections.Contains(snapshots))
          databases.SubCollections.Add(snapshots);

        if (IsAzureServer())
        {
          var db = FindDatabase(Database, command) as SqlDatabase;
          if (db == null)
            db = new SqlDatabase(Container, Database, this, ServerInformation);
          list.Add(db);
          return;
        }

        if (schemaType == SchemaType.Full)
          databases.CreateChildren(list, command, force, schemaType, asyncOperation);
        else
        {
          var db = FindDatabase(Database, command) as SqlDatabase;
          if (db == null)
            db = new SqlDatabase(Container, Database, this, ServerInformation);
          db.CreateChildren(list, command, force, schemaType, asyncOperation);
        }
      }
    }

    public override void ClearChildren()
    {
      databases.ClearChildren();
    }

    public override string[] GetSchemaInfoGroups(IOptionGroup optionGroup)
    {
      if (ServerInformation.ServerVersionNumber >= 9000000)
        return GroupNames2005;
      return null;
    }

    /// <summary>
    /// Only the "Database" group has a query; any other group returns null before cancellation is
    /// checked.
    /// </summary>
    public override IDataReader GetSchemaInfo(string groupName, SchemaType? schemaType, object[] criteria,
                                              string schemaCriteria,
                                              IDbCommandExtension command, IAsyncOperation asyncOperation)
    {
      string text = GetObjectsQuery(groupName, criteria, true);
      if (string.IsNullOrEmpty(text))
        return null;
      if (asyncOperation != null && asyncOperation.CancelRequested)
        throw new OperationCanceledException();
      return QueryHelper.ExecuteReader(command, text, ServerInformation);
    }

    /// <summary>
    /// Expects the reader already on its first row and loops with do-while, checking for
    /// cancellation on every row. A reused temporary database turns each name into the full name
    /// used as the cache key. Existing databases being refreshed have all their property groups
    /// marked undescribed and their children cleared, so the next access reloads them.
    /// </summary>
    public override void CreateSchemaObjects(IDataReader reader, string groupName, IList list, bool forceRefresh,
                                             IAsyncOperation asyncOperation, bool cacheObjects, ITextCache textCache)
    {
      if (asyncOperation != null && asyncOperation.CancelRequested)
        throw new OperationCanceledException();

      SqlDatabase tempDatabase = new SqlDatabase(Container, string.Empty, this, ServerInformation);
      do
      {
        if (asyncOperation != null && asyncOperation.CancelRequested)
          throw new OperationCanceledException();

        tempDatabase.Name = reader.GetString(0);
        SqlDatabase temp = cacheObjects
                             ? (SqlDatabase)DbObjectManager.GetObject(tempDatabase.FullName, typeof(SqlDatabase),
                                                                      Container, tempDatabase.Name, this, ServerInformation)
                             : (SqlDatabase)Activator.CreateInstance(typeof(SqlDatabase), Container,
                                                                      tempDatabase.Name, this, ServerInformation);

        // An Unbuilded object was just created by the cache, so it is recorded as Existed; an
        // object already known is recorded as Partial.
        bool newDb = temp.ObjectState == DbObjectState.Unbuilded;
        if (!newDb && forceRefresh)
        {
          var group = new SimpleOptionGroup();
          group.AddOption("DescribeDatabaseProperties", true);
          var completeGroupList = temp.GetSchemaInfoGroups(group);

          if (completeGroupList != null && completeGroupList.Length > 0)
          {
            foreach (string s in completeGroupList)
              temp.SetGroupDescribed(s, false);
          }
        }

        temp.InitializeFromReader(reader);
        if (cacheObjects)
        {
          if (newDb)
            DbObjectManager.SetObjectCacheState(temp, CacheItemState.Existed);
          else
            DbObjectManager.SetObjectCacheState(temp, CacheItemState.Partial);
        }

        if (forceRefresh)
          temp.ClearChildren();

        list.Add(temp);
      }
      while (reader.Read());
    }

    private string GetObjectsQuery(string groupName, object[] criteria, bool isReaderComplex)
    {
      if (groupName == "Database")
        return SqlMetadataSql.GetDatabasesText(ServerInformation, DatabaseTypes.All, false, criteria, Container);

      return null;
    }

    /// <summary>
    /// Cached database names; volatile because they are read and replaced under different locks and
    /// in event handlers, always by swapping in a whole new array.
    /// </summary>
    private volatile string[] users;

    /// <summary>
    /// Runs one batch per option group, one SET line per pair; booleans become ON or OFF. Example:
    /// {ANSI_NULLS: true, DATEFORMAT: "mdy"} gives "SET ANSI_NULLS ON" and "SET DATEFORMAT mdy" on
    /// two lines. A failing batch removes the connection, but the remaining groups are still tried.
    /// </summary>
    public void RestoreSessionOptions(IDbConnection connection)
    {
      IDbCommandExtension command = new SqlCommand();
      command.Connection = connection;
      StringBuilder text = new StringBuilder();

      foreach (var defaultSessionOption in ((SqlServerInformation)ServerInformation).DefaultSessionOptions)
      {
        text.Clear();
        bool first = true;
        foreach (var pair in defaultSessionOption)
        {
          if (first)
            first = false;
          else
            text.AppendLine();
          text.Append("SET ");
          text.Append(pair.Key);
          text.Append(" ");
          if (pair.Value is bool)
            text.Append((bool)pair.Value ? "ON" : "OFF");
          else
            text.Append(pair.Value);
        }
        command.CommandText = text.ToString();
        try
        {
          command.ExecuteNonQuery();
        }
        catch
        {
          RemoveIDbConnection(connection);
        }
      }
    }

    #endregion

    #region Private fields

    /// <summary>
    /// Filled by CreateDatabases; systemDatabases and snapshots join it as sub-collections, which
    /// FindDatabase and FindInSubCollection search.
    /// </summary>
    private DbObjectExtendedCollection databases;
    private DbObjectCollection systemDatabases;
    private DbObjectCollection snapshots;

    #endregion
  }

  #endregion
}
