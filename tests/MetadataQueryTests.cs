using System;
using System.Data;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.SytaTor.Repository.Describe;
using Devart.SytaTor.SqlServer;
using Xunit;

namespace Tests
{
  /// <summary>
  /// 021's metadata queries on 007's describe context, wired as 021's ServerReaderProvider wires them and read as 007's
  /// mapper reads them (BeforeFetch, each row, AfterFetch), on rows of my own where the server's answer would stand.
  /// </summary>
  public class MetadataQueryTests
  {
    private static IServerReader Create(string name) =>
      (IServerReader)Activator.CreateInstance(typeof(ServerReaderContext).Assembly.GetType(name));

    private static void Fetch(IServerReader reader, string columns, params object[][] rows)
    {
      var table = new DataTable();
      string[] names = columns.Split(',');
      for (int i = 0; i < names.Length; i++)
        table.Columns.Add(names[i], rows[0][i] == null ? typeof(string) : rows[0][i].GetType());
      foreach (object[] row in rows)
        table.Rows.Add(row.Select(v => v ?? DBNull.Value).ToArray());
      reader.BeforeFetch();
      using (IDataReader data = table.CreateDataReader())
        while (data.Read())
          reader.Read(data);
      reader.AfterFetch();
    }

    private static ServerReaderContext CreateContext()
    {
      var container = new IocContainer();
      container.SetDefaultNativeContainer();
      container.Register<DbObjectUIDGenerator, IDbObjectUIDGenerator>();
      container.Register<SqlServerNameConverter, ISchemaObjectNameConverter>();
      var database = new DbObjectModel(DbObjectType.Database, "shop") { UID = "db:shop" };
      var context = new ServerReaderContext(container);
      typeof(ServerReaderContext).GetProperty("Info").SetValue(context, new ModelLoadUpInfo(database));
      context.SetRootModel(database);
      return context;
    }

    [Fact]
    public void TableIndexesAreReadWithTheirKeysAndColumns()
    {
      ServerReaderContext context = CreateContext();
      IServerReader indexes = Create("MetadataQueries.TableIndexes.TableIndexConstraintQuery");
      IServerReader columns = (IServerReader)Activator.CreateInstance(typeof(ServerReaderContext).Assembly.GetType("SqlServerIndexes.IndexColumnsLoader"), DbObjectType.Table);
      columns.GetType().GetMethod("AddDependency").Invoke(columns, new object[] { indexes.Name });
      context.AddReader(indexes);
      context.AddReader(columns);
      string query = indexes.GetQuery("shop");
      Assert.Contains("AND o.type IN ('U', 'IT')", query);
      Assert.DoesNotContain("#if", query);

      Fetch(indexes, "schema_name,parent_name,name,type,is_system_named,index_type,is_unique,fill_factor,filter_definition,file_group",
        new object[] { "sales", "orders", "ix_orders_total", "IX", false, (byte)2, false, (byte)0, "[total]>(0)", "" },
        new object[] { "sales", "orders", "pk_orders", "PK", false, (byte)1, true, (byte)80, null, "PRIMARY" });
      Fetch(columns, "schema_name,object_name,index_name,column_name,is_descending,is_partitioning_column,is_included_column",
        new object[] { "sales", "orders", "ix_orders_total", "total", true, false, false },
        new object[] { "sales", "orders", "ix_orders_total", "note", false, false, true },
        new object[] { "sales", "orders", "pk_orders", "id", false, false, false });

      var pk = context.Models.OfType<SqlRelationalIndexModel>().Single(m => m.Name == "pk_orders");
      Assert.Equal(new object[] { true, true, 80, "PRIMARY", "orders", "sales" }, new object[] { pk.IsClustered, pk.IsUnique, pk.Fillfactor, pk.Storage.Name, pk.Parent.Name, pk.Parent.Parent.Name });
      var key = context.Models.OfType<SqlUniqueKeyModel>().Single();
      Assert.Equal(new object[] { "pk_orders", true, "pk_orders" }, new object[] { key.Name, key.IsPrimary, key.RelatedIndex.Name });
      Assert.Equal(new[] { "id" }, pk.References.Where(r => r.Description == "TargetColumns").Select(r => r.Name));
      var ix = context.Models.OfType<SqlRelationalIndexModel>().Single(m => m.Name == "ix_orders_total");
      Assert.Equal(new object[] { false, "[total]>(0)", SortDirection.Descending, "note" },
        new object[] { ix.IsClustered, ix.FilterPredicate, ix.SortOrders["total"], ix.References.Single(r => r.Description == "IncludedColumns").Name });
      Assert.Null(ix.Storage);
    }

