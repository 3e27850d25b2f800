/*
 * After a view model binds, links the view's columns to its TargetColumns references by position,
 * and then runs the base post-resolve step.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using Devart.Data.SqlServer;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.Shell;
using Devart.SytaTor.DbObjectModels.SqlServer;

#endregion

namespace Devart.SytaTor.Repository.SqlServer
{
	internal class SqlViewModelResolver : SqlServerModelResolver
	{
		public SqlViewModelResolver(IIocContainer container, IObjectRepository repository)
			: base(container, repository)
		{
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.View; }
		}

		protected override bool AfterResolve(BinderModelInfo modelInfo)
		{
			// The non-short-circuit & still runs the base step when linking fails.
			return ResolveViewColumn(modelInfo) & base.AfterResolve(modelInfo);
		}

		private bool ResolveViewColumn(BinderModelInfo modelInfo)
		{
			IDbObjectModel container = modelInfo.Model;
			IList<IDbObjectModel> columns = container.Members.GetMembersOfType(DbObjectType.Column);

			// A view with no columns makes AfterResolve report failure.
			if (columns.Count == 0)
				return false;

			// Nothing to do when every column already has a TargetColumns reference.
			if (columns.All(x => x.GetReference("TargetColumns") != null))
				return true;

			List<IDbObjectReference> columnsReferences = container.References.Where(x => x.Description == "TargetColumns").ToList();

			// Pairing by position happens only when the counts match: with 3 columns and 3
			// references, column i gets reference i; with 3 and 2, nothing is linked, yet the
			// method still returns true.
			if (columns.Count == columnsReferences.Count)
			{
				for (int i = 0; i < columnsReferences.Count; i++)
				{
					if (columns[i].GetReference("TargetColumns") == null)
						columns[i].AddReference(columnsReferences[i]);
				}
			}

			return true;
		}
	}
}
