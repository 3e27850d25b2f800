/*
 * Binds a security policy, then resolves, for each of its predicates, the predicate-function
 * reference and the target-table reference.
 */
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
    internal class SecurityPolicyBinder : DbObjectModelBinder
    {
        #region ..ctor
        public SecurityPolicyBinder(IIocContainer c, IObjectRepository d) : base(c, d)
        {
        }
        #endregion

        #region DbObjectModelBinder
        public override DbObjectType ModelType
        {
            get { return DbObjectType.SecurityPolicy; }
        }
        #endregion

        #region IModelMetadataBinder members
        protected override bool AfterResolve(BinderModelInfo dto)
        {
            // Results are combined with &=, so every reference is attempted and the method fails
            // if the base or any single reference fails; a policy with no predicates returns the
            // base result.
            var parentOk = base.AfterResolve(dto);
            var model = (SqlSecurityPolicyModel)dto.Model;

            foreach (var predicate in model.Predicates)
            {
                parentOk &= ResolveReference(dto, predicate.PredicateFunction);
                parentOk &= ResolveReference(dto, predicate.TargetTable);
            }

            return parentOk;
        }
        #endregion
    }
}
