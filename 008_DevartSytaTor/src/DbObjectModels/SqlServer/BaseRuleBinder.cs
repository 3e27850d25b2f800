/*
 * Binds rule objects, and through RuleBinder also default objects, after the base binder resolves
 * their references. When the base resolves a reference described as "TargetObject", the object
 * that reference points to gets a back-reference to the model being bound. RuleBinder changes only
 * the bound type and the description written on that back-reference, so both types follow the same
 * resolution path.
 */
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
    internal class BaseRuleBinder : DbObjectModelBinder
    {
        #region ..ctor
        public BaseRuleBinder(IIocContainer c, IObjectRepository d) : base(c, d)
        {
        }
        #endregion

        #region DbObjectModelBinder
        public override DbObjectType ModelType
        {
            get { return DbObjectType.Rule; }
        }
        #endregion

        #region IModelMetadataBinder members
        protected override bool ResolveReference(BinderModelInfo dto, IDbObjectReference reference)
        {
            var testResult = base.ResolveReference(dto, reference);

            // Only a reference the base resolved is followed back, so reference.Object is expected
            // to be set here; references with other descriptions pass through unchanged.
            if (testResult && reference.Description == "TargetObject")
                SetReference(dto, reference);

            return testResult;
        }
        #endregion

        #region Private
        /// <summary>
        /// Written as the Description of the back-reference; RuleBinder overrides it with
        /// "DefaultObject".
        /// </summary>
        protected virtual string Description
        {
            get { return "Rule"; }
        }
        private void SetReference(BinderModelInfo dto, IDbObjectReference reference)
        {
            var objectModel = dto.Model;

            // The back-reference copies name, type and parent from the bound model, so the target
            // can reach that model without another repository lookup.
            reference.Object.AddReference(new DbObjectReference
            {
                Name = objectModel.Name,
                Object = objectModel,
                Description = Description,
                Type = objectModel.Type,
                Parent = objectModel.Parent
            });
        }
        #endregion
    }

    internal class RuleBinder : BaseRuleBinder
    {
        public RuleBinder(IIocContainer c, IObjectRepository d) : base(c, d)
        {
        }
        public override DbObjectType ModelType
        {
            get { return DbObjectType.Default; }
        }
        protected override string Description
        {
            get { return "DefaultObject"; }
        }
    }
}
