/*
 * Resolves statistics models. TargetColumns references go to the base column resolver, and all
 * others take the default path. After resolution, a system-named system statistic with no
 * TargetColumns of its own copies them from the parent's index of the same name.
 */
using System.Linq;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer
{
	class SqlStatisticModelResolver : SqlServerModelResolver
	{

		public SqlStatisticModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
		{
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.Statistic; }
		}

		protected override bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
		{
			if (reference.Description == "TargetColumns")
			{
				return base.ResolveColumnReferences(modelInfo, reference);
			}
			return base.ResolveReference(modelInfo, reference);
		}

		protected override bool AfterResolve(BinderModelInfo modelInfo)
		{
			// Both steps run because & does not short-circuit; the column copy comes first, and a
			// failure in either yields false.
			return CopyColumnsFromIndex(modelInfo) & base.AfterResolve(modelInfo);
		}

		private bool CopyColumnsFromIndex(BinderModelInfo modelInfo)
		{
			// User statistics, those that are not system-named, and those already holding
			// TargetColumns need no copy and succeed.
			if (!modelInfo.Model.IsSystem || !((IDbSystemNamedObject)modelInfo.Model).IsSystemNamed || modelInfo.Model.GetReference("TargetColumns") != null)
			{
				return true;
			}
			SqlIndexModel index = null;
			SqlStatisticsModel statistic = ((SqlStatisticsModel)modelInfo.Model);
			IDbObjectModel parent = statistic.Parent.Object ?? modelInfo.ParentModel;
			if (parent == null)
			{
				return false;
			}
			foreach (IDbObjectModel idx in parent.Members.GetMembersOfType(DbObjectType.Index))
			{
				if (IsNameEquals(idx.Name, statistic.Name))
				{
					index = idx as SqlIndexModel;
					break;
				}
			}
			// False stays when no same-named SqlIndexModel exists or it has no TargetColumns
			// references. An index with three target columns copies three references and returns
			// true.
			bool result = false;
			if (index != null)
			{
				foreach (IDbObjectReference column in index.References)
				{
					if (column.Description == "TargetColumns")
					{
						statistic.AddReference(column);
						result = true;
					}
				}
			}
			return result;
		}

	}
}
