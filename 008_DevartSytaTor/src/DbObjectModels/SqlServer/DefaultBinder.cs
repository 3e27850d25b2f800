/*
 * Binds default constraints: when the base resolves a reference described as
 * "DefaultConstraint_Column", the referenced column receives a back-reference to the constraint,
 * typed DefaultConstraint and described "DefaultObject".
 */
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
    internal class DefaultBinder : DbObjectModelBinder
    {
        #region ..ctor
        public DefaultBinder(IIocContainer c, IObjectRepository d) : base(c, d)
        {
        }
        #endregion

        #region DbObjectModelBinder
        public override DbObjectType ModelType
        {
            get { return DbObjectType.DefaultConstraint; }
        }
        #endregion

        #region IModelMetadataBinder members
        protected override bool ResolveReference(BinderModelInfo dto, IDbObjectReference reference)
        {
            var testResult = base.ResolveReference(dto, reference);

            if (testResult && reference.Description == "DefaultConstraint_Column")
                SetReference(dto, reference);

            return testResult;
        }
        #endregion

        private void SetReference(BinderModelInfo dto, IDbObjectReference reference)
        {
            var objectModel = dto.Model;

            // Unlike the back-reference in BaseRuleBinder, this one sets no Parent and uses a
            // fixed type instead of copying the model's type, so anything following it can rely
            // only on Object, Name, Type and Description.
            reference.Object.AddReference(new DbObjectReference
            { 
                Name = objectModel.Name,
                Object = objectModel,
                Type = DbObjectType.DefaultConstraint,
                Description = "DefaultObject"
            });
        }
    }
}
