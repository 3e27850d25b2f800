using System;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer.Resolvers
{
  /// <summary>
  /// Shared parent lookup for SQL Server resolvers.
  /// </summary>
  internal class SqlModelResolver : ModelResolver
  {
    public SqlModelResolver(IIocContainer c, IObjectRepository d)
      : base(c, d)
    {
    }

    protected override IDbObjectModel GetParent(BinderModelInfo c)
    {
      IDbObjectModel dbObjectModel1 = base.GetParent(c);
      // Members of a table-valued parameter are parented to the parameter's data type object, not
      // to the parameter.
      if (dbObjectModel1 != null && dbObjectModel1.Type == DbObjectType.Parameter && Devart.SytaTor.DbObjectType.TableSourceMembers.Contains(c.Model.Type))
      {
        SqlParameterModel parameter = dbObjectModel1 as SqlParameterModel;
        IDbObjectModel dbObjectModel2 = parameter.DataType.Object;
        // The type object inherits the parameter's RootUID when it has none.
        if (string.IsNullOrEmpty(dbObjectModel2.RootUID))
          dbObjectModel2.RootUID = parameter.RootUID;
        // ParentModel stays the parameter while the returned parent is the type.
        c.ParentModel = parameter;
        return dbObjectModel2;
      }
      c.ParentModel = dbObjectModel1;
      return dbObjectModel1;
    }
  }
}