    [Fact]
    public void ServicesAreReadWithTheirOwnerQueueContractsAndProperties()
    {
      ServerReaderContext context = CreateContext();
      IServerReader services = Create("ServiceModelQueries.ServiceModelQuery");
      IServerReader usage = Create("ServiceContractUsageQueries.ServiceContractUsageQuery");
      IServerReader properties = Create("ServiceExtendedProperties.ServicePropertiesQuery");
      usage.GetType().GetMethod("AddDependency").Invoke(usage, new object[] { services.Name });
      foreach (IServerReader reader in new[] { services, usage, properties })
        context.AddReader(reader);
      Assert.Contains("s.service_id > 65535", services.GetQuery("shop"));

      Fetch(services, "service_id,name,owner,queue_name,queue_schema",
        new object[] { 65536, "orders_svc", "clerk", "orders_q", "sales" }, new object[] { 65537, "audit_svc", "dbo", "audit_q", "dbo" });
      Fetch(usage, "service_name,contract_name", new object[] { "orders_svc", "order_contract" },
        new object[] { "orders_svc", "cancel_contract" }, new object[] { "audit_svc", "audit_contract" });
      Fetch(properties, "parent,name,property_value,collation,basetype,precision,scale,maxlength",
        new object[] { "orders_svc", "MS_Description", "Takes orders", null, "nvarchar", 0, 0, 24 });

      var orders = context.Models.OfType<SqlServiceModel>().Single(m => m.Name == "orders_svc");
      Assert.Equal("db:shop", orders.ParentUID);
      Assert.Equal("clerk", orders.GetReference("Owner").Name);
      var queue = orders.GetReference("Queue");
      Assert.Equal(new[] { "orders_q", "sales" }, new[] { queue.Name, queue.Parent.Name });
      Assert.Equal(new[] { "order_contract", "cancel_contract" }, orders.References.Where(r => r.Description == "Contract").Select(r => r.Name));
      Assert.Single(context.Models.OfType<SqlServiceModel>().Single(m => m.Name == "audit_svc").References, r => r.Description == "Contract");
      var property = context.Models.OfType<SqlExtendedPropertyModel>().Single();
      Assert.Equal(new object[] { "Takes orders", "orders_svc", DbObjectType.Service }, new object[] { property.Value, property.Parent.Name, property.Parent.Type });
    }

