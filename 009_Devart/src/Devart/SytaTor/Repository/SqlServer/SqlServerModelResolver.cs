/*
 * Serves as the default SQL Server resolver and the base class of the specific ones. GetParent
 * passes the base parent through unchanged, except for members of a table source that sit under a
 * parameter. Those members are re-parented to the parameter's data type. Either way,
 * modelInfo.ParentModel is set to the logical parent, which is the parameter itself in the
 * redirected case.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.SytaTor.Repository.SqlServer
{
  internal class SqlServerModelResolver : ModelResolver
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlServerModelResolver(Shell.IIocContainer container, IObjectRepository repository)
      : base(container, repository)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override IDbObjectModel GetParent(BinderModelInfo modelInfo)
    {
      IDbObjectModel parent = base.GetParent(modelInfo);

      if (parent != null && parent.Type == DbObjectType.Parameter && DbObjectType.TableSourceMembers.Contains(modelInfo.Model.Type))
      {
        SqlParameterModel parameterModel = parent as SqlParameterModel;
        parent = ((ParameterModel)parameterModel).DataType.Object;
        // The data type takes the parameter's RootUID only when it has none of its own.
        if (string.IsNullOrEmpty(parent.RootUID))
        {
          parent.RootUID = ((DbObjectModel)parameterModel).RootUID;
        }
        modelInfo.ParentModel = parameterModel;
      }
      else
      {
        modelInfo.ParentModel = parent;
      }

      return parent;
    }
  }
}
