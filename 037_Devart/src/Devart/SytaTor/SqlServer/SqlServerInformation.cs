/*
 * Gathers facts about a connected SQL Server instance (version, engine edition, server name,
 * login, user, default schema, backup path, session options) and answers string-keyed questions
 * about them, mostly to decide which features the server supports. Refresh runs the queries on an
 * open connection and fills the fields. GetProperty, SetProperty and IsPropertySupported then read
 * those fields, and most feature checks turn on ServerVersionNumber, which is derived lazily from
 * the ServerVersion string. Principals, collations and the default collation are fetched on first
 * request and cached. SetProperty can fill several fields without a query, and Clone copies only
 * the connection support and version.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.Data.SqlServer;
using System.ComponentModel;
using Devart.Shell.Common;
using Devart.Data;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Devart.SytaTor.DbObjects.SqlServer;
using Devart.SytaTor.Data;
using Devart.SytaTor.Interfaces;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.SqlServer
{
    internal class SqlServerInformation : IServerInformation, IPropertyProvider, ICloneable
	{
        /// <summary>
        /// Reads the server name from the connection string at once, so connectionSupport must be
        /// non-null here.
        /// </summary>
        public SqlServerInformation(IDataConnectionSupport connectionSupport)
        {
            this.connectionSupport = connectionSupport;
            InitializeServerName();
        }

        /// <summary>
        /// Leaves connectionSupport null, so Refresh and the lazy queries in GetProperty need it
        /// set first, as Clone does.
        /// </summary>
        public SqlServerInformation()
        {
        }

        #region Properties

        public string ServerVersion
        {
            get
            {
                return serverVersion;
            }
            set
            {
                // Strips trailing non-version text, then clears the cached number and short form
                // so both are rebuilt from the new string on next access.
                serverVersion = GetServerVersionString(value);
                serverVersionNumber = 0;
                serverVersionShort = String.Empty;
            }
        }

        [Browsable(false)]
        public int ServerEngineNumber
        {
            get
            {
                return serverEngineNumber;
            }
        }

        [Browsable(false)]
        public bool IsAzure
        {
            get
            {
                // serverEngineNumber stays 0 until RefreshInternal or SetProperty assigns it, so
                // before then every check treats the server as non-Azure.
                return ServerEngineNumber == 5;
            }
        }

        [Browsable(false)]
        public bool IsBackup
        {
            get
            {
                // Backup mode depends only on the runtime type of connectionSupport; a null
                // connectionSupport gives false.
                return connectionSupport is ISqlBackupConnectionSupport;
            }
        }

		[Browsable(false)]
		public bool IsAmasonRds
		{
			// Assigned only in RefreshInternal, from the DataSource host suffix; false before any
			// refresh.
			get;
			private set;
		}

        [Browsable(false)]
        public bool Is2012AndAbove
        {
            get
            {
                // Compares against the encoded version, e.g. "11.0.2100" gives 11002100, which is
                // at least 11000000. Azure and backup sources give false whatever the version.
                return (!IsAzure) && (ServerVersionNumber >= 11000000) && (!IsBackup);
            }
        }

        [Browsable(false)]
        public bool Is2016AndAbove
        {
            get
            {
                return (!IsAzure) && (ServerVersionNumber >= 13000000) && (!IsBackup);
            }
        }

        public List<Dictionary<string, object>> DefaultSessionOptions
        {
            get
            {
                // Returns the live list that SaveSessionOptions rebuilds; it is empty before
                // Refresh, in backup mode, and for versions below 9000000.
                return defaultSessionOptions;
            }
        }

        #endregion

        #region Version

        /// <summary>
        /// Encodes "major.minor.build" as major*1000000 + minor*10000 + build, e.g. "10.50.1600"
        /// gives 10000000 + 500000 + 1600 = 10501600. Null, empty or unparsable input yields 0.
        /// </summary>
        public int GetServerVersionNumber(string serverVersion)
        {
            Exception e = null;
            if (!String.IsNullOrEmpty(serverVersion))
            {
                serverVersion = GetServerVersionString(serverVersion);
                if (String.IsNullOrEmpty(serverVersion))
                    return 0;
                // The first three dot-separated parts are parsed with the invariant culture, so
                // the result does not depend on the current locale.
                string[] parts = serverVersion.Split('.');
                try
                {
                    return Int32.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture) * 1000000 +
                           Int32.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) * 10000 +
                           Int32.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (System.ArgumentNullException exc)
                {
                    e = exc;
                    return 0;
                }
                catch (System.FormatException exc)
                {
                    e = exc;
                    return 0;
                }
                catch (System.OverflowException exc)
                {
                    e = exc;
                    return 0;
                }
                finally
                {
                    // Runs after the return value is set, so a caught parse error is traced and 0
                    // is still returned.
                    if (e != null)
                        Tracer.WriteException(e);
                }
            }
            else
                return 0;
        }

        private string GetShortServerVersion()
        {
            // Caches the text before the first '.' or ',', e.g. "13.0.5026" gives "13"; the
            // ServerVersion setter clears the cache.
            if (String.IsNullOrEmpty(serverVersionShort))
                serverVersionShort = String.IsNullOrEmpty(ServerVersion) ? String.Empty : ServerVersion.Split('.', ',')[0];
            return serverVersionShort;
        }

        private static string GetServerVersionString(string serverVersion)
        {
            // Cuts the string at the first character that is neither a digit nor '.', e.g.
            // "11.00.2100 - Enterprise" becomes "11.00.2100".
            for (int i = 0; i < serverVersion.Length; i++)
            {
                if (!Char.IsDigit(serverVersion[i]) && (serverVersion[i] != '.'))
                {
                    serverVersion = serverVersion.Substring(0, i);
                    break;
                }
            }
            return serverVersion;
        }

        [Browsable(false)]
        public int ServerVersionNumber
        {
            get
            {
                // 0 means "not yet computed", so a version string that parses to 0 is re-parsed on
                // every access.
                if (serverVersionNumber == 0)
                    serverVersionNumber = GetServerVersionNumber(ServerVersion);
                return serverVersionNumber;
            }
        }

        #endregion

        #region IServerInformation Members

        [Browsable(false)]
        public Guid Provider
        {
            get { return Constants.SqlProviderId; }
        }

        public void Refresh(Devart.SytaTor.Data.IDbConnectionExtension connection)
        {
            try
            {
                // Refresh swallows an InvalidOperationException only when the connection has ended
                // up Closed; in any other state it rethrows.
                RefreshInternal(connection);
            }
            catch (InvalidOperationException)
            {
                if (connection.State != System.Data.ConnectionState.Closed)
                    throw;
            }
        }

        private void RefreshInternal(Devart.SytaTor.Data.IDbConnectionExtension connection)
        {
            // The version is set first because the query choices below depend on
            // ServerVersionNumber.
            ServerVersion = ((System.Data.Common.DbConnection)connection).ServerVersion;
            InitializeServerName();
            SqlConnectionStringBuilder csBuilder = new SqlConnectionStringBuilder(connection.ConnectionString);
            // Marks the server as RDS when the DataSource host ends with the RDS domain, compared
            // case-insensitively.
            IsAmasonRds = csBuilder.DataSource.EndsWith(".rds.amazonaws.com", StringComparison.OrdinalIgnoreCase);
            string checkProviderQuery = "SELECT SERVERPROPERTY('EngineEdition')";
            // The 64-bit column is added only for version 9000000 and up outside backup mode; the
            // reader reads column 1 under the same condition, so the two stay in step.
            if ((ServerVersionNumber >= 9000000) && (!IsBackup))
                checkProviderQuery += ", PATINDEX('%64%', CONVERT(varchar, SERVERPROPERTY('Edition')))";
            var command = connectionSupport.CreateCommand(checkProviderQuery);
            command.Connection = connection;
            object result;
            QueryHelper.ExecuteReader(connection, command,
                delegate(IDataReader reader)
                {
                    if (reader.Read())
                    {
                        result = reader.GetValue(0);
                        if ((result != null) && (result != DBNull.Value))
                            int.TryParse(result.ToString(), out this.serverEngineNumber);
                        if ((ServerVersionNumber >= 9000000) && (!IsBackup))
                            isSqlServer64bit = reader.GetInt32(1) > 0;
                    }
                }
                );

            // Engine number 6 skips the QUOTED_IDENTIFIER query; ansiQuotes is only ever set to
            // true here, so a later refresh never turns it back to false.
            if (ServerEngineNumber != 6)
            {
                command.CommandText = "SELECT SESSIONPROPERTY('QUOTED_IDENTIFIER')";
                result = command.ExecuteScalar();
                if ((result != null) && (result != DBNull.Value) && (result.ToString() == "1"))
                    ansiQuotes = true;
            }
            // Looks up the default schema for the connection's database; the value is cached per
            // database by GetDefaultSchema.
            this.defaultSchema = GetDefaultSchema(connection, connectionSupport.Database);

            if (!IsBackup)
            {
                // From version 9000000 the login comes from ORIGINAL_LOGIN(); otherwise it comes
                // from syslogins through the current user's sid. Errors are ignored and the
                // previous currentLogin is kept.
                if (ServerVersionNumber >= 9000000)
                    command.CommandText = "SELECT ORIGINAL_LOGIN()";
                else
                    command.CommandText = "SELECT loginname FROM master.dbo.syslogins WHERE sid = (SELECT sid FROM sysusers WHERE name = CURRENT_USER)";
                try
                {
                    result = command.ExecuteScalar();
                    if ((result != null) && (result != DBNull.Value))
                        currentLogin = result.ToString();
                }
                catch
                {
                }

                command.CommandText = "SELECT CURRENT_USER";
                // This query has no try block, so its errors reach Refresh.
                result = command.ExecuteScalar();
                if ((result != null) && (result != DBNull.Value))
                    currentUser = result.ToString();

                // other properties
                defaultBackupPath = String.Empty;
                if (!this.IsAzure)
                {
                    try
                    {
                        // LocalDB instances take the instance default data path; other servers
                        // read BackupDirectory through xp_instance_regread.
                        command.CommandText = "DECLARE @dir nvarchar(4000) IF 1=isnull(cast(SERVERPROPERTY('IsLocalDB') as bit), 0)SELECT @dir=cast(SERVERPROPERTY('instancedefaultdatapath') as nvarchar(512))ELSE EXEC master.dbo.xp_instance_regread 'HKEY_LOCAL_MACHINE', N'Software\\Microsoft\\MSSQLServer\\MSSQLServer', 'BackupDirectory', @dir output, 'no_output' SELECT @dir";
                        defaultBackupPath = command.ExecuteScalar() as string;
                    }
                    catch
                    {
                    }
                }

                // Runs last and reuses the same command, whose CommandText it overwrites.
                SaveSessionOptions(command);
            }
            else
            {
                // Backup sources always report "dbo", replacing the value set above.
                this.defaultSchema = "dbo";
            }
        }

        private void InitializeServerName()
        {
            // Keeps only the last segment split on the directory separator, e.g. on Windows
            // "host\INST" gives "INST". An empty DataSource leaves serverName empty.
            this.serverName = new SqlConnectionStringBuilder(connectionSupport.ConnectionString).DataSource;
            string[] parts = this.serverName.Split(new char[] { System.IO.Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length > 0)
                this.serverName = parts[parts.Length - 1];
        }

        private string GetDefaultSchema(Devart.SytaTor.Data.IDbConnectionExtension connection, string database)
        {
            // Backup sources and missing connection info short-circuit to "dbo" without querying
            // or caching.
            if (IsBackup)
                return "dbo";

            if (connectionSupport == null || String.IsNullOrEmpty(this.connectionSupport.ConnectionString))
                return "dbo";

            string defaultSchema = null;
            // Answers come from a per-database cache filled in the finally block below.
            if (defaultSchemas.TryGetValue(database, out defaultSchema))
                return defaultSchema;

            try
            {
                // Passing a null connection makes this method lock one from connectionSupport and
                // unlock it in the finally block.
                bool lockConnection = connection == null;
                if (lockConnection)
                    connection = connectionSupport.LockIDbConnection(null);

                try
                {
                    // From version 9000000 SCHEMA_NAME() is used, with "guest" mapped to "dbo";
                    // older servers use CURRENT_USER as the schema.
                    string defaultSchemaQuery = ServerVersionNumber >= 9000000
                       ? "SELECT ISNULL(NULLIF(SCHEMA_NAME(), 'guest'), 'dbo')"
                       : "SELECT CURRENT_USER";

                    IDbCommand cmd = connection.CreateCommand();
                    ISchemaObjectNameConverter converter = ServiceManager.GetContainer(connectionSupport.Provider).Resolve<ISchemaObjectNameConverter>();
                    // The database name is validated by the provider's name converter, then a USE
                    // statement runs ahead of the query in the same batch.
                    cmd.CommandText = String.Format("USE {0}; {1}", converter.Validate(database, ValidateOptions.DisableCompatibilityLevel | ValidateOptions.TransformReservedWords | ValidateOptions.IgnoreEmptyParts), defaultSchemaQuery);

                    using (IDataReader reader = cmd.ExecuteReader())
                        if (reader.Read())
                            defaultSchema = reader[0].ToString();
                }
                finally
                {
                    if (lockConnection && connection != null)
                        connectionSupport.UnlockIDbConnection(connection);
                }
            }
            catch
            {
            }
            finally
            {
                // Any failure above is swallowed and "dbo" is used; that fallback is cached too,
                // so a failed database is not queried again.
                if (defaultSchema == null)
                    defaultSchema = "dbo";

                defaultSchemas[database] = defaultSchema;
            }

            return defaultSchema;
        }

        public object GetProperty(string propertyName, params object[] args)
        {
            // Only "DefaultSchema" with an argument is answered per database, using args[0]; every
            // other call goes to the one-argument overload.
            if (args != null && args.Length != 0 && propertyName == "DefaultSchema")
                return GetDefaultSchema(null, args[0].ToString());
            return GetProperty(propertyName);
        }

        public bool IsPropertySupported(string propertyName)
        {
            // Maps a feature or object name to whether this server supports it, using the encoded
            // version, engine number, Azure, backup and RDS flags. Unlike GetProperty, an unknown
            // name returns false and does not throw.
            switch (propertyName)
            {
                case "ExtendedProperty":
                case "FullTextCatalog":
                case "ApplicationRole":
                case "SupportsFulltextIndexOnTable":
                case "SupportsColumnComments":
                case "Default":
                case "Rule":
                case "SupportsFileGroup":
                case "SupportsIsDefaultFileGroup":
                case "SupportsBackupDatabase":
                case "SupportsTablesRowsCount":
                case "SupportsCompareClrTypesAsBinary":
                case "SupportsUseStatement":
                case "SupportsNotForReplication":
                case "SupportsRowGuidCol":
                case "SupportsFillFactor":
                    return !IsAzure;
				case "IsSqlAzure":
                case "Database":
				case "AnsiQuotes":
				case "ServerName":
				case "ServerEngineNumber":
				case "Table":
				case "Column":
				case "Index":
				case "Constraint":
				case "View":
				case "UserDataType":
				case "Function":
				case "Procedure":
				case "User":
				case "DatabaseRole":
				case "Trigger":
				case "UserDefinedType":
				case "Login":
				case "SupportsComputedColumns":
				case "ForeignKey":
                case "SupportsAnsiNullsOption":
                case "SupportsConcatNullYieldsNullOption":
                case "DefaultSchema":
                case "SupportsSchemaName":
                case "CurrentLogin":
                case "CurrentUser":
                case "SupportsBooleanTypes":
                case "SupportsUniqueIndexesForFK":
                case "SupportsBindingDependencies":
                case "IsSqlServer64bit":
				case "SupportsAppendUpdate":
                    return true;
                case "SupportsSpChangeDbOwnerFunction":
                    // True only below version 9000000.
                    return ServerVersionNumber < 9000000;
				case "Schema":
				case "DdlTrigger":
                case "SupportsEnableDisableTriggerStatement":
                case "SupportEnablingDisablingTriggersForView":
				case "SupportsPersistence":
				case "SupportsSystemView":
				case "SupportsPartitionColumn":
				case "SupportsForeignKeyActions":
				case "SupportsDefaultName":
				case "Synonym":
				case "Statistics":
				case "XmlType":
                case "SupportsFullTextCatalogDefault":
				case "SupportsFullTextCatalogOption":
				case "SupportsAuthorization":
				case "SupportsFulltextIndexOnView":
				case "SupportsExecutionContext":
				case "SupportsChecksumPageVerify":
				case "SupportsPartitioning":
				case "SupportsServiceBroker":
                case "SupportsSchemaTransfer":
                case "SupportsIncludedIndexColumns":
                case "SupportsMaxSpecifier":
					return ServerVersionNumber >= 9000000;
				case "XmlSchemaCollection":
				case "PartitionScheme":
				case "PartitionFunction":
                case "MessageType":
                case "Contract":
                case "Service":
                case "Queue":
                case "EventNotification":
                case "RemoteServiceBinding":
                case "SymmetricKey":
                case "AsymmetricKey":
                case "Certificate":
                case "Route":
                case "DefaultDataPath":
                case "DefaultBackupPath":
                case "Assembly":
                case "ClrType":
                case "SupportsIndexLocks":
                case "SupportsServerPrivileges":
                case "SupportsSignatures":
                    return (ServerVersionNumber >= 9000000) && (!IsAzure);
				case "SupportsPartitionSheme":
				case "SupportsPartitionFunction":
                    return (ServerVersionNumber >= 9000000) && (ServerEngineNumber != 4) && (!IsAzure);
                case "SupportsFullTextCatalogFilegroup":
                    // True only for versions from 9000000 up to, but not including, 10000000.
                    return (ServerVersionNumber >= 9000000) && (ServerVersionNumber < 10000000);
				case "SupportsSnapshot":
                    // Requires engine number 3 as well as version 9000000 or more.
                    return (ServerEngineNumber == 3) && (ServerVersionNumber >= 9000000);
                case "SqlConstants.SupportsObjectSchemaNameFunction":
                    // Strict comparison: 9003042 passes, 9003027 itself does not.
                    return ServerVersionNumber > 9003027;
                case "SupportsFullTextCatalogPath":
                case "SupportsFullTextEnabledChange":
                    return ServerVersionNumber < 10000000;
				case "SupportsFilestream":
				case "SupportsDataCompression":
				case "SupportsMaxDop":
                    return (ServerVersionNumber >= 10000000) && (ServerEngineNumber != 4) && (!IsAzure);
				case "SupportsSpatial":
				case "SupportsSparse":
				case "SupportsColumnSet":
				case "SupportsFilterPredicate":
				case "UserTableType":
				case "SupportsFullTextStopLists":
				case "SupportsFullTextIndexFilegroup":
				case "SupportsLockEscalation":
				case "SupportsHonorBrokerPriority":
                case "SupportsBulkInsert":
                case "SupportsSubstringFunction":
					return ServerVersionNumber >= 10000000;
                case "FullTextStoplist":
                case "BrokerPriority":
				case "SupportsChangeTracking":
                case "SupportsFileStreamOption":
                case "SupportExtendedEvents":
                    return (ServerVersionNumber >= 10000000) && (!IsAzure);
                case "SupportsDatabaseEncryption":
                    return (ServerVersionNumber >= 10000000) && (!(ServerEngineNumber == 4));
				case "SupportsChangeFilestreamMaxSize":
					return ServerVersionNumber >= 11000000;
				case "SupportsColumnstoreIndex":
                    return Is2012AndAbove && (ServerEngineNumber != 4);
				case "SupportsClusteredColumnstoreIndex":
                    return (ServerVersionNumber >= 12000000) && (!IsAzure) && (!IsBackup) && (ServerEngineNumber != 4);
                case "SupportsXmlIndex":
                    return (ServerVersionNumber >= 10000000) && (!IsAzure) && !IsBackup;
                case "SupportsMemoryOptimizedData":
                    // Version 13000000 or more is enough; between 12000000 and 13000000 the
                    // IsSqlServer64bit flag read in RefreshInternal must also be true. Backup mode
                    // and engine number 4 rule it out.
                    return (!IsBackup) && (!(ServerEngineNumber == 4)) && ((ServerVersionNumber >= 12000000 && (bool)GetProperty("IsSqlServer64bit"))
                        || ServerVersionNumber >= 13000000);
                case "SupportsNativeCompilation":
                case "SupportsIncremental":
                    return (ServerVersionNumber >= 12000000) && (!IsBackup) && (!IsAzure);
                case "SupportsSearchPropertyList":
                case "SupportsSpartialindexDataCompression":
                case "SupportsDefaultLanguage":
                case "SupportsFileTable":
                case "SupportsDirectoryName":
                case "SupportsContainment":
                case "SupportsNonTransactedAccess":
                case "SupportsDefaultFulltextLanguage":
                case "SupportsTwoDigitYearCutoff":
				case "Sequence":
                case "SearchProperty":
                case "SearchPropertyList":
                    return Is2012AndAbove;
                case "SupportsNestedTriggers":
                case "SupportsTransformNoiseWords":
                    return Is2012AndAbove && !IsAmasonRds;
				case "SupportsSourceControlLink":
				case "SupportsDependencies":
					return ServerVersionNumber >= 9000000;
				case "SupportsCheckObjectForExistence":
				case "SupportsIndexOnline":
					return ServerVersionNumber >= 8000000;
				case "SupportsSortInTempDb":
					return !IsAzure;
                case "SupportsDepricatedRaiseError":
					return ServerVersionNumber < 11000000;
				case "ServerVersionShort":
					return true;
				case "SupportsIndexManager":
					return (!IsAzure) && (ServerVersionNumber >= 9000000);
				case "SupportsBackupCompress":
					return (!IsAzure) && (ServerVersionNumber > 10000000);
                case "SupportsBackupTransactionLog":
                    return ServerVersionNumber >= 10500000;
                case "SupportsCheckForObjectExistenceOnDrop":
                    return ServerVersionNumber >= 13000000;
				case "SecurityPolicy":
                case "ExternalDataSource":
                case "QueryStore":
                    return (ServerVersionNumber >= 13000000) && (!IsBackup);
                case "SupportsTemporalTables":
                case "ScopedConfiguration":
                    // Backup gives false. Azure needs 12000000 or more, and other servers need
                    // 13000000 or more.
                    return IsBackup ? false : IsAzure ? ServerVersionNumber >= 12000000 : ServerVersionNumber >= 13000000;
                default:
                    return false;
            }
        }

		public virtual object GetProperty(string propertyName)
		{
			// Returns cached server facts by name; an unknown name throws ArgumentException.
			// Several cases query through connectionSupport on first use.
			switch (propertyName)
			{
				case "AnsiQuotes":
					return ansiQuotes;
				case "ServerVersion":
					return this.ServerVersion;
				case "ServerName":
					return serverName;
				case "ServerEngineNumber":
					return serverEngineNumber;
				case "Delimiter":
				case "ScriptSeparator":
					// Both keys give the batch separator: a line break followed by GO.
					return "\r\nGO";
				case "MaxAliasLength":
					return 128;
				case "DefaultSchema":
					return this.defaultSchema;
				case "CurrentLogin":
					return this.currentLogin;
				case "CurrentUser":
					return this.currentUser;
				case "IsAmasonRds":
					return this.IsAmasonRds;
				case "IsSqlAzure":
					return IsAzure;
                case "IsBackup":
                    return IsBackup;
                case "Is2012AndAbove":
                    return this.Is2012AndAbove;
                case "Is2016AndAbove":
                    return this.Is2016AndAbove;
                case "DefaultDataPath":
                    return defaultDataPath;
                case "DefaultBackupPath":
                    return defaultBackupPath;
                case "IsSqlServer64bit":
                    return isSqlServer64bit;
				case "ServerVersionShort":
					return GetShortServerVersion();
                case "Login":
                    // Falls back to the Windows user name when no login was read, for example
                    // before Refresh or when the login query failed.
                    if (String.IsNullOrEmpty(currentLogin))
                        return WinUtils.GetLoggedUserName();
                    return currentLogin;
                case "Principals":
                    // Fetched once through connectionSupport and cached. SetProperty("Principals")
                    // can fill it first and avoid the query.
                    if (principals == null)
                    {
                        List<string> logins = new List<string>();
                        QueryHelper.ExecuteReader(connectionSupport, SqlMetadataSql.GetLogins(),
                            delegate(IDataReader reader)
                            {
                                while (reader.Read())
                                {
                                    logins.Add(reader.GetString(0));
                                }
                            }
                        );
                        principals = logins.ToArray();
                    }
                    return principals;
                case "DefaultCollation":
                    // The check is IsNullOrEmpty, so an empty or null server answer is queried
                    // again on each request.
                    if (string.IsNullOrEmpty(defaultCollation))
                        defaultCollation = Convert.ToString(QueryHelper.ExecuteScalar(connectionSupport, "SELECT SERVERPROPERTY('Collation') AS collation_name", null));
                    return defaultCollation;
                case "Collations":
                    // Cached the same way as principals and can also be prefilled with
                    // SetProperty.
                    if (collations == null)
                    {
                        List<string> collationsList = new List<string>();
                        QueryHelper.ExecuteReader(connectionSupport, SqlMetadataSql.GetCollations(),
                            delegate(IDataReader reader)
                            {
                                while (reader.Read())
                                {
                                    collationsList.Add(reader.GetString(0));
                                }
                            }
                        );
                        this.collations = collationsList.ToArray();
                    }
                    return this.collations;
				default:
					throw new ArgumentException("Property name not found.");
			}
		}

        public virtual void SetProperty(string propertyName, object value)
        {
            // Each value is cast directly, so a wrong type throws InvalidCastException; names not
            // listed throw ArgumentException.
            switch (propertyName)
            {
                case "ServerVersion":
                    this.ServerVersion = (string)value;
                    break;
                case "ServerEngineNumber":
                    this.serverEngineNumber = (int)value;
                    break;
                case "DefaultDataPath":
                    defaultDataPath = (string)value;
                    break;
                case "IsSqlServer64bit":
                    isSqlServer64bit = (bool)value;
                    break;
                case "Principals":
                    this.principals = (string[])value;
                    break;
                case "Collations":
                    this.collations = (string[])value;
                    break;
                default:
                    throw new ArgumentException("Property name not found.");
            }
        }

        public object Clone()
        {
            // Only the connection support and version are carried over. The other fields take
            // constructor or initializer values until the clone is refreshed or set.
            SqlServerInformation result = connectionSupport == null ? new SqlServerInformation() : new SqlServerInformation(connectionSupport);
            result.connectionSupport = this.connectionSupport;
            result.serverVersionNumber = this.ServerVersionNumber;
            result.ServerVersion = this.ServerVersion;
            return result;
        }

        // Sql-Process Options
        private void SaveSessionOptions(Devart.SytaTor.Data.IDbCommandExtension command)
        {
            // Clearing first makes repeated refreshes rebuild the list. Below version 9000000 it
            // is left empty.
            defaultSessionOptions.Clear();
            if (ServerVersionNumber < 9000000)
                return;
            Dictionary<string, object> options = new Dictionary<string, object>();
            // The list holds two groups: the first has only SHOWPLAN_TEXT, and the second holds
            // every other option.
            defaultSessionOptions.Add(options);
            options.Add(ShowplanTextSqlName, false);

            options = new Dictionary<string, object>();
            defaultSessionOptions.Add(options);
            options.Add(RowCountSqlText, 0);
            options.Add(NoExecSqlText, false);
            options.Add(ParseOnlySqlText, false);
            options.Add(FmtOnlySqlText, false);
            options.Add(QueryGovernorCostLimitSqlText, 0);
            options.Add(StatisticsIoSqlText, false);
            options.Add(StatisticsTimeSqlText, false);
            options.Add(DeadlockPrioritySqlText, 0);
            options.Add(TransactionIsolatonLevelSqltext, "READ COMMITTED");


            // One round trip returns the packed option bits, TEXTSIZE and LOCK_TIMEOUT; each is
            // read by its column alias.
            command.CommandText = "SELECT @@options as 'options', @@textsize AS 'textsize', @@lock_timeout as 'lock_timeout'";
            IDataReader reader = null;
            try
            {
                reader = command.ExecuteReader();
                if (reader.Read())
                {
                    // The packed value is split into booleans by ParseGlobalOptions. Its keys
                    // differ from the defaults added above, so Add does not hit a duplicate key.
                    int sessionOptions = reader.GetInt32(reader.GetOrdinal("options"));

                    ParseGlobalOptions(options, sessionOptions);

                    options.Add(TextSizeSqlText, reader.GetInt32(reader.GetOrdinal("textsize")));
                    options.Add(LockTimeoutSqlText, reader.GetInt32(reader.GetOrdinal("lock_timeout")));
                }
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        private static void ParseGlobalOptions(Dictionary<string, object> options, int sessionOptions)
        {
            // Each option reads one bit. For example, 5496 = 4096+1024+256+64+32+16+8 sets
            // CONCAT_NULL_YIELDS_NULL, ANSI_NULL_DFLT_ON, QUOTED_IDENTIFIER, ARITHABORT,
            // ANSI_NULLS, ANSI_PADDING and ANSI_WARNINGS and leaves the rest false. Bit 1 is not
            // read.
            options.Add(ImplicitTransactionsSqlText, (2 & sessionOptions) == 2);
            options.Add(CloseCursorSqlText, (4 & sessionOptions) == 4);
            options.Add(AnsiWarningsSqlText, (8 & sessionOptions) == 8);
            options.Add(AnsiPaddingSqlText, (16 & sessionOptions) == 16);
            options.Add(AnsiNullsSqlText, (32 & sessionOptions) == 32);
            options.Add(ArithAbortSqlText, (64 & sessionOptions) == 64);
            options.Add(ArithIgnoreSqlText, (128 & sessionOptions) == 128);
            options.Add(QuotedIdentifierSqlText, (256 & sessionOptions) == 256);
            options.Add(NoCountSqlText, (512 & sessionOptions) == 512);
            options.Add(AnsiNullDfltOnSqlText, (1024 & sessionOptions) == 1024);
            options.Add(AnsiNullDfltOffSqlText, (2048 & sessionOptions) == 2048);
            options.Add(ConcatNynSqlText, (4096 & sessionOptions) == 4096);
            options.Add(NumericRoundAbortSqlText, (8192 & sessionOptions) == 8192);
            options.Add(XactAbortSqlText, (16384 & sessionOptions) == 16384);
        }
		#endregion
        #region Fields
        
        /// <summary>
        /// Source of connection strings, commands and locked connections; null only after the
        /// parameterless constructor.
        /// </summary>
        IDataConnectionSupport connectionSupport;
        
        string serverVersion = String.Empty;
        /// <summary>
        /// Lazily derived from serverVersion; 0 doubles as "not computed".
        /// </summary>
        int serverVersionNumber = 0;
        string serverVersionShort = String.Empty;
        string serverName = String.Empty;
        int serverEngineNumber = 0;
        bool ansiQuotes;
        bool isSqlServer64bit = false;
        /// <summary>
        /// Assigned only through SetProperty, so it stays null until then.
        /// </summary>
        string defaultDataPath;
        string defaultBackupPath;
        string defaultSchema = "dbo";
        string currentLogin = String.Empty;
        string currentUser = String.Empty;
        private string[] principals;
        List<Dictionary<string, object>> defaultSessionOptions = new List<Dictionary<string, object>>();
        /// <summary>
        /// Default schema per database name, filled by GetDefaultSchema, including the "dbo"
        /// fallback after failures.
        /// </summary>
        private Dictionary<string, string> defaultSchemas = new Dictionary<string, string>();
        private string[] collations;
        private string defaultCollation;

        #endregion

        #region SQL-Process Options
        /// <summary>
        /// Key for the ROWCOUNT session option, defaulted to 0 in SaveSessionOptions.
        /// </summary>
        internal const string RowCountSqlText = "ROWCOUNT";
        /// <summary>
        /// Returns the current value of the TEXTSIZE option. 
        /// </summary>
        internal const string TextSizeSqlText = "TEXTSIZE";
        /// <summary>
        /// Turns off the message returned at the end of each statement that states how many rows were affected. 
        /// </summary>
        internal const string NoCountSqlText = "NOCOUNT";
        /// <summary>
        /// Compiles and validates but does not execute each statement.
        /// </summary>
        internal const string NoExecSqlText = "NOEXEC";                
        /// <summary>
        /// Key for the PARSEONLY session option, defaulted to false in SaveSessionOptions.
        /// </summary>
        internal const string ParseOnlySqlText = "PARSEONLY";
        /// <summary>
        /// Specifies the behavior of the concatenation operator (+) when it operates with NULL operands.
        /// </summary>
        internal const string ConcatNynSqlText = "CONCAT_NULL_YIELDS_NULL";
        /// <summary>
        /// The query terminates when an overflow or divide-by-zero error occurs during query execution.
        /// </summary>
        internal const string ArithAbortSqlText = "ARITHABORT";
        /// <summary>
        /// Returns only column metadata for the results of a query. 
        /// </summary>
        internal const string FmtOnlySqlText = "FMTONLY";
        /// <summary>
        /// Returns detail information about the proposed plan for the query.
        /// </summary>
        internal const string ShowplanTextSqlName = "SHOWPLAN_TEXT";
        /// <summary>
        /// Returns timing data for each query step.
        /// </summary>
        internal const string StatisticsTimeSqlText = "STATISTICS TIME";
        /// <summary>
        /// Returns I/O statistics for each query step.
        /// </summary>
        internal const string StatisticsIoSqlText = "STATISTICS IO";
        /// <summary>
        /// Sets the default transaction locking behavior.
        /// </summary>
        internal const string TransactionIsolatonLevelSqltext = "TRANSACTION ISOLATION LEVEL";
        /// <summary>
        /// Specifies that the current session is low-priority in the event of a deadlock.  
        /// </summary>
        internal const string DeadlockPrioritySqlText = "DEADLOCK_PRIORITY";
        /// <summary>
        /// Specifies how long, in milliseconds, a statement waits for a lock to be released.
        /// </summary>
        internal const string LockTimeoutSqlText = "LOCK_TIMEOUT";
        /// <summary>
        /// Key for the QUERY_GOVERNOR_COST_LIMIT session option, defaulted to 0 in
        /// SaveSessionOptions.
        /// </summary>
        internal const string QueryGovernorCostLimitSqlText = "QUERY_GOVERNOR_COST_LIMIT";
        /// <summary>
        /// Specifies the behavior in the session of the SQL-92 QUOTED_IDENTIFIER setting.
        /// </summary>
        internal const string QuotedIdentifierSqlText = "QUOTED_IDENTIFIER";
        /// <summary>
        /// Specifies the default NULL as the default in CREATE TABLE and ALTER TABLE statements for any data types that are explicitly defined as allowing null values.
        /// </summary>
        internal const string AnsiNullDfltOnSqlText = "ANSI_NULL_DFLT_ON";
        /// <summary>
        /// Sets IMPLICIT_TRANSACTIONS ON for the session.
        /// </summary>
        internal const string ImplicitTransactionsSqlText = "IMPLICIT_TRANSACTIONS";
        /// <summary>
        /// Specifies that when a transaction is committed, all cursors opened within the transaction are closed. 
        /// </summary>
        internal const string CloseCursorSqlText = "CURSOR_CLOSE_ON_COMMIT";
        /// <summary>
        /// Fixed-length columns that allow Null values are padded to their defined length.
        /// </summary>
        internal const string AnsiPaddingSqlText = "ANSI_PADDING";
        /// <summary>
        /// Specifies warning messages when null values appear in aggregate functions. 
        /// </summary>
        internal const string AnsiWarningsSqlText = "ANSI_WARNINGS";
        internal const string AnsiNullsSqlText = "ANSI_NULLS";
        private const string ArithIgnoreSqlText = "ARITHIGNORE";
        private const string AnsiNullDfltOffSqlText = "ANSI_NULL_DFLT_OFF";
        private const string NumericRoundAbortSqlText = "NUMERIC_ROUNDABORT";
        private const string XactAbortSqlText = "XACT_ABORT";


        #endregion
    }
}