    [Fact]
    public void TriggersAreReadWithTheirTargetEventsAndOrders()
    {
      ServerReaderContext context = CreateContext();
      IServerReader dml = Create("DmlTriggers.DmlTriggerReader"), ddl = Create("DdlTriggers.DdlTriggerReader"), events = Create("TriggerEventsQueries.TriggerEvents");
      events.GetType().GetMethod("AddDependency").Invoke(events, new object[] { ddl.Name });
      foreach (IServerReader reader in new[] { dml, ddl, events })
        context.AddReader(reader);
      Assert.Contains("RTRIM(o.type) IN ('U','V')", dml.GetQuery("shop"));

      const string trigger = "trigger_name,trigger_definition,encrypted,assembly_name,execute_as,uses_ansi_nulls,is_disabled,is_not_for_replication,is_instead_of_trigger,after_tr";
      Fetch(dml, "schema_name,parent_object_name,parent_object_type,ins_event,upd_event,del_event," + trigger,
        new object[] { "sales", "orders", "U", 1, 1, null, "orders_audit", "CREATE TRIGGER orders_audit ...", false, null, null, true, true, false, false, 1 },
        new object[] { "sales", "open_orders", "V", 1, null, null, "open_orders_ins", "CREATE TRIGGER open_orders_ins ...", false, null, "clerk", true, false, true, true, 0 });
      Fetch(ddl, trigger, new object[] { "no_drops", "CREATE TRIGGER no_drops ON DATABASE ...", false, null, null, true, false, false, false, 1 });
      Fetch(events, "type_desc,trigger_name,is_first,is_last",
        new object[] { "DROP_TABLE", "no_drops", true, false }, new object[] { "ALTER_TABLE", "no_drops", false, false });

      var audit = context.Models.OfType<SqlTriggerModel>().Single(m => m.Name == "orders_audit");
      Assert.Equal(new object[] { "orders", DbObjectType.Table, "sales", "sales", "AFTER", false }, new object[] { audit.Target.Name, audit.Target.Type, audit.Target.Parent.Name, audit.Parent.Name, audit.ExecutionTime, audit.Enabled });
      Assert.Equal(SqlTriggerEvent.Insert | SqlTriggerEvent.Update, audit.ExecutionEvents);
      Assert.Equal("CREATE TRIGGER orders_audit ...", audit.Properties.GetProperty<string>((byte)ObjectProperty.SourceText));
      var insert = context.Models.OfType<SqlTriggerModel>().Single(m => m.Name == "open_orders_ins");
      Assert.Equal(new object[] { DbObjectType.View, "INSTEAD OF", "clerk", true }, new object[] { insert.Target.Type, insert.ExecutionTime, insert.ExecuteAs, insert.IsNotForReplication });
      Assert.Equal(SqlTriggerEvent.Insert, insert.ExecutionEvents);
      var noDrops = context.Models.OfType<SqlTriggerModel>().Single(m => m.Name == "no_drops");
      Assert.Equal(new object[] { "shop", "db:shop" }, new object[] { noDrops.Parent.Name, noDrops.ParentUID });
      Assert.Equal(SqlTriggerEvent.FromString("DROP_TABLE") | SqlTriggerEvent.FromString("ALTER_TABLE"), noDrops.ExecutionEvents);
      Assert.Equal(new[] { TriggerOrder.First, TriggerOrder.None }, new[] { noDrops.TriggerOrders[SqlTriggerEvent.FromString("DROP_TABLE")], noDrops.TriggerOrders[SqlTriggerEvent.FromString("ALTER_TABLE")] });
    }

