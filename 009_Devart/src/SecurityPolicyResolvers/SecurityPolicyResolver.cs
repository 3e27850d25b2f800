/*
 * Security-policy resolver that, after the base resolution, resolves the predicate function and
 * target table of each predicate on the policy.
 */
using System.Data.Common;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Build;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.Shell;

// ReSharper disable once CheckNamespace
namespace SecurityPolicyResolvers
{
	internal class SecurityPolicyResolver : ObjectResolverBase
	{
		public SecurityPolicyResolver(IIocContainer container, IObjectRepository repository)
			: base(container, repository)
		{
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.SecurityPolicy; }
		}

		#region Overridden methods

		protected override bool AfterResolve(BinderModelInfo model)
		{
			bool result = base.AfterResolve(model);
			foreach (var pred in ((SqlSecurityPolicyModel)model.Model).Predicates)
			{
				// Using &= means every reference is still attempted after a failure, and the
				// result is false if any of them failed. With no predicates, the base result is
				// returned unchanged.
				result &= ResolveReference(model, pred.PredicateFunction);
				result &= ResolveReference(model, pred.TargetTable);
			}

			return result;
		}

		#endregion
	}
}
