/*
 * Resolves Default objects by reusing the rule resolver unchanged. Only the model type and the
 * "DefaultObject" description written on the target's back-reference differ.
 */
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer
{
	class SqlDefaultModelResolver : SqlRuleModelResolver
	{

		public SqlDefaultModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
		{
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.Default; }
		}

		protected override string Description
		{
			get { return "DefaultObject"; }
		}

	}
}
