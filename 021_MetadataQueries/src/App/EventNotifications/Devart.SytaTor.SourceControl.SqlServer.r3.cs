/*
 * Reads SQL Server metadata into object models: each reader supplies a query over the catalog
 * views (or the older system tables) and turns each result row into model changes. The
 * event-notification reader attaches extended properties and moves each notification under the
 * queue it targets. The service-contract reader adds contract references to services loaded
 * earlier. The symmetric-key, trigger-order and user readers build or update models, choosing a
 * query by server capability and reading only the columns that query returns. ServerReaderSet
 * registers the instance, database and schema readers and then adds the grouped readers in a fixed
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;



namespace App.EventNotifications {
	/// <summary>
	/// Reads extended properties of event notifications; rows are ordered by parent id,
	/// notification name and property name.
	/// </summary>
	internal class EventNotificationPropertyReader : DbObjectReaderBase {
		
		/// <summary>
		/// The WHERE test en.object_id &gt; 0 is false when the LEFT JOIN to
		/// sys.event_notifications finds no match, so only properties of existing notifications are
		/// returned. string_value is filled only for numeric or decimal values, and dbcollation
		/// only when the value has a collation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public EventNotificationPropertyReader()
            :
                base(Devart.SytaTor.DbObjectType.EventNotification, "SELECT\r\n  en.parent_id,\r\n  p.class,\r\n  en.name as parent,\r\n  SCHEMA_NAME(q.schema_id) as schema_name,\r\n  q.name as queue_name,\r\n  p.name,\r\n  p.value as property_value,\r\n  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,\r\n  en.object_id,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation\r\nFROM\r\n  sys.extended_properties AS p WITH(NOLOCK)\r\nLEFT JOIN\r\n  sys.event_notifications AS en WITH(NOLOCK)\r\n  ON p.major_id = en.object_id\r\nLEFT JOIN\r\n  sys.service_queues AS q WITH(NOLOCK)\r\n  ON en.parent_id = q.object_id\r\nWHERE\r\n  p.class = 1 AND\r\n  p.minor_id = 0 AND\r\n  en.object_id > 0\r\nORDER BY\r\n  en.parent_id,\r\n  en.name,\r\n  p.name")
            {
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Read(IDataReader reader, SqlExtendedPropertyModel property) {
			// The queue lookup below writes to property.Parent.Parent, so it relies on
			// property.Parent being set once this base call returns.
			base.Read(reader, property);
			// queue_name comes through a LEFT JOIN, so it is null when the notification's parent
			// id matches no queue; null and empty both skip the re-parenting.
			string queueName = reader.IsDBNull(reader.GetOrdinal("queue_name")) ? null : reader.GetString(reader.GetOrdinal("queue_name"));
			if ((string.IsNullOrEmpty(queueName) == false)) {
				// schema_name comes from the same queue row, so it is read only after a queue name
				// has been found.
				string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
				// For example, schema dbo and queue Q1 make the model found for dbo.Q1, of type
				// Queue, the notification's parent.
				property.Parent.Parent = FindObjectModel(schemaName, queueName, DbObjectType.Queue, null);
			}
		}
	}
}

namespace App.ServiceContracts {
	
	
    /// <summary>
    /// Links each service to the contracts it uses, one row per service and contract pair.
    /// </summary>
    internal class ServiceContractReader : SqlObjectReaderBase {
		
		/// <summary>
		/// Filled in BeforeFetch; Read looks services up here, so BeforeFetch must run before the
		/// first row.
		/// </summary>
		private Devart.SytaTor.Repository.IDescribeModelCollection services;
		
		/// <summary>
		/// Kept across rows and passed by reference to FindByName, so the lookup position carries
		/// from one row to the next; the query orders rows by service id, which keeps each
		/// service's contracts together.
		/// </summary>
		private int serviceIndex;
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ServiceContractReader()
            :
                base("ServiceContract")
        {
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string databaseName) {
			// Only usages with service_id above 65535 are returned, and contracts of one service
			// come out sorted by name.
			return "SELECT\r\n  ss.name AS service_name,\r\n  c.name AS contract_name\r\nFROM\r\n  sys.service_contract_usages AS scu WITH(NOLOCK)\r\nINNER JOIN sys.service_contracts as c WITH(NOLOCK)\r\n  ON scu.service_contract_id = c.service_contract_id\r\nLEFT JOIN sys.services AS ss\r\n  ON ss.service_id = scu.service_id\r\nWHERE\r\n  scu.service_id > 65535\r\nORDER BY\r\n  scu.service_id, c.name";
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void BeforeFetch() {
			base.BeforeFetch();
			// Loads the already-read Service models after the base preparation has run.
			services = Context.GetCollection(this, DbObjectType.Service);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader reader) {
			// For a row with service S1 and contract C1, the service found by name S1 gains a
			// Contract reference to C1.
			ReaderValueHelper.FindByName(services, reader.GetString(reader.GetOrdinal("service_name")), ref serviceIndex).AddReference(CreateReference(reader.GetString(reader.GetOrdinal("contract_name")), DbObjectType.Contract, "Contract"));
		}
	}
}

namespace App.SymmetricKeys {
	
	
    /// <summary>
    /// Builds one symmetric key model per row of sys.symmetric_keys, with the owner taken from the
    /// matching database principal.
    /// </summary>
    internal class SymmetricKeyReader : SqlKeyReaderBase {
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SymmetricKeyReader()
            :
                base("SymmetricKey")
        {
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string databaseName) {
			if (SupportsCatalogViews()) {
				return "SELECT\r\n  sk.name,\r\n  p.name AS owner,\r\n  sk.key_algorithm\r\nFROM\r\n  sys.symmetric_keys AS sk WITH(NOLOCK)\r\nLEFT JOIN sys.database_principals AS p WITH(NOLOCK)\r\n  ON p.principal_id = sk.principal_id\r\nORDER BY sk.name";
			}
			// There is no query for servers without catalog views, so using this reader there
			// throws.
			throw new NotSupportedException();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader reader) {
			// The algorithm is set on the new model first; the shared Read(key, reader) then fills
			// the remaining fields from the same row.
			SqlSymmetricKeyModel key = new SqlSymmetricKeyModel(new ObjectModelName(Context.NameConverter), GetDatabaseModel());
			key.Algorithm = ParseAlgorithm(reader.GetString(reader.GetOrdinal("key_algorithm")));
            Read(key, reader);
        }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Devart.SytaTor.SymmetricAlgorithm ParseAlgorithm(string algorithm) {
			// Trimming and upper-casing let a value such as " a1 " match the A1 case.
			string code = algorithm.Trim().ToUpper();
            switch (code) {
                case "D":
                    return Devart.SytaTor.SymmetricAlgorithm.D;
                case "D3":
                    return Devart.SytaTor.SymmetricAlgorithm.D3;
                case "DT":
                    return Devart.SytaTor.SymmetricAlgorithm.Dt;
                case "R2":
                    return Devart.SytaTor.SymmetricAlgorithm.R2;
                case "R4":
                    return Devart.SytaTor.SymmetricAlgorithm.R4;
                case "RX":
                    return Devart.SytaTor.SymmetricAlgorithm.Rx;
                case "DX":
                    return Devart.SytaTor.SymmetricAlgorithm.Dx;
                case "A1":
                    return Devart.SytaTor.SymmetricAlgorithm.A1;
                case "A2":
                    return Devart.SytaTor.SymmetricAlgorithm.A2;
                case "A3":
                    return Devart.SytaTor.SymmetricAlgorithm.A3;
            }
            // Any code not listed maps to None instead of throwing.
            return Devart.SytaTor.SymmetricAlgorithm.None;
        }
	}
}

namespace App.TriggerOrders {
	
	
    /// <summary>
    /// Fills the first and last firing order of triggers on tables and views, keyed by trigger
    /// event.
    /// </summary>
    internal class TriggerOrderReader : SqlTriggerReaderBase {
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TriggerOrderReader()
            :
                base(DbObjectType.Schema | DbObjectType.Trigger, "TriggersOrder")
        {
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string databaseName) {
			// {0} is replaced by the type codes of tables and views, so only triggers on those
			// objects are read. The catalog-view query returns one row per trigger and event; the
			// older query returns one row per trigger with separate flags for insert, update and
			// delete.
			return string.Format(SupportsCatalogViews() == true 
                    ? 
                    "SELECT\r\n  schemas.name AS schema_name,\r\n  triggers.name AS trigger_name,\r\n  trigger_events.type_desc AS event_type,\r\n  trigger_events.is_first AS is_first,\r\n  trigger_events.is_last AS is_last\r\nFROM sys.triggers as triggers\r\n  INNER JOIN sys.trigger_events as trigger_events WITH(NOLOCK)\r\n    ON triggers.object_id = trigger_events.object_id\r\n  INNER JOIN sys.objects AS objects WITH(NOLOCK)\r\n    ON objects.object_id = triggers.parent_id\r\n  INNER JOIN sys.schemas AS schemas WITH(NOLOCK)\r\n    ON schemas.schema_id = objects.schema_id\r\nWHERE\r\n  RTRIM(objects.type) IN ({0}) AND parent_class = 1\r\nORDER BY schemas.name, triggers.name"
                    : 
                    "SELECT\r\n  users.name AS schema_name,\r\n  objects.name AS trigger_name,\r\n  OBJECTPROPERTY(objects.id, 'ExecIsInsertTrigger')      as is_insert,\r\n  OBJECTPROPERTY(objects.id, 'ExecIsUpdateTrigger')      as is_update,\r\n  OBJECTPROPERTY(objects.id, 'ExecIsDeleteTrigger')      as is_delete,\r\n  OBJECTPROPERTY(objects.id, 'ExecIsFirstInsertTrigger') as is_first_insert,\r\n  OBJECTPROPERTY(objects.id, 'ExecIsLastInsertTrigger')  as is_last_insert,\r\n  OBJECTPROPERTY(objects.id, 'ExecIsFirstUpdateTrigger') as is_first_update,\r\n  OBJECTPROPERTY(objects.id, 'ExecIsLastUpdateTrigger')  as is_last_update,\r\n  OBJECTPROPERTY(objects.id, 'ExecIsFirstDeleteTrigger') as is_first_delete,\r\n  OBJECTPROPERTY(objects.id, 'ExecIsLastDeleteTrigger')  as is_last_delete\r\nFROM dbo.sysobjects as objects WITH(NOLOCK)\r\n  INNER JOIN dbo.sysusers AS users WITH(NOLOCK) ON objects.uid = users.uid\r\n  INNER JOIN dbo.sysobjects AS owners WITH(NOLOCK) ON owners.id = objects.parent_obj\r\nWHERE\r\n  objects.type = 'TR' AND RTRIM(owners.type) IN ({0})\r\nORDER BY users.name, objects.name", 
                SqlObjectReaderBase.GetTypeCodes(DbObjectType.Table | DbObjectType.View));
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader reader) {
			string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
			string triggerName = reader.GetString(reader.GetOrdinal("trigger_name"));
			// Rows whose trigger is not found, or is not a SqlTriggerModel, are ignored.
			SqlTriggerModel trigger = (FindTrigger(triggerName, schemaName) as SqlTriggerModel);
			if ((trigger != null)) {
				Dictionary<SqlTriggerEvent, TriggerOrder> orders = trigger.TriggerOrders;
				// The dictionary is created once and kept on the trigger, so later rows for the
				// same trigger add their events to it.
				if ((orders == null)) {
					trigger.TriggerOrders = (orders = new Dictionary<SqlTriggerEvent, TriggerOrder>());
				}
				// The return keeps catalog-view rows away from the per-event flag columns below,
				// which only the older query returns.
				if (SupportsCatalogViews()) {
					SqlTriggerEvent triggerEvent = SqlTriggerEvent.FromString(reader.GetString(reader.GetOrdinal("event_type")));
					// The indexer replaces any order stored earlier for the same event.
					orders[triggerEvent] = SqlObjectReaderBase.ReadTriggerOrder(reader, "is_first", "is_last");
					return;
				}
				// Each event flag guards its own first and last columns, so a trigger that fires
				// on insert and update gets two entries.
				if (reader.GetBoolean(reader.GetOrdinal("is_insert"))) {
					orders[SqlTriggerEvent.Insert] = SqlObjectReaderBase.ReadTriggerOrder(reader, "is_first_insert", "is_last_insert");
				}
				if (reader.GetBoolean(reader.GetOrdinal("is_update"))) {
					orders[SqlTriggerEvent.Update] = SqlObjectReaderBase.ReadTriggerOrder(reader, "is_first_update", "is_last_update");
				}
				if (reader.GetBoolean(reader.GetOrdinal("is_delete"))) {
					orders[SqlTriggerEvent.Delete] = SqlObjectReaderBase.ReadTriggerOrder(reader, "is_first_delete", "is_last_delete");
				}
			}
		}
	}
}

namespace App.Users {
	
	
    /// <summary>
    /// Builds one user model per database principal of type U, S, G, C or K, or per non-role row of
    /// sysusers on older servers.
    /// </summary>
    internal class UserReader : SqlUserReaderBase {
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public UserReader()
            :
                base("Users")
        {
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string databaseName) {
			// Checks run in order Azure, contained users, catalog views, then the older sysusers
			// table. The Azure query returns no login_name, authentication_type or
			// default_language columns.
			if (IsAzureDatabase()) {
				return "SELECT\r\n    dp.name AS name,\r\n    CASE WHEN dp.type IN ('U', 'G') THEN 1 ELSE 0 END AS is_windows_user,\r\n    null AS certificate_name,\r\n    null AS asym_key_name,\r\n    dp.default_schema_name AS default_schema\r\nFROM sys.database_principals AS dp WITH (NOLOCK)\r\nWHERE dp.type IN ('U', 'S', 'G', 'C', 'K')";
			}
			if (SupportsContainedUsers()) {
				return "SELECT\r\n    dp.name AS name,\r\n    CASE WHEN dp.type IN ('U', 'G') THEN 1 ELSE 0 END AS is_windows_user,\r\n    suser_sname(dp.sid) AS login_name,\r\n    cert.name AS certificate_name,\r\n    ak.name AS asym_key_name,\r\n    dp.authentication_type AS authentication_type,\r\n    dp.default_schema_name AS default_schema,\r\n    dp.default_language_name AS default_language\r\nFROM sys.database_principals AS dp WITH (NOLOCK)\r\nLEFT JOIN sys.certificates AS cert  WITH (NOLOCK) ON cert.sid = dp.sid\r\nLEFT JOIN sys.asymmetric_keys AS ak  WITH (NOLOCK) ON ak.sid = dp.sid\r\nWHERE dp.type IN ('U', 'S', 'G', 'C', 'K')";
			}
			if (SupportsCatalogViews()) {
				return "SELECT\r\n    dp.name AS name,\r\n    CASE WHEN dp.type IN ('U', 'G') THEN 1 ELSE 0 END AS is_windows_user,\r\n    suser_sname(dp.sid) AS login_name,\r\n    cert.name AS certificate_name,\r\n    ak.name AS asym_key_name,\r\n    dp.default_schema_name AS default_schema\r\nFROM sys.database_principals AS dp WITH (NOLOCK)\r\nLEFT JOIN sys.certificates AS cert  WITH (NOLOCK) ON cert.sid = dp.sid\r\nLEFT JOIN sys.asymmetric_keys AS ak  WITH (NOLOCK) ON ak.sid = dp.sid\r\nWHERE dp.type IN ('U', 'S', 'G', 'C', 'K')";
			}
			// Roles and application roles are excluded, and certificate, asymmetric key and
			// default schema are always NULL here.
			return "SELECT\r\n    name,\r\n    CASE WHEN isntuser = 1 OR isntgroup = 1 THEN 1 ELSE 0 END AS is_windows_user,\r\n    suser_sname(sid) AS login_name,\r\n    NULL AS certificate_name,\r\n    NULL AS asym_key_name,\r\n    NULL AS default_schema\r\nFROM dbo.sysusers WITH (NOLOCK)\r\nWHERE issqlrole = 0 AND isapprole = 0";
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader reader) {
            SqlUserModel user = new SqlUserModel(new ObjectModelName(Context.NameConverter), GetDatabaseModel());
            user.Name = reader.GetString(reader.GetOrdinal("name"));
			// The flag is 1 for types U and G, or in the older query for NT users and groups.
			user.IsWindowUser = reader.GetInt32(reader.GetOrdinal("is_windows_user")) != 0;
            // login_name is not in the Azure query, so it is read only on other servers, with
            // string.Empty as the fallback.
            if (!IsAzureDatabase()) {
                user.LoginName = ReaderValueHelper.GetValueOrDefault<string>(reader, "login_name", string.Empty);
			}
			user.CertificateName = ReaderValueHelper.GetValueOrDefault<string>(reader, "certificate_name", string.Empty);
			user.AsymmetricKey = ReaderValueHelper.GetValueOrDefault<string>(reader, "asym_key_name", string.Empty);
            // default_language and authentication_type exist only in the contained-users query.
            // GetQuery picks the Azure query first, so both checks are needed before these columns
            // are read.
            if (SupportsContainedUsers() && !IsAzureDatabase())
            {
				user.DefaultLanguage = ReaderValueHelper.GetValueOrDefault<string>(reader, "default_language", string.Empty);
				// Only database authentication (type 2) counts as having a password. This column is
				// present only in the contained-users query.
				user.HasPassword = reader.GetInt32(reader.GetOrdinal("authentication_type")) == 2;
            }
			// A missing default schema is passed on as an empty string.
			SetDefaultSchema(user, ReaderValueHelper.GetValueOrDefault<string>(reader, "default_schema", string.Empty));
            
            // The finished user is added only after all of its fields are set.
            AddModel(user, null);
        }
	}
}

namespace App.ServerReaders {
	
	
    /// <summary>
    /// Registers every reader for one server read, with the database and schema readers shared by
    /// the grouped helpers.
    /// </summary>
    internal class ServerReaderSet : ServerReaderSetBase {
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void FillServerReaders(Devart.SytaTor.Repository.IServerReaderContext context) {
			DatabaseReader databaseReader;
			SchemaObjectReader schemaReader;
			// The instance reader is added first and only when the read is not limited to a
			// database.
			if ((IsDatabaseOnly(context) == false)) {
				InstanceReader instanceReader = new InstanceReader();
				context.AddReader(instanceReader);
			}
			databaseReader = new DatabaseReader();
			schemaReader = new SchemaObjectReader();
			// The schema reader is given the database reader's name before either is registered.
			schemaReader.SetDatabaseName(databaseReader.Name);
			// Readers are registered in call order; later groups that take both readers come after
			// the schema groups they follow here.
			context.AddReader(databaseReader);
			context.AddReader(schemaReader);
			AddDatabaseReaders1(context, databaseReader);
			AddDatabaseReaders2(context, databaseReader);
			AddDatabaseReaders3(context, databaseReader);
			// AddDatabaseReaders4 runs twice, first with true and then with false.
			AddDatabaseReaders4(context, databaseReader, true);
			AddDatabaseReaders4(context, databaseReader, false);
			AddDatabaseReaders5(context, databaseReader);
			AddSchemaReaders1(context, schemaReader);
			AddSchemaReaders2(context, schemaReader);
			AddSchemaReaders3(context, schemaReader);
			AddSchemaReaders4(context, schemaReader);
			AddSchemaReaders5(context, schemaReader);
			AddSchemaReaders6(context, schemaReader);
			AddDatabaseReaders6(context, databaseReader);
			AddDependentReaders1(context, databaseReader, schemaReader);
			AddSchemaReaders7(context, schemaReader);
			AddSchemaReaders8(context, schemaReader);
			AddDependentReaders2(context, databaseReader, schemaReader);
			AddSchemaReaders9(context, schemaReader);
			AddDatabaseReaders7(context, databaseReader);
			AddDatabaseReaders8(context, databaseReader);
			AddDatabaseReaders9(context, databaseReader);
			AddDatabaseReaders10(context, databaseReader);
			AddDatabaseReaders11(context, databaseReader);
			AddDependentReaders3(context, databaseReader, schemaReader);
			AddDatabaseReaders12(context, databaseReader);
			AddDatabaseReaders13(context, databaseReader);
			AddDatabaseReaders14(context, databaseReader);
			AddDatabaseReaders15(context, databaseReader);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ServerReaderSet() {
		}
	}
}
