/*
 * Completes SQL Server column models after resolution by giving string and text columns with no
 * collation the collation of the database they belong to; the collation step runs before the
 * inherited table-level post-processing.
 */
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor;
using System;
using Devart.SytaTor.DbObjectModels;
using Devart.Shell;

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
      var column = (SqlColumnModel)modelInfo.Model;

      // An explicit collation is kept; only a null or empty one is filled in.
      if (!String.IsNullOrEmpty(column.Collation))
        return;

      string dataType = column.DataType != null ? column.DataType.Name : null;
      if (dataType == null)
        return;
      IDataTypeHelper helper = ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<IDataTypeHelper>();

      if (!helper.IsInCategory(dataType, "StringCategory", "TextCategory"))
        return;

      // A column owned by a parameter reaches its database through the parameter's parent object
      // instead of through itself.
      IDbObjectModel parent = (column.Parent.Type == DbObjectType.Parameter) 
        ? column.Parent.Parent.Object 
        : column;

      var dbModel = (SqlDatabaseModel) GetDatabaseFrom(parent);
      column.Collation = dbModel.CollationName;
    }
  }
}
