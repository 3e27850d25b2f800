/*
 * Foreign-key resolver that, after the base resolution, fills in the name of the constraint the
 * key references on its target table. It picks a unique index whose columns match the referenced
 * columns exactly, or the primary key when no columns are listed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Build;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace ForeignKeyResolvers
{
	internal class ForeignKeyResolver : ObjectResolverBase
	{
		public ForeignKeyResolver(IIocContainer container, IObjectRepository repository)
			: base(container, repository)
		{
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.ForeignKey; }
		}

		#region Overridden methods

		protected override bool AfterResolve(BinderModelInfo model)
		{
			// The single & makes the lookup run even when the base resolution fails, and the
			// result is true only if both succeed.
			return base.AfterResolve(model) & ResolveReferencedIndex(model);
		}

		private bool ResolveReferencedIndex(BinderModelInfo model)
		{
			SqlForeignKeyModel fModel = (SqlForeignKeyModel)model.Model;

			// A constraint name that is already set is kept and counts as success.
			if (!string.IsNullOrEmpty(fModel.ReferencedConstraint) )
				return true;

			List<IDbObjectModel> columns = fModel.GetReferencedColumns().Select(r => r.Object).ToList();

			SqlTableModel targetTable;

			if ((fModel.TargetTable == null) || (fModel.TargetTable.Object == null))
				return false;

			targetTable = fModel.TargetTable.Object as SqlTableModel;

			if (targetTable == null)
				return false;

			if (columns.Count > 0)
			{
				if (columns.Any(c => c == null))
					return false;

				// Only unique indexes are candidates. One unresolved column in any of them fails
				// the whole resolution, even in an index that would not match.
				var indexReferences = ((DbObjectModel)targetTable).Members.GetMembersOfType(DbObjectType.Index)
					.Cast<IndexModel>().Where(idx => idx.IsUnique);

				if (indexReferences.SelectMany(u => u.Columns).Any(r => r.Object == null))
					return false;

				IndexModel tableIndex = null;
				foreach (IndexModel u in indexReferences)
				{
					// The last matching unique index wins. Matching needs every referenced column
					// in the index and no extra columns: referencing (A) does not match
					// index (A, B).
					if (u.Columns.Count() == columns.Count && u.Columns.Select(c => c.Object).Intersect(columns).Count() == columns.Count)
						tableIndex = u;
				}

				// Finding no match is not a failure: the name stays unset and true is still
				// returned.
				if (tableIndex != null)
					fModel.ReferencedConstraint = tableIndex.Name;
			}
			else
			{
				// With no referenced columns, the name is the primary key's related index name
				// when that is non-empty, otherwise the key's own name.
				if (targetTable.PrimaryKey != null)
				{
					SqlUniqueKeyModel pk = (SqlUniqueKeyModel)targetTable.PrimaryKey;
					fModel.ReferencedConstraint = !string.IsNullOrEmpty(pk.RelatedIndex.Name) ? pk.RelatedIndex.Name : pk.Name;
				}
			}

			return true;
		}

		#endregion
	}
}