    [Fact]
    public void TableTypeColumnsAndCheckConstraintsAreReadUnderTheirType()
    {
      ServerReaderContext context = CreateContext();
      IServerReader types = Create("TableTypesQueries.TableTypes"), columns = Create("SqlServer.TableTypeColumns.TableTypeColumnReader");
      IServerReader checks = Create("SqlServer.TableTypeConstraints.TableTypeCheckConstraintReader");
      columns.GetType().GetMethod("AddDependency").Invoke(columns, new object[] { types.Name });
      foreach (IServerReader reader in new[] { types, columns, checks })
        context.AddReader(reader);
      Fetch(types, "schema_name,name", new object[] { "sales", "order_lines" });
      Fetch(columns, "schema_name,object_name,column_name,user_type,type_schema_name,type_precision,type_scale,type_length,is_nullable,is_rowguidcol,is_identity,identity_seed,identity_increment,is_unique,is_computed,computed_text,is_persisted,is_not_for_replication,collation,is_filestream,is_sparse,is_xml_column_set",
        new object[] { "sales", "order_lines", "id", "int", "sys", (byte)10, (byte)0, 4, false, false, true, 1, 1, 1, false, null, null, 0, null, false, false, false },
        new object[] { "sales", "order_lines", "price", "decimal", "sys", (byte)10, (byte)2, 9, true, false, false, null, null, 0, false, null, null, 0, null, false, false, false });
      var type = context.Models.OfType<SqlTableTypeModel>().Single();
      var id = type.Members.OfType<SqlColumnModel>().First();
      Assert.Equal(new object[] { "id", "int", false, true, 1L, true }, new object[] { id.Name, id.DataType.Name, id.Nullable, id.IsIdentity, id.IdentitySeed, id.IsUnique });
      Assert.Equal(new[] { "price", "10", "2" }, new[] { type.Members.OfType<SqlColumnModel>().Last().Name }.Concat(((DataTypeReference)type.Members.OfType<SqlColumnModel>().Last().DataType).Sizes.Select(x => x.ToString())));
      string query = checks.GetQuery("shop");
      Assert.Contains("fsd.parent_object_id IS NULL", query);
      Assert.DoesNotContain("#if", query);

      Fetch(checks, "schema_name,column_name,parent_name,name,is_system_named,is_not_for_replication,is_disabled,is_not_trusted,check_definition,is_system",
        new object[] { "sales", "qty", "order_lines", "ck_qty", false, false, true, false, "([qty]>(0))", null });

      var check = context.Models.OfType<SqlCheckConstraintModel>().Single();
      Assert.Equal(new object[] { "ck_qty", "([qty]>(0))", false, "order_lines", "sales" }, new object[] { check.Name, check.LogicalExpression, check.Enabled, check.Parent.Name, check.Parent.Parent.Name });
    }

    [Fact]
    public void ForeignKeyColumnsReferToTheColumnsOfTheReferencedTable()
    {
      ServerReaderContext context = CreateContext();
      IServerReader keys = Create("ForeignKeys.ForeignKeyLoader"), columns = Create("ForeignKeyColumns.ForeignKeyColumnLoader");
      columns.GetType().GetMethod("AddDependency").Invoke(columns, new object[] { keys.Name });
      context.AddReader(keys);
      context.AddReader(columns);
      Fetch(keys, "schema_name,parent_name,referenced_schema,referenced_table,name,is_system_named,delete_referential_action_desc,update_referential_action_desc,referenced_constraint,is_not_for_replication,is_disabled,is_not_trusted,is_system",
        new object[] { "sales", "orders", "crm", "customers", "fk_orders_customer", false, "NO_ACTION", "NO_ACTION", "pk_customers", false, false, false, false });
      Fetch(columns, "schema_name,table_name,foreign_key,column_name,referenced_column_name",
        new object[] { "sales", "orders", "fk_orders_customer", "customer_id", "id" });

      var key = context.Models.OfType<SqlForeignKeyModel>().Single();
      Assert.Equal(new[] { "customer_id", "orders" }, new[] { key.GetReference("FK_OwnColumn").Name, key.GetReference("FK_OwnColumn").Parent.Name });
      var referenced = key.GetReferencedColumns().Single();
      Assert.Equal(new[] { "id", "customers", "crm" }, new[] { referenced.Name, referenced.Parent.Name, referenced.Parent.Parent.Name });
    }

    private static void Server(ServerReaderContext context, int version, bool memoryOptimizedData = false)
    {
      var info = new Moq.Mock<IServerInformation>();
      info.SetupGet(i => i.ServerVersionNumber).Returns(version);
      info.Setup(i => i.GetProperty("IsSqlAzure")).Returns(false);
      info.As<IPropertyProvider>().Setup(p => p.IsPropertySupported("SupportsMemoryOptimizedData")).Returns(memoryOptimizedData);
      context.ServerInfo = info.Object;
    }

