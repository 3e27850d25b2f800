/*
 * Base class for the SQL Server resolvers. It overrides parent lookup so that models of
 * TableSourceMembers types whose parent is a parameter are attached to that parameter's data type.
 * modelInfo.ParentModel is always set: to the parameter in that case, otherwise to the parent from
 * the base lookup.
 */
using System;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer.Resolvers
{
  internal class SqlModelResolver : ModelResolver
  {
    public SqlModelResolver(IIocContainer c, IObjectRepository d)
      : base(c, d)
    {
    }

    protected override IDbObjectModel GetParent(BinderModelInfo modelInfo)
    {
      IDbObjectModel parentModel = base.GetParent(modelInfo);
      if (parentModel != null && parentModel.Type == DbObjectType.Parameter && Devart.SytaTor.DbObjectType.TableSourceMembers.Contains(modelInfo.Model.Type))
      {
        SqlParameterModel parameter = parentModel as SqlParameterModel;
        IDbObjectModel dataTypeModel = parameter.DataType.Object;
        // The data type takes the parameter's RootUID only when it has none of its own.
        if (string.IsNullOrEmpty(dataTypeModel.RootUID))
          dataTypeModel.RootUID = parameter.RootUID;
        modelInfo.ParentModel = parameter;
        return dataTypeModel;
      }
      modelInfo.ParentModel = parentModel;
      return parentModel;
    }
  }
}
