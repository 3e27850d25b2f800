using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer
{

	class SqlForeignKeyModelResolver : SqlServerModelResolver
	{

		public SqlForeignKeyModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
		{
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.ForeignKey; }
		}

		/// <summary>
		/// The non-short-circuit &amp; runs SetReferencedConstraint even when the base step fails.
		/// False from either asks for another pass.
		/// </summary>
		protected override bool AfterResolve(BinderModelInfo modelInfo)
		{
			return base.AfterResolve(modelInfo) & SetReferencedConstraint(modelInfo);
		}

		/// <summary>
		/// Returns false while the target table or referenced columns are unresolved. Returns true
		/// once a constraint is set, or when no matching unique index exists and the constraint
		/// stays empty.
		/// </summary>
		private bool SetReferencedConstraint(BinderModelInfo modelInfo)
		{
			SqlForeignKeyModel fkModel = ((SqlForeignKeyModel) modelInfo.Model);
			if (!string.IsNullOrEmpty(fkModel.ReferencedConstraint))
			{
				return true;
			}
			var referencedColumns = fkModel.GetReferencedColumns().Select(r => r.Object).ToList();
			SqlTableModel targetTable = (fkModel.TargetTable?.Object) as SqlTableModel;
			if (targetTable == null)
			{
				return false;
			}
			
			// When referenced columns are given, the constraint is a unique index covering them.
			// When none are given, the constraint is the target's primary key.
			if (referencedColumns.Count > 0)
			{
				//find unique index on target columns
				if (referencedColumns.Any(c => c == null))
				{
					return false;
				}
				IEnumerable<IndexModel> uniqueIndices =
					targetTable.Members.GetMembersOfType(DbObjectType.Index).Cast<IndexModel>().Where((IndexModel idx) => idx.IsUnique);
				//return false if at least one column in unique index isn't resolved. Restart resolving.
				if (uniqueIndices.SelectMany(u => u.Columns).Any(r => r.Object == null))
				{
					return false;
				}
				IndexModel uniqueIndex = null;
				foreach (IndexModel uniqueIdx in uniqueIndices)
				{
					// An index matches when its columns are exactly the referenced columns, and extra
					// index columns are not allowed. There is no break, so the last matching index wins.
					if (uniqueIdx.Columns.Count() == referencedColumns.Count
						&& uniqueIdx.Columns.Select(c => c.Object).Intersect(referencedColumns).Count() == referencedColumns.Count)
					{
						uniqueIndex = uniqueIdx;
					}
				}
				if (uniqueIndex != null)
				{
					 fkModel.ReferencedConstraint = uniqueIndex.Name;
				}
			}
			else
			{
				if (targetTable.PrimaryKey != null)
				{
					var primaryKey = (SqlUniqueKeyModel) targetTable.PrimaryKey;
					// The key's related index name is preferred, and the key's own name is used
					// when that is empty.
					fkModel.ReferencedConstraint = !string.IsNullOrEmpty(primaryKey.RelatedIndex.Name)
						? primaryKey.RelatedIndex.Name
						: primaryKey.Name;
				}
			}
			return true;
		}

	}
}
