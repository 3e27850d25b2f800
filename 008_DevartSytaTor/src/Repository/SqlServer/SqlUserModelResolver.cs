/*
 * Marks user models as system objects when ModelUtils reports the name as a system-named
 * principal, then runs the base AfterResolve.
 */
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer
{
	class SqlUserModelResolver : SqlServerModelResolver
	{
		
		public SqlUserModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
		{
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.User; }
		}

		protected override bool AfterResolve(BinderModelInfo modelInfo)
		{
			// IsSystem is only ever set here, never cleared, so a user already marked system keeps
			// the flag.
			if (ModelUtils.IsSystemNamedPrincipal(modelInfo.Model.Name))
			{
				modelInfo.Model.IsSystem = true;
			}
			return base.AfterResolve(modelInfo);
		}

	}
}
