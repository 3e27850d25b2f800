/*
 * Base resolver for SQL Server models. For a table-source member whose parent is a parameter, it
 * binds the member under the parameter's data type object while still recording the parameter as
 * ParentModel.
 */
#region Using Directives

using System;
using System.Linq;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;

#endregion

namespace Devart.SytaTor.Repository.SqlServer
{
	internal class SqlServerModelResolver : ModelResolver
	{
		public SqlServerModelResolver(IIocContainer container, IObjectRepository repository)
			: base(container, repository)
		{
		}

		protected override IDbObjectModel GetParent(BinderModelInfo modelInfo)
		{
			IDbObjectModel parentModel = (base.GetParent(modelInfo));

			if (parentModel != null && parentModel.Type == DbObjectType.Parameter
					&& DbObjectType.TableSourceMembers.Contains(modelInfo.Model.Type))
			{
				var parameterModel = parentModel as SqlParameterModel;

				parentModel = parameterModel.DataType.Object;

				// The data type object inherits the parameter's RootUID only when it has none of
				// its own.
				if (string.IsNullOrEmpty(parentModel.RootUID))
					parentModel.RootUID = parameterModel.RootUID;

				modelInfo.ParentModel = parameterModel;
			}
			else modelInfo.ParentModel = parentModel;

			return parentModel;
		}

	}
}
