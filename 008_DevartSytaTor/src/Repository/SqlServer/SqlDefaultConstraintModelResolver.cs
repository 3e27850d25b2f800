/*
 * Resolves default constraint models. After the base resolver succeeds on a reference described as
 * "DefaultConstraint_Column", the referenced column gets a back-reference to the constraint. That
 * reference is typed DefaultConstraint and described "DefaultObject", so the column can reach its
 * default.
 */
using System;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer
{
	class SqlDefaultConstraintModelResolver : SqlServerModelResolver
	{

		public SqlDefaultConstraintModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
		{
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.DefaultConstraint; }
		}

		protected override bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
		{
			bool result = base.ResolveReference(modelInfo, reference);
			if (result && reference.Description == "DefaultConstraint_Column")
			{
				SetDefaultConstraint(modelInfo, reference);
			}
			return result;
		}

		private void SetDefaultConstraint(BinderModelInfo modelInfo, IDbObjectReference reference)
		{
			IDbObjectModel model = modelInfo.Model;
			// The new reference holds the constraint model itself in Object, so code working from
			// the column needs no repository lookup to reach it.
			reference.Object.AddReference(new DbObjectReference()
			{
				Name = model.Name,
				Object = model,
				Type = DbObjectType.DefaultConstraint,
				Description = "DefaultObject"
			});
		}

	}
}
