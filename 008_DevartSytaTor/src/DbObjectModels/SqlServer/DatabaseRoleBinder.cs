/*
 * Binds database roles: once the base resolves a reference described as "RoleMember", the
 * referenced object is added to the role model's Members, so membership is built from those
 * references.
 */
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
    internal class DatabaseRoleBinder : DbObjectModelBinder
    {
        #region ..ctor
        public DatabaseRoleBinder(IIocContainer c, IObjectRepository d) : base(c, d)
        {
        }
        #endregion

        #region DbObjectModelBinder
        public override DbObjectType ModelType
        {
            get { return DbObjectType.DatabaseRole; }
        }
        #endregion

        #region IModelMetadataBinder members
        protected override bool ResolveReference(BinderModelInfo dto, IDbObjectReference reference)
        {
            var testResult = base.ResolveReference(dto, reference);

            // Members changes only after a successful resolution; when resolution fails, Members
            // is left as it was and false is still returned.
            if (testResult && reference.Description == "RoleMember")
            {
                var roleModel = dto.Model;

                roleModel.Members.Add(reference.Object);
            }
            return testResult;
        }
        #endregion
    }
}