    // The log file has no filegroup (NULL from the left join); the data file's filegroup is its reference.
    [Fact]
    public void DatabaseFilesAreReadWithALogFileThatHasNoFilegroup()
    {
      ServerReaderContext context = CreateContext();
      IServerReader files = Create("DatabaseFiles.DatabaseFileLoader");
      context.AddReader(files);
      Fetch(files, "is_primary,filegroup_name,file_id,name,physical_name,size,max_size,growth,is_percent_growth",
        new object[] { true, "PRIMARY", 1, "shop", "shop.mdf", 1024, -1L, 128L, false },
        new object[] { false, null, 2, "shop_log", "shop_log.ldf", 256, -1L, 10L, true });

      var data = context.Models.OfType<SqlDbFileModel>().Single(f => f.Name == "shop");
      var log = context.Models.OfType<SqlDbFileModel>().Single(f => f.Name == "shop_log");
      Assert.Equal(new object[] { "PRIMARY", 0, true }, new object[] { data.References.Single(r => r.Type == DbObjectType.FileGroup).Name, log.References.Count(r => r.Type == DbObjectType.FileGroup), data.IsInitial });
    }

    // A table that is no file table has NULL file table columns, and durability is a tinyint (1: schema only).
    [Fact]
    public void TablesAreListedOnAServerWithMemoryOptimizedTables()
    {
      ServerReaderContext context = CreateContext();
      Server(context, 13000000, true);
      IServerReader tables = Create("SqlServer.TableListing.TableListingReader");
      context.AddReader(tables);
      Fetch(tables, "table_name,schema_name,directory_name,filename_collation,is_enabled,create_date,modify_date,is_memory_optimized,durability,text_filegroup,text_filegroup_default," +
        "filegroup,filegroup_default,partition_scheme,partition_column,filestream_filegroup,filestream_partition_scheme,filestream_filegroup_default,principal_name,lock_escalation,change_tracking,track_columns_updated,is_system_table",
        new object[] { "orders", "sales", null, null, null, new DateTime(2020, 1, 2), new DateTime(2020, 1, 3), false, (byte)0, "", true, "PRIMARY", true, "", "", "", "", true, "", "TABLE", false, false, false },
        new object[] { "carts", "sales", null, null, null, new DateTime(2020, 1, 2), new DateTime(2020, 1, 3), true, (byte)1, "", true, "", false, "", "", "", "", true, "", "TABLE", false, false, false });

      var orders = context.Models.OfType<SqlTableModel>().Single(t => t.Name == "orders");
      Assert.Equal(new object[] { "sales", null, false, false }, new object[] { orders.Parent.Name, orders.DirectoryName, orders.MemoryOptimization, orders.Durability });
      var carts = context.Models.OfType<SqlTableModel>().Single(t => t.Name == "carts");
      Assert.Equal(new object[] { true, true }, new object[] { carts.MemoryOptimization, carts.Durability });
    }

    // is_windows_user is an integer CASE result; authentication_type 1 is a user of a login, 2 a user with a password,
    // 3 a Windows user; a grant on a whole table has no column (NULL from the left join).
    [Fact]
    public void UsersAndTheirGrantsOnWholeTablesAreRead()
    {
      ServerReaderContext context = CreateContext();
      Server(context, 13000000);
      IServerReader users = Create("DatabaseUsersQueries.DatabaseUsers"), grants = Create("ObjectPermissions.ObjectPermissionsQuery");
      context.AddReader(users);
      context.AddReader(grants);
      Fetch(users, "name,is_windows_user,login_name,certificate_name,asym_key_name,authentication_type,default_schema,default_language",
        new object[] { "clerk", 0, "clerk", null, null, 1, "sales", "us_english" },
        new object[] { "shop_app", 0, null, null, null, 2, "dbo", "us_english" },
        new object[] { @"CORP\ann", 1, @"CORP\ann", null, null, 3, "dbo", "us_english" });
      Fetch(grants, "state,permission_name,target_schema,target_name,target_type,column_name,grantee,owner_name",
        new object[] { "G", "SELECT", "sales", "orders", "U", null, "clerk", "dbo" },
        new object[] { "G", "UPDATE", "sales", "orders", "U", "note", "clerk", "dbo" });

      var read = context.Models.OfType<SqlUserModel>().ToDictionary(u => u.Name);
      Assert.Equal(new[] { false, false, true }, new[] { read["clerk"].IsWindowUser, read["shop_app"].IsWindowUser, read[@"CORP\ann"].IsWindowUser });
      Assert.Equal(new[] { false, true, false }, new[] { read["clerk"].HasPassword, read["shop_app"].HasPassword, read[@"CORP\ann"].HasPassword });
      var select = context.Models.OfType<SqlPermissionModel>().Single(p => p.Permission == "SELECT");
      Assert.Equal(new object[] { "orders", DbObjectType.Table, "sales", null, "clerk" }, new object[] { select.Target.Name, select.Target.Type, select.Target.Parent.Name, select.TargetColumn, select.Grantee.Name });
      Assert.Equal("note", context.Models.OfType<SqlPermissionModel>().Single(p => p.Permission == "UPDATE").TargetColumn.Name);
    }

