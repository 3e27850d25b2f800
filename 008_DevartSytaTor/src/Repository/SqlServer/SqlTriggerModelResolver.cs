/*
 * Resolves trigger models. After the base resolves each reference, the TargetObject reference also
 * registers the trigger as a dependency of its target, once.
 */
#region Using Directives

using System;

using Devart.Data.SqlServer;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;

#endregion

namespace Devart.SytaTor.Repository.SqlServer
{
	internal class SqlTriggerModelResolver : SqlServerModelResolver
	{
		public SqlTriggerModelResolver(IIocContainer container, IObjectRepository repository)
			: base(container, repository)
		{
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.Trigger; }
		}

		protected override bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
		{
			bool result = base.ResolveReference(modelInfo, reference);
			if (reference.Description == "TargetObject")
			{
				// The &= keeps the base result, so both steps must succeed.
				result &= ResolveTargetOfTrigger(modelInfo, reference);
			}

			return result;
		}

		private bool ResolveTargetOfTrigger(BinderModelInfo modelInfo, IDbObjectReference reference)
		{
			IDbObjectModel model = modelInfo.Model;
			IDbObjectModel container = modelInfo.ParentModel;
			bool resolved;

			// When the target is resolved and the status already carries DependenciesResolved, the
			// dependency is not added again.
			if ((resolved = reference.Object != null) && modelInfo.Status.HasFlag(BindStatus.DependenciesResolved))
				return true;

			if (resolved)
			{
				// The flag is set before the dependency is added, so any later pass takes the
				// early return.
				modelInfo.Status |= BindStatus.DependenciesResolved;
				reference.Object.AddDependency(model);
			}

			return resolved;
		}

	}
}
