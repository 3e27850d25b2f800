/*
 * After a column model binds, fills in a missing collation on string and text columns from the
 * collation of the database that owns it. It then hands over to the table resolver's post-resolve
 * step, so the default-filegroup handling also runs for columns.
 */
#region Using Directives

using System;

using Devart.Data.SqlServer;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.Shell;
using Devart.SytaTor.DbObjectModels.SqlServer;

#endregion

namespace Devart.SytaTor.Repository.SqlServer
{
	internal class SqlColumnModelResolver : SqlTableModelResolver
	{
		public SqlColumnModelResolver(IIocContainer container, IObjectRepository repository)
			: base(container, repository)
		{
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.Column; }
		}

		protected override bool AfterResolve(BinderModelInfo modelInfo)
		{
			SetColumnCollation(modelInfo);
			return base.AfterResolve(modelInfo);
		}

		private void SetColumnCollation(BinderModelInfo modelInfo)
		{
			SqlColumnModel column = (SqlColumnModel)modelInfo.Model;

			// A collation that is already set is kept; only a null or empty one is filled in.
			if (!string.IsNullOrEmpty(column.Collation))
				return;

			IDataTypeHelper helper = ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<IDataTypeHelper>();

			string type = column.DataType != null ? column.DataType.Name : null;

			// Columns with no data type, or with a type outside the string and text categories,
			// get no collation.
			if (type == null || !helper.IsInCategory(type, new string[] { "StringCategory", "TextCategory" }))
				return;

			// For a column of a table-type parameter, the database is looked up from the
			// parameter's parent object instead of from the column.
			SqlDatabaseModel database = (SqlDatabaseModel)GetDatabaseFrom(
				column.Parent.Type == DbObjectType.Parameter ? column.Parent.Parent.Object : column);
			column.Collation = database.CollationName;
		}

	}
}
