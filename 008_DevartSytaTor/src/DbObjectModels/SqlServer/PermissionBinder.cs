/*
 * After the base binding runs, a permission is registered on its grantee principal. The References
 * status flag records that registration, so later passes don't add the permission again. The
 * return value comes from the base alone.
 */
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
    internal class PermissionBinder : DbObjectModelBinder
    {
        #region ..ctor
        public PermissionBinder(IIocContainer c, IObjectRepository d) : base(c, d)
        {
        }
        #endregion

        #region DbObjectModelBinder
        public override DbObjectType ModelType
        {
            get { return DbObjectType.Permission; }
        }
        #endregion

        #region IModelMetadataBinder members
        protected override bool AfterResolve(BinderModelInfo dto)
        {
            BindGrantee(dto);

            return base.AfterResolve(dto);
        }
        #endregion

        #region Private
        private void BindGrantee(BinderModelInfo dto)
        {
            var model = dto.Model as SqlPermissionModel;

            // A permission without a grantee has nothing to register.
            if (model.Grantee == null)
                return;

            var principalModel = model.Grantee.Object as SqlPrincipalModel;

            // Registration needs the grantee reference resolved to a SqlPrincipalModel; while it
            // is unresolved, the flag stays clear so a later call can try again.
            if (principalModel != null && !(dto.Status).HasFlag(BindStatus.References))
            {
                principalModel.AddPermission(model);
                dto.Status |= BindStatus.References;
            }
        }
        #endregion
    }
}
