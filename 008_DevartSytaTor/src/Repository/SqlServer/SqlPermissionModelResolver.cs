/*
 * Attaches each permission to its grantee principal after base resolution. The
 * PrivatePermissionResolved flag limits this to once per binding, so repeated passes do not add
 * the same permission again.
 */
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer
{
	class SqlPermissionModelResolver : SqlServerModelResolver
	{

		public SqlPermissionModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
		{
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.Permission; }
		}

		protected override bool AfterResolve(BinderModelInfo modelInfo)
		{
			ResolvePermission(modelInfo);
			return base.AfterResolve(modelInfo);
		}

		private void ResolvePermission(BinderModelInfo modelInfo)
		{
			SqlPermissionModel permModel = modelInfo.Model as SqlPermissionModel;
			// A permission without a grantee reference stays unattached, and so does one whose
			// grantee object is not a SqlPrincipalModel.
			if (permModel.Grantee == null)
			{
				return;
			}
			// principal can have no private level permissions.
			SqlPrincipalModel principal = permModel.Grantee.Object as SqlPrincipalModel;
			if (principal != null && !modelInfo.Status.HasFlag(BindStatus.PrivatePermissionResolved))
			{
				principal.AddPermission(permModel);
				modelInfo.Status |= BindStatus.PrivatePermissionResolved;
			}
		}
	}
}