    // The source control's describe of a linked database (020's refresh step resolves "SourceControlServerReaderProvider"
    // from the SQL Server provider's container): 021's provider fills a server context with its readers, gated by the
    // server's version and Azure; the database reader makes the linked database the root of the readers after it, the
    // schemas and partition schemes and functions are kept under it, and the columns reader asks for the tables' type codes.
    [Fact]
    public void TheSourceControlDescribeReadsTheLinkedDatabaseAndItsSchemas()
    {
      var container = new IocContainer();
      container.SetDefaultNativeContainer();
      new Devart.SytaTor.Repository.IocModuleRegistration().Register(container);
      ((IIocModuleRegistration)Activator.CreateInstance(typeof(ServerReaderContext).Assembly.GetType("ServerReaders2.IocModuleRegistration"))).Register(container);
      container.Register<DbObjectUIDGenerator, IDbObjectUIDGenerator>();
      container.Register<SqlServerNameConverter, ISchemaObjectNameConverter>();
      var provider = container.Resolve<Devart.SytaTor.DbObjectModels.Describe.IServerReaderProvider>("SourceControlServerReaderProvider");
      ServerReaderContext Describe(int version, bool azure)
      {
        var info = new Moq.Mock<IServerInformation>();
        info.SetupGet(i => i.ServerVersionNumber).Returns(version);
        info.Setup(i => i.GetProperty("IsSqlAzure")).Returns(azure);
        IDbObjectModel server = provider.GetServerModel(null);
        server.UID = "server";
        var context = new ServerReaderContext(container) { ServerInfo = info.Object, DefaultDatabase = "shop" };
        typeof(ServerReaderContext).GetProperty("Info").SetValue(context, new ModelLoadUpInfo(server));
        context.SetRootModel(server);
        provider.FillReaders(context);
        return context;
      }
      Assert.Contains("Logins", Describe(13000000, false).Readers.Select(r => r.Name));
      Assert.DoesNotContain("Logins", Describe(13000000, true).Readers.Select(r => r.Name));
      Assert.DoesNotContain("SymmetricKey", Describe(8000000, false).Readers.Select(r => r.Name));

      ServerReaderContext context = Describe(9000000, false);
      IServerReader[] readers = context.Readers.ToArray();
      IServerReader databases = readers[1], schemas = readers[2], columns = readers.Single(r => r.Name == "Columns_" + DbObjectType.Table);
      Assert.Equal(new[] { "Databases", "Schemas" }, new[] { databases.Name, schemas.Name });
      Assert.Contains(databases.Name, schemas.DependsOn);
      Assert.Contains("WHERE db.name = N'shop'", databases.GetQuery("shop"));
      Assert.Contains("IN ('U'", columns.GetQuery("shop"));

      var row = new System.Collections.Generic.Dictionary<string, object>
      {
        ["name"] = "shop", ["compatibility_level"] = 90, ["collation_name"] = "Latin1_General_CI_AS", ["create_date"] = new DateTime(2020, 1, 2),
        ["page_verify"] = "CHECKSUM", ["recovery"] = "SIMPLE", ["user_access_desc"] = "MULTI_USER", ["principal_name"] = "sa",
        ["service_broker_guid"] = Guid.Empty, ["source_database_id"] = 0, ["is_read_only"] = true, ["is_ansi_nulls_on"] = true
      };
      foreach (string flag in ("is_auto_create_stats_on,is_auto_update_stats_on,is_ansi_null_default_on,is_ansi_padding_on,is_ansi_warnings_on,is_recursive_triggers_on,is_db_chaining_on," +
        "is_fulltext_enabled,is_auto_shrink_on,is_cursor_close_on_commit_on,is_cursor_default_local,is_arithabort_on,is_concat_null_yields_null_on,is_numeric_roundabort_on,is_quoted_identifier_on," +
        "is_auto_close_on,is_offline,is_restoring,is_recovering,is_recovery_pending,is_suspect,is_emergency,is_in_standby,is_auto_update_stats_async_on,is_date_correlation_on," +
        "is_parameterization_forced,is_trustworthy_on,is_broker_enabled,is_read_committed_snapshot_on,snapshot_isolation_state").Split(','))
        row[flag] = false;
      Fetch(databases, string.Join(",", row.Keys), row.Values.ToArray());
      Fetch(schemas, "name,principal_name", new object[] { "dbo", "dbo" }, new object[] { "sales", "clerk" });

      var database = context.Models.OfType<SqlDatabaseModel>().Single();
      Assert.Same(database, context.GetRootModel(DbObjectType.Database));
      Assert.Equal(new object[] { "Latin1_General_CI_AS", 90, true, true, "sa" }, new object[] { database.CollationName, database.CompatibilityLevel, database.IsReadOnly, database.IsAnsiNulls, database.GetReference("ObjectOwner").Name });
      var sales = context.Models.OfType<SqlSchemaModel>().Single(s => s.Name == "sales");
      Assert.Equal(new object[] { "shop", database.UID, "clerk" }, new object[] { sales.Parent.Name, sales.ParentUID, sales.GetReference("Owner").Name });

      IServerReader schemes = readers.Single(r => r.Name == "PartitionSchemes"), functions = readers.Single(r => r.Name == "PartitionFunctions");
      Assert.Contains(schemes.Name, functions.DependsOn);
      Fetch(schemes, "name,is_default,object_id,functionName,destination_type", new object[] { "ps_year", false, 65601, "pf_year", "FG" });
      Fetch(functions, "name,is_right_range,type_length,precision,scale,type_name,type_scale,type_precision,is_user_defined,type_schema_name",
        new object[] { "pf_year", true, 9, (byte)12, (byte)2, "decimal", (byte)0, (byte)18, false, "sys" });
      var function = context.Models.OfType<SqlPartitionFunctionModel>().Single();
      var type = function.References.OfType<DataTypeReference>().Single(); // beside its parent
      Assert.Equal(new object[] { PartitionSide.Right, "decimal", 12, 2, database.UID }, new object[] { function.RangeSide, type.Name, type.Sizes[0], type.Sizes[1], function.ParentUID });
      Assert.Equal("pf_year", context.Models.OfType<SqlPartitionSchemeModel>().Single().GetReference("Source").Name);
    }

