/*
 * Attaches the members of one named role to that role's model as "RoleMember" references. The
 * constructor's flag selects either server roles, read from sys.server_role_members, or database
 * and application roles, read from sys.database_role_members. BeforeFetch fetches the role
 * collections the flag needs before calling the base. For each member row, Read finds the role in
 * the matching collection.
 */
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.Repository;

namespace o9CP
{
	internal class RoleMembersReader : M9Ni
	{
		private bool isServerRole;

		private IDescribeModelCollection applicationRoles;

		private IDescribeModelCollection databaseRoles;

		private IDescribeModelCollection serverRoles;

		/// <summary>
		/// Search positions passed by ref to y9SL.u9Sy. Each collection keeps its own index across
		/// the rows of one fetch.
		/// </summary>
		private int applicationRoleIndex;

		private int databaseRoleIndex;

		private int serverRoleIndex;

		private string roleName;

		public RoleMembersReader(bool isServerRole, string roleName) : base("RoleMembers")
		{
			this.isServerRole = isServerRole;
			this.roleName = roleName;
		}

		public override void BeforeFetch()
		{
			if (this.isServerRole)
			{
				this.serverRoles = this.Context.GetCollection(this, global::Devart.SytaTor.DbObjectType.ServerRole);
			}
			else
			{
				this.databaseRoles = this.Context.GetCollection(this, global::Devart.SytaTor.DbObjectType.DatabaseRole);
				this.applicationRoles = this.Context.GetCollection(this, global::Devart.SytaTor.DbObjectType.ApplicationRole);
			}
			base.BeforeFetch();
		}

		public override string GetQuery(string name)
		{
			// Rows are ordered by role name, then member name, and the WHERE clause limits them to
			// the single role named through K9N2. Only the database query has is_application,
			// which is 1 when the trimmed role type is 'A'.
			return string.Format(this.isServerRole ? "SELECT\r\n  p.name AS role_name,\r\n  dp.name AS member_name,\r\n  p.type AS role_type,\r\n  dp.type AS member_type\r\nFROM sys.server_role_members AS srm  WITH (NOLOCK)\r\nINNER JOIN sys.server_principals AS p WITH (NOLOCK) ON srm.role_principal_id = p.principal_id\r\nINNER JOIN sys.server_principals AS dp WITH (NOLOCK) ON srm.member_principal_id = dp.principal_id\r\nWHERE p.name = N{0}\r\nORDER BY \r\n  p.name, \r\n  dp.name" : "SELECT\r\n  p.name AS role_name,\r\n  dp.name AS member_name,\r\n  p.type AS role_type,\r\n  dp.type AS member_type,\r\n  CASE WHEN RTRIM(p.type) = 'A' THEN 1 ELSE 0 END AS is_application\r\nFROM sys.database_role_members AS srm  WITH (NOLOCK)\r\nINNER JOIN sys.database_principals AS p WITH (NOLOCK) ON srm.role_principal_id = p.principal_id\r\nINNER JOIN sys.database_principals AS dp WITH (NOLOCK) ON srm.member_principal_id = dp.principal_id\r\nWHERE p.name = N{0}\r\nORDER BY \r\n  p.name, \r\n  dp.name", new object[]
			{
				base.K9N2(this.roleName)
			});
		}

		public override void Read(IDataReader reader)
		{
			string currentRoleName = reader.GetString(reader.GetOrdinal("role_name"));
			IDbObjectModel roleModel;
			// The server branch is tested first because the server query returns no is_application
			// column to read.
			if (this.isServerRole)
			{
				roleModel = y9SL.u9Sy(this.serverRoles, currentRoleName, ref this.serverRoleIndex);
			}
			else if (reader.GetBoolean(reader.GetOrdinal("is_application")))
			{
				roleModel = y9SL.u9Sy(this.applicationRoles, currentRoleName, ref this.applicationRoleIndex);
			}
			else
			{
				roleModel = y9SL.u9Sy(this.databaseRoles, currentRoleName, ref this.databaseRoleIndex);
			}
			// The member's object type comes from the member_type column through M9Ni.K9NZ.
			roleModel.AddReference(base.G9SX(reader.GetString(reader.GetOrdinal("member_name")), M9Ni.K9NZ(reader.GetString(reader.GetOrdinal("member_type"))), "RoleMember"));
		}
	}
}
