/*
 * Resolver for the Default object type that adds nothing of its own: it supplies only the model
 * type and a description string, and all other behaviour is inherited from the described-resolver
 * base.
 */
using System.Data.Common;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Build;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace DefaultResolvers
{
	internal class DefaultObjectResolver : DescribedResolverBase
	{
		public DefaultObjectResolver(IIocContainer container, IObjectRepository repository)
			: base(container, repository)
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
