/*
 * Attaches extended properties to the object they describe and fills in a missing collation.
 * ResolveParent takes the parent from dto.ParentModel or from the repository by ParentUID. It lets
 * CorrectProviderSpecific redirect column targets on table-valued functions and re-resolves the
 * model's last reference when needed. It then adds the property to the parent's members and sets
 * BindStatus.Parent. AfterResolve later copies the database collation when the property has none.
 */
using System.Linq;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
    internal class ExtendedPropertyBinder : DbObjectModelBinder
    {
        #region ..ctor
        public ExtendedPropertyBinder(IIocContainer c, IObjectRepository d) : base(c, d)
        {
        }
        #endregion

        #region DbObjectModelBinder
        public override DbObjectType ModelType
        {
            get { return DbObjectType.ExtendedProperty; }
        }
        #endregion

        #region IModelMetadataBinder members
        protected override bool ResolveParent(BinderModelInfo dto, IDbObjectReference reference)
        {
            var model = dto.Model;
            var parentModel = dto.ParentModel;

            // With no parent supplied, the stored ParentUID is looked up; with a parent supplied
            // and the Parent flag already set, the method returns at once and does not add the
            // property to Members again.
            if (parentModel == null)
            {
                parentModel = Repository.GetObject(model.ParentUID);
            }
            else if ((dto.Status).HasFlag(BindStatus.Parent))
            {
                return true;
            }

            if (!CorrectProviderSpecific(model))
                return false;

            // The last entry in References is treated as the actual owner, which can differ from
            // model.Parent.
            var realParent = model.References.LastOrDefault();

            if (realParent != null)
            {
                // The repository is asked again when that reference is not model.Parent, when no
                // parent model was found, or when it is a trigger reference that has no parent.
                if (realParent != model.Parent || parentModel == null || (realParent.Type == DbObjectType.Trigger && realParent.Parent == null))
                {
                    parentModel = Repository.Resolve(realParent);

                    if (parentModel == null)
                        return false;
                }
            }

            // Members, ParentUID and Parent.Object are updated together, so a later lookup by
            // ParentUID finds the same parent.
            parentModel.Members.Add(model);
            model.ParentUID = parentModel.UID;
            model.Parent.Object = parentModel;

            // Setting the flag makes a repeat call that has a parent model return early.
            dto.Status |= BindStatus.Parent;
            return true;
        }

        protected override bool AfterResolve(BinderModelInfo dto)
        {
            DoCollation(dto);
            return base.AfterResolve(dto);
        }

        #endregion

        #region Private

        /// <summary>
        /// Handles a column whose parent reference includes the TableValuedFunction type. The
        /// column is looked up in the type named by the function's return-value parameter, and
        /// model.Parent is pointed there. The method returns false when any step finds nothing;
        /// models that don't match the condition return true untouched.
        /// </summary>
        private bool CorrectProviderSpecific(IDbObjectModel model)
        {
            if ((model.Parent.Type & DbObjectType.Column) != 0 
                && model.Parent.Parent != null 
                && model.Parent.Parent.Type.Contains(DbObjectType.TableValuedFunction))
            {
                var tableModel = Repository.Resolve(model.Parent.Parent);

                if (tableModel == null)
                    return false;

                // The condition uses Contains, but this check needs an exact type: a resolved
                // object that is not exactly a table-valued function is left as it is, and true is
                // returned.
                if (tableModel.Type != DbObjectType.TableValuedFunction)
                    return true;

                var parameterModel = tableModel.Members.GetMembersOfType(DbObjectType.Parameter)
                    .Cast<ParameterModel>()
                    .FirstOrDefault(x => x.Direction == System.Data.ParameterDirection.ReturnValue);

                if (parameterModel == null)
                    return false;

                var changedParameter = Repository.Resolve(parameterModel.DataType);

                if (changedParameter == null)
                    return false;

                var targetColumnReference = model.Parent;
                // The column reference's type serves as a mask, and the first member with a
                // matching name wins.
                var realParent = changedParameter.Members.GetMembersByMask(targetColumnReference.Type).FirstOrDefault(x => IsNameEquals(x.Name, targetColumnReference.Name));

                if (realParent == null)
                    return false;

                targetColumnReference.Object = realParent;
            }

            return true;
        }

        private void DoCollation(BinderModelInfo dto)
        {
            var model = (SqlExtendedPropertyModel)dto.Model;

            // Only null, empty or whitespace collations are filled, and only when a database is
            // found above the model.
            if (string.IsNullOrWhiteSpace(model.Collation))
            {
                var db = (SqlDatabaseModel)GetDatabaseFrom(dto.Model);

                if (db != null)
                    model.Collation = db.CollationName;
            }
        }
        #endregion
    }
}