    // 020's refresh of a linked database (RefreshRepositoryAlgorithmItem, the source control document's first step) as
    // far as it goes here: it describes the database through 007's repository and mapper with 021's provider, and
    // the SQL Server connection it opens (SqlClient, to this machine, where no server listens) fails: the step reports
    // the server's error to the document's error list and ends as aborted.
    [Fact]
    public void TheRefreshOfALinkedDatabaseReportsTheServersConnectionError()
    {
      System.Reflection.Assembly studio = typeof(ServerReaderContext).Assembly;
      Type Part(string name) => studio.GetType("Devart.SytaTor.SourceControl." + name, true);
      var container = new IocContainer();
      container.SetDefaultNativeContainer();
      new Devart.SytaTor.Repository.IocModuleRegistration().Register(container);
      ((IIocModuleRegistration)Activator.CreateInstance(studio.GetType("ServerReaders2.IocModuleRegistration"))).Register(container);
      ((IIocModuleRegistration)Activator.CreateInstance(studio.GetType("Devart.SytaTor.Repository.SqlServer.IocModuleRegistration"), true)).Register(container);
      new Devart.SytaTor.Compare.IocModuleRegistration().Register(container);
      container.Register<DbObjectUIDGenerator, IDbObjectUIDGenerator>();
      container.Register<SqlServerNameConverter, ISchemaObjectNameConverter>();
      var info = new Moq.Mock<IServerInformation>();
      info.SetupGet(i => i.ServerVersionNumber).Returns(13000000);
      info.Setup(i => i.GetProperty("IsSqlAzure")).Returns(false);
      Exception refused = null;
      var connection = new Moq.Mock<IDataConnectionSupport>();
      connection.SetupGet(c => c.ServerInformation).Returns(info.Object);
      connection.Setup(c => c.Open()).Callback(() =>
      {
        try { new System.Data.SqlClient.SqlConnection("Data Source=127.0.0.1,1433;User ID=sa;Password=none;Connect Timeout=5").Open(); }
        catch (Exception e) { refused = e; throw; }
      });
      // The link's connection as the SQL Server provider would make it (its data connection support; 037 is not in).
      var link = (Devart.SytaTor.SourceControl.IDatabaseToVersionControlLink)Activator.CreateInstance(Part("DatabaseToVersionControlLink"), true);
      link.UpdateConnection("Data Source=127.0.0.1,1433;User ID=sa", "local", Guid.Empty);
      link.Database = "shop";
      Part("DatabaseToVersionControlLink").GetField("_connection", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(link, connection.Object);
      var errors = new System.Collections.Generic.List<string>();
      var errorList = new Moq.Mock<IErrorProvider>();
      errorList.Setup(e => e.AddError(ErrorCategory.Error, Moq.It.IsAny<string>(), null, Moq.It.IsAny<object>())).Callback<ErrorCategory, string, string, object>((c, message, m, v) => errors.Add(message));
      object model = Activator.CreateInstance(Part("SourceControlModel"));
      Part("SourceControlModel").GetProperty("Link").SetValue(model, link);
      object properties = Activator.CreateInstance(Part("SourceControlProperties"), container, model);
      Part("SourceControlProperties").GetProperty("ErrorProvider").SetValue(properties, errorList.Object);
      object step = Activator.CreateInstance(Part("RefreshRepositoryAlgorithmItem"), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new[] { model, properties }, null);
      object database = Enum.Parse(Part("DataSourceType"), "Database");
      step.GetType().GetProperty("RepositorySourceType").SetValue(step, database);
      object task = Activator.CreateInstance(Part("TaskInfo"), Enum.Parse(Part("AlgorithmItemType"), "RefreshRepository"), database, Enum.Parse(Part("DataSourceType"), "None"));

      var aborted = Assert.Throws<System.Reflection.TargetInvocationException>(() => step.GetType().GetMethod("Execute").Invoke(step, new[] { System.Threading.CancellationToken.None, task }));
      Assert.True(aborted.InnerException is OperationCanceledException, aborted.InnerException.ToString());
      Assert.IsType<System.Data.SqlClient.SqlException>(refused);
      Assert.Equal(new[] { refused.Message }, errors);
      Assert.NotNull(Part("SourceControlProperties").GetProperty("DatabaseRepository").GetValue(properties));
    }
  }
}
