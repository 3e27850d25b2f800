/*
 * Marks users whose names ModelUtils.IsSystemNamedPrincipal accepts as system objects before the
 * base AfterResolve runs.
 */
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
    internal class UserBinder : DbObjectModelBinder
    {
        #region ..ctor
        public UserBinder(IIocContainer c, IObjectRepository d) : base(c, d)
        {
        }
        #endregion

        #region DbObjectModelBinder
        public override DbObjectType ModelType
        {
            get { return DbObjectType.User; }
        }
        #endregion

        #region IModelMetadataBinder members
        protected override bool AfterResolve(BinderModelInfo dto)
        {
            // This step only ever sets the flag and never clears it, so a user already marked as
            // system stays system.
            if (ModelUtils.IsSystemNamedPrincipal(dto.Model.Name))
                dto.Model.IsSystem = true;

            return base.AfterResolve(dto);
        }
        #endregion
    }
}
