/*
 * Resolves database role models. Each reference goes through the base resolver first, and only
 * when that succeeds and the reference is described as "RoleMember" is its bound object added to
 * the role model's members, so the role ends up listing its member principals.
 */
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer
{
	class SqlDatabaseRoleModelResolver : SqlServerModelResolver
	{

		public SqlDatabaseRoleModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
		{
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.DatabaseRole; }
		}

		protected override bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
		{
			bool result = base.ResolveReference(modelInfo, reference);
			if (result && reference.Description == "RoleMember")
			{
				modelInfo.Model.Members.Add(reference.Object);
			}
			return result;
		}

	}
}
