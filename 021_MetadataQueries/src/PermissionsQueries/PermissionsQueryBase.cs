/*
 * Loads SQL Server permission grants, principal extended properties and numbered procedure bodies
 * from catalog views into object models. Each query class supplies SQL through GetQuery and turns
 * each result row into a model in Read, which hands it to AddModel. PermissionsQueryBase fills one
 * SqlPermissionModel per row with state, permission name, owner, grantee and root parent.
 * Subclasses override GetQuery and ReadTarget to shape the target reference for servers,
 * databases, schema-level objects with optional columns, and data types. BeforeFetch must run
 * before Read, because it loads RootModel or the principal collections that Read depends on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
namespace PermissionsQueries
{
	/// <summary>
	/// The target type chooses which catalog view and permission class the shared query joins. The
	/// root type chooses the parent model and which principal kinds the owner and grantee may
	/// resolve to.
	/// </summary>
	internal class PermissionsQueryBase : CollectionQueryBase
	{
		/// <summary>
		/// Kind of object the permission is granted on; it drives GetQueryParameters and the type
		/// of the target reference built in ReadTarget.
		/// </summary>
		private DbObjectType targetType;
		/// <summary>
		/// Kind of model loaded into RootModel and set as each permission's parent; Server switches
		/// owner and grantee lookups to server roles and logins.
		/// </summary>
		private DbObjectType rootType;
		/// <summary>
		/// Null until BeforeFetch runs; Read and DatabasePermissionsQuery.ReadTarget both
		/// dereference it.
		/// </summary>
		protected IDbObjectModel RootModel;
		/// <summary>
		/// Builds the query name from the enum value's name, so Schema gives "SchemaPermissions",
		/// and always roots the permissions at the database.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PermissionsQueryBase(DbObjectType targetType)
			: this(string.Format("{0}Permissions", targetType), targetType, DbObjectType.Database)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected PermissionsQueryBase(string name, DbObjectType targetType, DbObjectType rootType)
			: base(name)
		{
			this.targetType = targetType;
			this.rootType = rootType;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void BeforeFetch()
		{
			base.BeforeFetch();
			// Comes after base.BeforeFetch because it reads from Context; Read then uses this one
			// root model for every row.
			RootModel = Context.GetRootModel(rootType);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string name)
		{
			// The #class_id#, #view_name# and #column_name# placeholders are filled from
			// GetQueryParameters, so one template covers every target kind; for Schema, class 3
			// rows are joined to sys.schemas on schema_id. Rows with major_id of 0 or less are
			// excluded, and the inner join drops permissions whose target row is missing.
			return FormatQuery(
@"SELECT
  p.state,
  p.permission_name,
  t.name as target_name,
  sp.name AS grantee,
  ssp.name AS owner_name
FROM (SELECT * FROM sys.database_permissions WITH (NOLOCK) WHERE class = #class_id#) AS p
INNER JOIN sys.database_principals sp WITH (NOLOCK) ON sp.principal_id = p.grantee_principal_id
INNER JOIN sys.#view_name# t WITH (NOLOCK) ON t.#column_name# = p.major_id
LEFT JOIN sys.database_principals ssp WITH (NOLOCK) ON ssp.principal_id = p.grantor_principal_id
WHERE p.major_id > 0
ORDER BY sp.name", GetQueryParameters());
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader reader)
		{
			SqlPermissionModel permission = new SqlPermissionModel(new ObjectModelName(Context.NameConverter), GetLocation());
			// Owner and grantee names are resolved only among these kinds: server roles and logins
			// under a server root, and database roles, application roles and users otherwise.
			DbObjectType principalTypes = ((rootType == DbObjectType.Server) ? (DbObjectType.ServerRole | DbObjectType.Login) : (DbObjectType.DatabaseRole | DbObjectType.ApplicationRole | DbObjectType.User));
			permission.Permission = reader.GetString(reader.GetOrdinal("permission_name"));
			permission.State = ParsePermissionState(reader.GetString(reader.GetOrdinal("state")));
			permission.Owner = CreateLocalReference(reader.GetString(reader.GetOrdinal("owner_name")), principalTypes, "ObjectOwner");
			permission.Grantee = CreateLocalReference(reader.GetString(reader.GetOrdinal("grantee")), principalTypes, "Grantee");
			// Every permission hangs under the single root model, carrying its name, its type and
			// the model object itself.
			permission.Parent = new DbObjectReference
			{
				Name = RootModel.Name,
				Type = RootModel.Type,
				Object = RootModel
			};
			// The target is read last so overrides can adjust the finished reference, and the
			// model is then added with no collection type.
			ReadTarget(reader, permission);
			AddModel(permission, null);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void ReadTarget(IDataReader reader, SqlPermissionModel permission)
		{
			string targetName = string.Empty;
			// When IsAzure() holds, a database-level target is named after
			// Context.DefaultDatabase and not after the row, so every database permission points
			// at that one database.
			if (IsAzure() && targetType == DbObjectType.Database)
			{
				targetName = Context.DefaultDatabase;
			}
			else
			{
				targetName = reader.GetString(reader.GetOrdinal("target_name"));
			}
			// The reference takes targetType as its type, so for the server query, which passes
			// Unknown, the target type stays Unknown.
			permission.Target = CreateLocalReference(targetName, targetType, null);
		}
		/// <summary>
		/// Maps the target type to a permission class value, a sys catalog view and that view's key
		/// column, which major_id is matched against. Any type not listed falls back to class 1
		/// with sys.objects and object_id. The three keys must match the placeholder names in the
		/// base GetQuery template, and all values are strings.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private KeyValuePair<string, object>[] GetQueryParameters()
		{
			string classId;
			string viewName;
			string columnName;
			if (targetType == DbObjectType.Database)
			{
				classId = "0";
				viewName = "databases";
				columnName = "database_id";
			}
			else if (targetType == DbObjectType.Schema)
			{
				classId = "3";
				viewName = "schemas";
				columnName = "schema_id";
			}
			else if (targetType == DbObjectType.DatabasePrincipals)
			{
				classId = "4";
				viewName = "database_principals";
				columnName = "principal_id";
			}
			else if (targetType == DbObjectType.Assembly)
			{
				classId = "5";
				viewName = "assemblies";
				columnName = "assembly_id";
			}
			else if (targetType == DbObjectType.AllDataTypes)
			{
				classId = "6";
				viewName = "types";
				columnName = "user_type_id";
			}
			else if (targetType == DbObjectType.XmlSchemaCollection)
			{
				classId = "10";
				viewName = "xml_schema_collections";
				columnName = "xml_collection_id";
			}
			else if (targetType == DbObjectType.MessageType)
			{
				classId = "15";
				viewName = "service_message_types";
				columnName = "message_type_id";
			}
			else if (targetType == DbObjectType.Contract)
			{
				classId = "16";
				viewName = "service_contracts";
				columnName = "service_contract_id";
			}
			else if (targetType == DbObjectType.Service)
			{
				classId = "17";
				viewName = "services";
				columnName = "service_id";
			}
			else if (targetType == DbObjectType.RemoteServiceBinding)
			{
				classId = "18";
				viewName = "remote_service_bindings";
				columnName = "remote_service_binding_id";
			}
			else if (targetType == DbObjectType.Route)
			{
				classId = "19";
				viewName = "routes";
				columnName = "route_id";
			}
			else if (targetType == DbObjectType.FulltextCatalog)
			{
				classId = "23";
				viewName = "fulltext_catalogs";
				columnName = "fulltext_catalog_id";
			}
			else if (targetType == DbObjectType.SymmetricKey)
			{
				classId = "24";
				viewName = "symmetric_keys";
				columnName = "symmetric_key_id";
			}
			else if (targetType == DbObjectType.Certificate)
			{
				classId = "25";
				viewName = "certificates";
				columnName = "certificate_id";
			}
			else if (targetType == DbObjectType.AsymmetricKey)
			{
				classId = "26";
				viewName = "asymmetric_keys";
				columnName = "asymmetric_key_id";
			}
			else if (targetType == DbObjectType.Server)
			{
				classId = "100";
				viewName = "schemas";
				columnName = "schema_id";
			}
			else if (targetType == DbObjectType.ServerPrincipals)
			{
				classId = "101";
				viewName = "servers";
				columnName = "server_id";
			}
			else if (targetType == DbObjectType.Endpoint)
			{
				classId = "105";
				viewName = "endpoints";
				columnName = "endpoint_id";
			}
			else
			{
				classId = "1";
				viewName = "objects";
				columnName = "object_id";
			}
			return new KeyValuePair<string, object>[]
			{
				new KeyValuePair<string, object>("class_id", classId),
				new KeyValuePair<string, object>("view_name", viewName),
				new KeyValuePair<string, object>("column_name", columnName)
			};
		}
		/// <summary>
		/// Matches the single-letter state codes exactly and case-sensitively: "W" gives WithGrant,
		/// "D" gives Deny and "G" gives Grant. Anything else, including padded or empty strings,
		/// yields Unknown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected static PermissionState ParsePermissionState(string state)
		{
			if (state == "W")
			{
				return PermissionState.WithGrant;
			}
			if (state == "D")
			{
				return PermissionState.Deny;
			}
			if (state == "G")
			{
				return PermissionState.Grant;
			}
			return PermissionState.Unknown;
		}
	}
}
namespace ServerPermissions
{
	using PermissionsQueries;

	/// <summary>
	/// Passes Unknown as the target type and Server as the root, so owner and grantee resolve to
	/// server roles and logins.
	/// </summary>
	internal class ServerPermissionsQuery : PermissionsQueryBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ServerPermissionsQuery()
			: base("ServerPermissions", DbObjectType.Unknown, DbObjectType.Server)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string name)
		{
			// Returned without FormatQuery, so GetQueryParameters is not consulted. target_name is
			// the grantee's own name, which makes each target a reference to the grantee
			// principal; both principal joins are inner, so rows without a matching grantor are
			// dropped.
			return
@"SELECT
  p.state,
  p.permission_name,
  sp.name AS target_name,
  sp.name AS grantee,
  ssp.name AS owner_name
FROM sys.server_permissions p WITH (NOLOCK)
INNER JOIN sys.server_principals sp WITH (NOLOCK) ON sp.principal_id = p.grantee_principal_id
INNER JOIN sys.server_principals ssp WITH (NOLOCK) ON ssp.principal_id = p.grantor_principal_id
ORDER BY sp.name";
		}
	}
}
namespace DatabasePermissions
{
	using PermissionsQueries;

	/// <summary>
	/// Both the target and the root are the database, and the constructor gives the query its own
	/// name instead of the formatted one.
	/// </summary>
	internal class DatabasePermissionsQuery : PermissionsQueryBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DatabasePermissionsQuery()
			: base("DatabasePermissions", DbObjectType.Database, DbObjectType.Database)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string name)
		{
			// Unlike the base template, this uses a left join to sys.databases and has no major_id
			// filter, so a row can come back with no database name.
			return
@"SELECT
  p.state,
  p.permission_name,
  t.name as target_name,
  sp.name AS grantee,
  ssp.name AS owner_name
FROM (SELECT * FROM sys.database_permissions WITH (NOLOCK) WHERE class = 0) AS p
INNER JOIN sys.database_principals sp WITH (NOLOCK) ON sp.principal_id = p.grantee_principal_id
LEFT JOIN sys.databases t WITH (NOLOCK) ON t.database_id = p.major_id
LEFT JOIN sys.database_principals ssp WITH (NOLOCK) ON ssp.principal_id = p.grantor_principal_id
ORDER BY sp.name";
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ReadTarget(IDataReader reader, SqlPermissionModel permission)
		{
			base.ReadTarget(reader, permission);
			// When the target reference exists but its name is null or empty, it takes the root
			// database model's name; the cast requires the reference built by CreateLocalReference
			// to be a DbObjectReference.
			if (permission.Target != null && string.IsNullOrEmpty(permission.Target.Name))
			{
				((DbObjectReference)permission.Target).Name = RootModel.Name;
			}
		}
	}
}
namespace ObjectPermissions
{
	using PermissionsQueries;

	/// <summary>
	/// Covers permissions on schema-level objects and their columns; the target is linked to its
	/// schema and, for column grants, to a column reference.
	/// </summary>
	internal class ObjectPermissionsQuery : PermissionsQueryBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ObjectPermissionsQuery()
			: base("ObjectsPermissions", DbObjectType.SchemaLevelObjects, DbObjectType.Database)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string name)
		{
			// The left join to sys.columns on minor_id yields column_name only for column-level
			// grants and null for object-level rows.
			return
@"SELECT
  p.state,
  p.permission_name,
  s.name as target_schema,
  o.name as target_name,
  o.type as target_type,
  c.name as column_name,
  sp.name AS grantee,
  ssp.name AS owner_name
FROM (SELECT * FROM sys.database_permissions WITH (NOLOCK) WHERE class = 1) AS p
INNER JOIN sys.database_principals sp WITH (NOLOCK) ON sp.principal_id = p.grantee_principal_id
INNER JOIN sys.objects o WITH (NOLOCK) ON o.object_id = p.major_id
INNER JOIN sys.schemas s WITH (NOLOCK) ON s.schema_id = o.schema_id
LEFT JOIN sys.columns c WITH (NOLOCK) ON c.object_id = p.major_id AND c.column_id = p.minor_id
LEFT JOIN sys.database_principals ssp WITH (NOLOCK) ON ssp.principal_id = p.grantor_principal_id
WHERE p.major_id > 0 OR p.minor_id > 0
ORDER BY sp.name";
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ReadTarget(IDataReader reader, SqlPermissionModel permission)
		{
			base.ReadTarget(reader, permission);
			IDbObjectReference dbObjectReference = permission.Target;
			// The schema parent is set first on the same reference that the column step then takes
			// as its parent.
			dbObjectReference.Parent = CreateSchemaReference(reader);
			permission.TargetColumn = CreateColumnReference(dbObjectReference, reader);
			// Order matters: CreateColumnReference may set the type to TableSource, but a catalog
			// code that resolves to a known type overwrites it. If the code resolves to Unknown, a
			// column grant keeps TableSource and an object grant keeps SchemaLevelObjects.
			DbObjectType dbObjectType = CollectionQueryBase.TypeFromCatalogCode(reader.GetString(reader.GetOrdinal("target_type")), false);
			if (dbObjectType != DbObjectType.Unknown)
			{
				dbObjectReference.Type = dbObjectType;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IDbObjectReference CreateSchemaReference(IDataReader reader)
		{
			return new DbObjectReference
			{
				Name = reader.GetString(reader.GetOrdinal("target_schema")),
				Type = DbObjectType.Schema
			};
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IDbObjectReference CreateColumnReference(IDbObjectReference target, IDataReader reader)
		{
			// Null and empty column names both mean an object-level permission, which returns null
			// and leaves the target's type alone.
			string columnName = reader.IsDBNull(reader.GetOrdinal("column_name")) ? null : reader.GetString(reader.GetOrdinal("column_name"));
			if (string.IsNullOrEmpty(columnName))
			{
				return null;
			}
			DbObjectReference dbObjectReference = new DbObjectReference();
			dbObjectReference.Name = columnName;
			dbObjectReference.Type = DbObjectType.Column;
			dbObjectReference.Parent = target;
			// This changes the shared target reference itself, so the permission's Target is also
			// retyped as TableSource.
			target.Type = DbObjectType.TableSource;
			return dbObjectReference;
		}
	}
}
namespace DataTypePermissions
{
	using PermissionsQueries;

	/// <summary>
	/// Uses the public constructor, so the query is named from AllDataTypes and rooted at the
	/// database.
	/// </summary>
	internal class DataTypePermissionsQuery : PermissionsQueryBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DataTypePermissionsQuery()
			: base(DbObjectType.AllDataTypes)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string name)
		{
			// Adds schema_name so that ReadTarget can place each type under its schema.
			return
@"SELECT
  p.state,
  p.permission_name,
  SCHEMA_NAME(t.schema_id) as schema_name,
  t.name as target_name,
  sp.name AS grantee,
  ssp.name AS owner_name
FROM (SELECT * FROM sys.database_permissions WITH (NOLOCK) WHERE class = 6) AS p
INNER JOIN sys.database_principals sp WITH (NOLOCK) ON sp.principal_id = p.grantee_principal_id
INNER JOIN sys.types t WITH (NOLOCK) ON t.user_type_id = p.major_id
LEFT JOIN sys.database_principals ssp WITH (NOLOCK) ON ssp.principal_id = p.grantor_principal_id
WHERE p.major_id > 0
ORDER BY sp.name";
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ReadTarget(IDataReader reader, SqlPermissionModel permission)
		{
			base.ReadTarget(reader, permission);
			// Replaces the type reference's parent with a local schema reference built from the
			// row's schema_name.
			permission.Target.Parent = CreateLocalReference(reader.GetString(reader.GetOrdinal("schema_name")), DbObjectType.Schema, null);
		}
	}
}
namespace PrincipalProperties
{
	using Devart.SytaTor.Repository;

	/// <summary>
	/// Attaches principal extended properties of class 4 to user and database role models that are
	/// already loaded, matched by principal name.
	/// </summary>
	internal class PrincipalExtendedPropertiesQuery : CollectionQueryBase
	{
		private IDescribeModelCollection users;
		/// <summary>
		/// Search positions that are passed by ref into FindModelByName and kept between rows; they
		/// start at zero.
		/// </summary>
		private int userIndex;
		private IDescribeModelCollection databaseRoles;
		private int roleIndex;
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PrincipalExtendedPropertiesQuery()
			: base("PrincipalExtendedProperties")
		{
		}
		/// <summary>
		/// These type codes count as users; a code that is in neither this set nor the role set
		/// makes Read skip the row.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsUserType(string type)
		{
			return type == "S" || type == "U" || type == "G" || type == "C" || type == "K";
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsRoleType(string type)
		{
			return type == "A" || type == "R";
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void BeforeFetch()
		{
			base.BeforeFetch();
			// Both collections must be loaded here, because Read searches them for each row.
			users = Context.GetCollection(this, DbObjectType.User);
			databaseRoles = Context.GetCollection(this, DbObjectType.DatabaseRole);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string name)
		{
			// Ordered by principal name and then property name, so rows for one principal arrive
			// together and principals arrive in name order.
			return
@"SELECT
  dp.name AS principal_name,
  dp.type,
  p.class,
  p.name,
  p.value AS property_value,
  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,
  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,
  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,
  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,
  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength
FROM sys.extended_properties AS p WITH(NOLOCK)
JOIN sys.database_principals AS dp WITH(NOLOCK) ON p.major_id = dp.principal_id
WHERE p.class = 4 
ORDER BY
  dp.name,
  p.name";
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader reader)
		{
			SqlExtendedPropertyModel property = CreateExtendedPropertyModel(reader);
			string principalName = reader.GetString(reader.GetOrdinal("principal_name"));
			// Trimmed before comparison so that a padded type code still matches the single
			// letters.
			string type = reader.GetString(reader.GetOrdinal("type")).Trim();
			IDbObjectModel dbObjectModel = null;
			if (IsUserType(type))
			{
				dbObjectModel = DataReaderHelper.FindModelByName(users, principalName, ref userIndex);
			}
			else if (IsRoleType(type))
			{
				dbObjectModel = DataReaderHelper.FindModelByName(databaseRoles, principalName, ref roleIndex);
			}
			// A property is dropped without error when its principal type is neither user nor
			// role, or when no model with that name is found.
			if (dbObjectModel != null)
			{
				// RootUID and ParentUID are copied from the matched model, so the property links
				// to that user or role.
				property.RootUID = dbObjectModel.RootUID;
				property.ParentUID = dbObjectModel.UID;
				property.Parent = CreateLocalReference(principalName, dbObjectModel.Type, null);
				AddModel(property, null);
			}
		}
	}
}
namespace ProcedureBodies
{
	/// <summary>
	/// Loads numbered stored procedure bodies, one model per number, each with its schema, name and
	/// encryption flag.
	/// </summary>
	internal class ProcedureNumberedBodiesQuery : CollectionQueryBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ProcedureNumberedBodiesQuery()
			: base("ProcedureNumberedBodies")
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string name)
		{
			if (IsAzure())
			{
				// Left joins keep numbered rows even without a matching procedure or schema, and
				// the ordering keeps each procedure's numbered bodies adjacent.
				return
@"SELECT
  n.object_id AS object_id,
  procedure_number,
  definition,
  s.name AS schema_name,
  p.name AS procedure_name,
  COALESCE(OBJECTPROPERTY(p.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted
FROM
  sys.numbered_procedures AS n WITH(NOLOCK)
LEFT JOIN
  sys.procedures AS p WITH(NOLOCK)
  ON n.object_id = p.object_id
LEFT JOIN
  sys.schemas AS s WITH(NOLOCK)
  ON p.schema_id = s.schema_id
ORDER BY
  schema_name,
  procedure_name,
  procedure_number";
			}
			return
@"SELECT
  n.object_id AS object_id,
  procedure_number,
  definition,
  s.name AS schema_name,
  p.name AS procedure_name,
  COALESCE(OBJECTPROPERTY(p.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted
FROM
  sys.numbered_procedures AS n WITH(NOLOCK)
LEFT JOIN
  sys.procedures AS p WITH(NOLOCK)
  ON n.object_id = p.object_id
LEFT JOIN
  sys.schemas AS s WITH(NOLOCK)
  ON p.schema_id = s.schema_id
ORDER BY
  schema_name,
  procedure_name,
  procedure_number";
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader reader)
		{
			SqlProcedureModel procedure = new SqlProcedureModel(new ObjectModelName(Context.NameConverter), GetLocation());
			string procedureName = reader.GetString(reader.GetOrdinal("procedure_name"));
			string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
			procedure.Name = procedureName;
			// Convert.ToInt32 accepts whatever numeric type the provider returns for
			// procedure_number.
			procedure.Number = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("procedure_number")));
			// The parent reference is built from the schema and procedure names with the Procedure
			// type.
			procedure.Parent = CreateSchemaReference(schemaName, procedureName, DbObjectType.Procedure, null);
			// The query coalesces encrypted to 0, so a procedure that finds no match reads as not
			// encrypted; false is the default passed to the helper.
			procedure.IsEncrypted = DataReaderHelper.GetValueOrDefault(reader, "encrypted", false);
			// A DBNull definition is stored as null instead of being read, because GetString fails
			// on DBNull.
			procedure.SetCachedString(2, reader.IsDBNull(reader.GetOrdinal("definition")) ? null : reader.GetString(reader.GetOrdinal("definition")), GetPropertiesCache());
			// Added with the Procedure collection type, unlike the permission models, which pass
			// null.
			AddModel(procedure, DbObjectType.Procedure);
		}
	}
}
