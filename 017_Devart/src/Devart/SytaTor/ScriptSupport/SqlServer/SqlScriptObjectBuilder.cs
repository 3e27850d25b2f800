/*
 * Turns parsed SQL Server statement fragments into object models for search property lists,
 * permissions, rules, signatures, logins and databases. Each setter gets a property name and a
 * parameter array and writes to the object currently being built. For a permission statement, the
 * setters collect state, grantees, target and permission names into the shared `permissions`
 * descriptor. ClosePermissions then expands that descriptor into separate permission models and
 * clears it. So all permission setters must run before ClosePermissions; once the descriptor is
 * null, both are no-ops.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.ScriptSupport.SqlServer
{
	public sealed partial class SqlScriptObjectBuilder : ScriptObjectBuilder
	{
		
		/// <summary>
		/// parameters[1] holds the name parts of the source list; any other property name is
		/// ignored.
		/// </summary>
		public void SetSearchPropertyListProperty(string propertyName, object[] parameters)
		{
			SqlSearchPropertyListModel objectModel = GetCurrentObject<SqlSearchPropertyListModel>();
			if (propertyName == "SearchPropertyList")
				objectModel.SourceList = CreateReference((IList<string>) parameters[1], null, DbObjectType.SearchPropertyList);
		}

		/// <summary>
		/// parameters[0] is the property name and parameters[1] a flat key/value list; the built
		/// property is only added to the model when the alter action later runs on it.
		/// </summary>
		public void SetSearchPropertyListAlterAction(object[] parameters)
		{
			var model = CurrentObject as IAlterObjectModel;
			SqlSearchProperty property = new SqlSearchProperty {
				Name = NameConverter.ClearStringQuotes(parameters[0].ToString())
			};

			var value = (IList<string>) parameters[1];

			// Keys sit at even indexes with their value right after, so ["property_int_id", "5"]
			// sets IntId to 5; unknown keys are skipped.
			for (int i = 0; i < value.Count; i += 2)
			{
				switch (value[i].ToLower())
				{
					case "property_set_guid":
						// The GUID and description have their string quotes removed before use,
						// while the integer id is parsed as written.
						property.SetGuid = Guid.Parse(NameConverter.ClearStringQuotes(value[i + 1]));
						break;

					case "property_int_id":
						property.IntId = int.Parse(value[i + 1]);
						break;

					case "property_description":
						property.Description = NameConverter.ClearStringQuotes(value[i + 1]);
						break;
				}
			}
			// Plain assignment replaces any alter action already set on the model, unlike the +=
			// chaining in SetDatabaseProperty.
			model.AlterAction = delegate(IDbObjectModel mdl) {
									var m = (SqlSearchPropertyListModel) mdl;
									m.SearchProperties.Add(property);
									return AlterActionType.None;
								};
		}

		private void SetPermissionProperty(string propertyName, object[] parameters)
		{
			// Property calls are ignored when no permission statement is open.
			if (permissions == null)
				return;

			if (propertyName == "State")
				permissions.State = GetState((string) parameters[1]);
			else if (propertyName == "Grantee")
				permissions.Grantees.Add((string) parameters[1]);
			else if (propertyName == "Target")
			{
				// Target columns and target class are optional; the as casts leave them null when
				// the parser passed something else.
				permissions.TargetNames = (IList<string>) parameters[1];
				permissions.TargetColumns = parameters[2] as IList<string>;
				permissions.TargetType = parameters[3] as string;
			}
			else if (propertyName == "Permission")
				permissions.Add((string) parameters[1], parameters[2] as IList<string>);
		}

		private PermissionState GetState(string name)
		{
			// Matching is case-insensitive, and any text other than grant, revoke or deny maps to
			// GrantsWithGrant.
			switch (name.ToLowerInvariant())
			{
				case "grant":
					return PermissionState.Grant;

				case "revoke":
					return PermissionState.Revoke;

				case "deny":
					return PermissionState.Deny;

				default:
					return PermissionState.GrantsWithGrant;
			}
		}

		/// <summary>
		/// Produces one permission model per grantee and permission name, plus one more per target
		/// column, all sharing the same target, parent, owner and state.
		/// </summary>
		private void ClosePermissions(Point endPosition)
		{	
			if (permissions == null)
				return;

			SqlPermissionModel current = GetCurrentObject<SqlPermissionModel>();

			DbObjectType targetType = GetTargetType();
			IDbObjectReference targetReference = permissions.TargetNames != null
													 ? CreateReference(NameConverter.ClearQuotes(permissions.TargetNames),
																	   null, targetType)
													 : null;

			// Target classes listed in ServerPermissionTargetType put the permission at server
			// level; the parent is then an empty-named server reference instead of the database
			// root.
			DbObjectType permissionsLevel = ServerPermissionTargetType.Contains(targetType)
												? DbObjectType.Server
												: DbObjectType.Database;
			IDbObjectReference parent = permissionsLevel == DbObjectType.Database
											? GetRootReference(new List<string>(0), permissionsLevel)
											: CreateReference(string.Empty, null, permissionsLevel);
			List<IDbObjectReference> targetColumns = GetColumnReferences(permissions.TargetColumns, targetReference);
			List<IDbObjectReference> grantees = GetGranteesReferences(permissionsLevel);
			// The owner is read before the loop because `current` is replaced by new models inside
			// it.
			IDbObjectReference owner = current.Owner;

			foreach (IDbObjectReference grantee in grantees)
			{
				foreach (PermissionDescriptor description in permissions.Permissions)
				{
					var permissionList = new List<SqlPermissionModel>();

					// The first entry is the statement-level permission; on the first pass it
					// reuses the existing model, later passes create a fresh one.
					permissionList.Add(GetPermission(ref current, endPosition));

					// Columns named in the target clause take precedence over columns given with a
					// single permission. For GRANT SELECT (a, b) ON t TO u this yields three
					// models: one for the table and one each for a and b.
					List<IDbObjectReference> columns = targetColumns.Count > 0
														   ? targetColumns
														   : GetColumnReferences(
															   description.Columns, targetReference);
					if (columns.Count > 0)
					{
						// A target with column permissions is retyped as a table source so the
						// column references resolve against it.
						targetReference.Type = DbObjectType.TableSource;
						// Clearing `current` before each column forces GetPermission to create a
						// separate model for it.
						current = null;
						foreach (IDbObjectReference column in columns)
						{
							SqlPermissionModel permission = GetPermission(ref current, endPosition);
							permission.TargetColumn = column;
							permissionList.Add(permission);
							current = null;
						}
					}

					foreach (SqlPermissionModel permission in permissionList)
					{
						permission.Grantee = grantee;
						permission.Owner = owner;
						permission.Parent = parent;
						permission.Permission = description.Name;
						permission.Target = targetReference;
						permission.State = permissions.State;

						AllocateObject(permission, false);
					}
					// Reset so the next permission name starts with a newly created model.
					current = null;
				}
			}

			permissions = null;
		}

		/// <summary>
		/// Returns the cached model if there is one. Otherwise it removes the current object at
		/// endPosition, starts a new one at the same start, creates a Permission model and stores
		/// it through the ref parameter, so every generated model shares the statement's start.
		/// </summary>
		private SqlPermissionModel GetPermission(ref SqlPermissionModel current, Point endPosition)
		{
			if (current != null)
				return current;

			ScriptLocation position = RemoveCurrentObject(endPosition).Location;
			StartObject(position.Span.Start);
			CreateDbObject("Permission", String.Empty, null);
			return current = GetCurrentObject<SqlPermissionModel>();
		}

		private List<IDbObjectReference> GetColumnReferences(IList<string> columns, IDbObjectReference parent)
		{
			// A null or empty list yields an empty result; each column's Parent is set to the
			// given target, which may be null.
			int number = columns != null ? columns.Count : 0;
			var result = new List<IDbObjectReference>(number);

			if (number > 0)
			{
				foreach (string target in columns)
				{
					IDbObjectReference column = CreateReference(target, null, DbObjectType.Column);
					column.Parent = parent;
					result.Add(column);
				}
			}

			return result;
		}

		private List<IDbObjectReference> GetGranteesReferences(DbObjectType parentType)
		{
			// Grantees resolve to database principals at database level and to server principals
			// otherwise.
			DbObjectType type = parentType == DbObjectType.Database
									? DbObjectType.DatabasePrincipals
									: DbObjectType.ServerPrincipals;
			var granteesReferences = new List<IDbObjectReference>(permissions.Grantees.Count);
			foreach (string item in permissions.Grantees)
			{
				granteesReferences.Add(CreateReference(item, null, type));
			}
			return granteesReferences;
		}

		
		private DbObjectType GetTargetType()
		{
			// Spaces are removed and case is lowered, so "APPLICATION ROLE" matches
			// ApplicationRole.
			string value = permissions.TargetType != null ? permissions.TargetType.Replace(" ", "").ToLower() : null;
			if (value == "ApplicationRole".ToLower())
				return DbObjectType.ApplicationRole;
			if (value == "Role".ToLower())
				return DbObjectType.DatabaseRole;
			if (value == "Assembly".ToLower())
				return DbObjectType.Assembly;
			if (value == "AsymmetricKey".ToLower())
				return DbObjectType.AsymmetricKey;
			if (value == "AvailabilityGroup".ToLower())
				return DbObjectType.AvailabilityGroup;
			if (value == "SymmetricKey".ToLower())
				return DbObjectType.SymmetricKey;
			if (value == "Certificate".ToLower())
				return DbObjectType.Certificate;
			if (value == "Contract".ToLower())
				return DbObjectType.Contract;
			if (value == "EndPoint".ToLower())
				return DbObjectType.Endpoint;
			if (value == "FullTextCatalog".ToLower())
				return DbObjectType.FulltextCatalog;
			if (value == "FullTextStoplist".ToLower())
				return DbObjectType.FulltextStoplist;
			if (value == "Login".ToLower())
				return DbObjectType.Login;
			if (value == "MessageType".ToLower())
				return DbObjectType.MessageType;
			if (value == "type")
				return DbObjectType.AllDataTypes;
			if (value == "RemoteServiceBinding".ToLower())
				return DbObjectType.RemoteServiceBinding;
			if (value == "Route".ToLower())
				return DbObjectType.Route;
			if (value == "Schema".ToLower())
				return DbObjectType.Schema;
			if (value == "SearchPropertyList".ToLower())
				return DbObjectType.SearchPropertyList;
			if (value == "ServerRole".ToLower())
				return DbObjectType.ServerRole;
			if (value == "Service".ToLower())
				return DbObjectType.Service;
			if (value == "User".ToLower())
				return DbObjectType.User;
			if (value == "XmlSchemaCollection".ToLower())
				return DbObjectType.XmlSchemaCollection;
			// Fallbacks when the class is missing or unrecognized. A named target is treated as a
			// schema-level object. With no target, it is Login or ServerRole when every permission
			// is a server permission, and database principals otherwise.
			if (permissions.TargetNames != null)
				return DbObjectType.SchemaLevelObjects;
			if (IsServerPermission())
				return DbObjectType.Login | DbObjectType.ServerRole;
			return DbObjectType.DatabasePrincipals;
		}

		/// <summary>
		/// Upper-cases each permission name before the lookup; returns true for an empty permission
		/// list.
		/// </summary>
		private bool IsServerPermission()
		{
			foreach (PermissionDescriptor descriptor in permissions.Permissions)
			{
				if (!ServerPermissions.Contains(descriptor.Name.ToUpperInvariant()))
					return false;
			}
			return true;
		}

		public void SetRuleProperty(string propertyName, object[] parameters)
		{
			if (propertyName == "SetExpression")
				GetCurrentObject<SqlRuleModel>().Expression = (string) parameters[1];
		}

		private void CloseRule(IAlterObjectModel alterObject)
		{
			for (int i = 0; i < currentParameters.Count; ++i)
			{
				KeyValuePair<string, string> parameter = currentParameters[i];

				switch (parameter.Key)
				{
					case "@rulename":
						alterObject.AddReference(
							CreateReference(new List<string>(NameConverter.Split(parameter.Value)), TextSpan.Empty,
											DbObjectType.Rule, "AlteredObjectName"));
						break;

					case "@objname":
						AddRuleReference(alterObject, parameter.Value);
						break;
				}
			}
		}

		private void AddRuleReference(IAlterObjectModel alterObject, string parameterValue)
		{
			AddDefaultOrRuleBindReference(alterObject, parameterValue);
		}

		private void SetSignatureProperty(string propertyName, object[] parameters)
		{
			SqlSignatureModel signature = GetCurrentObject<SqlSignatureModel>();
			if (propertyName == "IsCounter")
				signature.IsCounter = true;
			else if (propertyName == "Target")
				signature.Parent = CreateReference(NameConverter.ClearQuotes((IList<string>) parameters[1]), TextSpan.Empty, GetSignatureParentType((string) parameters[2]));
			else if (propertyName == "Signature")
				SetSignatureCryptoProperty(signature, parameters);
		}

		private void SetSignatureCryptoProperty(SqlSignatureModel signature, object[] parameters)
		{
			// parameters layout: [1] encryptor class, [2] encryptor name, [3] regenerate flag, [4]
			// password text.
			var type = DbObjectType.FromString((string) parameters[1]);
			IDbObjectReference encryptor = CreateReference((string) parameters[2], TextSpan.Empty, type);

			signature.AddReference(encryptor);

			string password = NameConverter.ClearStringQuotes((string) parameters[4]);
			// Regenerate wins over a password. Otherwise, a non-null password after quote removal
			// gives PasswordSpecified, and no password gives None.
			CryptoSpec property = (bool)parameters[3]
									  ? CryptoSpec.Regenerate
									  : (password != null ? CryptoSpec.PasswordSpecified : CryptoSpec.None);

			signature.CryptoList.Add(new CryptoSpecItem {
															Encryptor = encryptor,
															Specification = property,
															Password = password
														});
		}

		private DbObjectType GetSignatureParentType(string value)
		{
			if (value.Equals("assembly", StringComparison.InvariantCultureIgnoreCase))
				return DbObjectType.Assembly;
			// Any value other than assembly, in any case, yields the combined trigger, procedure,
			// function and table type.
			return DbObjectType.Trigger | DbObjectType.Procedure | DbObjectType.Function | DbObjectType.Table;
		}

		private void SetLoginProperty(string propertyName, object[] parameters)
		{
			SqlLoginModel login = GetCurrentObject<SqlLoginModel>();

			if (propertyName == "Password")
				login.Password = NameConverter.ClearStringQuotes((string) parameters[1]);
			else if (propertyName == "PasswordProperties")
			{
				// parameters[1] is the hashed flag and parameters[2] the must-change flag.
				login.IsHashedPassword = (bool) parameters[1];
				login.MustChange = (bool) parameters[2];
			}
			else if (propertyName == "SID")
				login.SID = (string)parameters[1];
			else if (propertyName == "DefaultDatabase")
				login.AddReference(CreateReference((string) parameters[1], TextSpan.Empty, DbObjectType.Database, "DefaultDatabase"));
			else if (propertyName == "DefaultLanguage")
				login.DefaultLanguage = NameConverter.ClearQuotes((string) parameters[1]);
			else if (propertyName == "IsCheckPolicy")
				login.CheckPolicy = (bool) parameters[1];
			else if (propertyName == "IsCheckExpiration")
				login.CheckExpiration = (bool) parameters[1];
			else if (propertyName == "CredentialName")
				login.AddReference(CreateReference((string) parameters[1], TextSpan.Empty, DbObjectType.Credential, "Credential"));
			else if (propertyName == "CertificateName")
				login.AddReference(CreateReference((string) parameters[1], TextSpan.Empty, DbObjectType.Certificate, "Certificate"));
			else if (propertyName == "AsymmetricKey")
				login.AddReference(CreateReference((string)parameters[1], TextSpan.Empty, DbObjectType.AsymmetricKey, "AsymmetricKey"));
		}

		/// <summary>
		/// Inside an ALTER, the change is appended to the alter action with +=, so several settings
		/// accumulate and run in order when applied. Otherwise it is applied directly to the
		/// current database model, using the name and parameters captured here.
		/// </summary>
		private void SetDatabaseProperty(string propertyName, object[] parameters)
		{
			var alterObjectModel = GetCurrentObject<AlterObjectModel>();
			if (alterObjectModel != null)
				alterObjectModel.AlterAction += db => {
					SetDatabaseProperty((SqlDatabaseModel) db, propertyName, parameters);
					return AlterActionType.None;
				};
			else
				SetDatabaseProperty(GetCurrentObject<SqlDatabaseModel>(), propertyName, parameters);
		}

		#region Fields

		/// <summary>
		/// Collects the open permission statement between the property setters and
		/// ClosePermissions, which sets it back to null.
		/// </summary>
		private PermissionStatementDescriptor permissions;

		private IDbObjectReference currentSchema;
		private IDbObjectReference savedCurrentSchema;

		private ObjectBuildParameters currentParameters;

		private bool? isAnsiNulls;

		#endregion
	}
}
