/*
 * Fills a foreign key's ReferencedConstraint when it is empty. When referenced columns are listed,
 * it names the unique index on the target table that covers exactly those columns; when none are
 * listed, it names the target table's primary key. The method fails when the target table or any
 * column involved is unresolved.
 */
using System.Linq;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
    internal class ForeignKeyBinder : DbObjectModelBinder
    {
        #region ..ctor
        public ForeignKeyBinder(IIocContainer c, IObjectRepository d) : base(c, d)
        {
        }
        #endregion

        #region DbObjectModelBinder
        public override DbObjectType ModelType
        {
            get { return DbObjectType.ForeignKey; }
        }
        #endregion

        #region IModelMetadataBinder members
        protected override bool AfterResolve(BinderModelInfo dto)
        {
            // The non-short-circuit & runs BindReferencedConstraint even when the base fails; the
            // key counts as bound only if both succeed.
            return base.AfterResolve(dto) & BindReferencedConstraint(dto);
        }
        #endregion
        #region Private
        private bool BindReferencedConstraint(BinderModelInfo dto)
        {
            var model = (SqlForeignKeyModel)dto.Model;

            if (!string.IsNullOrEmpty(model.ReferencedConstraint))
                return true;

            // Column objects, not references, are compared below, so a single unresolved column
            // makes matching impossible and the method returns false.
            var allTargetColumns = model.GetReferencedColumns().Select(r => r.Object).ToList();
            var targetTable = model?.TargetTable?.Object as SqlTableModel;

            if (targetTable == null)
                return false;

            if (allTargetColumns.Count > 0)
            {
                if (allTargetColumns.Any(au => au == null))
                    return false;

                // Only unique indexes are candidates; if any column of any of them is unresolved,
                // the whole match is abandoned with false.
                var allIndexes = targetTable.Members.GetMembersOfType(DbObjectType.Index)
                    .Cast<IndexModel>()
                    .Where(idx => idx.IsUnique);

                if (allIndexes.SelectMany(u => u.Columns).Any(r => r.Object == null))
                    return false;

                IndexModel targetIndex = null;

                // The last unique index made of exactly the target columns wins; with several
                // candidates, order decides.
                foreach (var idxModel in allIndexes)
                    if (idxModel.Columns.Count() == allTargetColumns.Count && idxModel.Columns.Select(r => r.Object).Intersect(allTargetColumns).Count() == allTargetColumns.Count)
                        targetIndex = idxModel;

                // Example: for target columns {A, B}, an index on (B, A) passes both counts (2 and
                // 2) and matches, while an index on (A, B, C) fails the count check. When no index
                // matches, ReferencedConstraint stays empty and true is still returned.
                if (targetIndex != null)
                    model.ReferencedConstraint = targetIndex.Name;
            }
            else
            {
                if (targetTable.PrimaryKey != null)
                {
                    var pk = (SqlUniqueKeyModel)targetTable.PrimaryKey;
                    // The related index's name is preferred; the key's own name is used only when
                    // that index name is empty.
                    model.ReferencedConstraint = string.IsNullOrEmpty(pk.RelatedIndex.Name) ? pk.Name : pk.RelatedIndex.Name;
                }
            }

            return true;
        }
        #endregion
    }
}
