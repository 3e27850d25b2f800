/*
 * Resolves rule models, and through the virtual Description serves subclasses such as the Default
 * resolver. When a reference described "TargetObject" resolves, the bound target gets a
 * back-reference to this model. It carries the model's name, type and parent and the Description
 * text.
 */
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer
{
	class SqlRuleModelResolver : SqlServerModelResolver
	{

		public SqlRuleModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
		{
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.Rule; }
		}

		/// <summary>
		/// Subclasses override this to change the description written on the target's
		/// back-reference.
		/// </summary>
		protected virtual string Description
		{
			get { return "Rule"; }
		}

		protected override bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
		{
			bool result = base.ResolveReference(modelInfo, reference);
			if (result && reference.Description == "TargetObject")
			{
				SetTargetObjectReference(modelInfo, reference);
			}
			return result;
		}

		private void SetTargetObjectReference(BinderModelInfo modelInfo, IDbObjectReference reference)
		{
			IDbObjectModel model = modelInfo.Model;
			reference.Object.AddReference(new DbObjectReference()
			{
				Name = model.Name,
				Object = model,
				Description = Description,
				Type = model.Type,
				Parent = model.Parent
			});
		}

	}
}
