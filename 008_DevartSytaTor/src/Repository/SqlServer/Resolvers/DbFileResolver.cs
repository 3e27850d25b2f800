/*
 * Turns a relative database file name into a full path after binding. It prefixes the name with
 * the DefaultDataLocation of the server model passed to the constructor. Rooted names, a null
 * server and a blank data location leave FileName unchanged.
 */
using System.IO;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer.Resolvers
{
  internal class DbFileResolver : SqlModelResolver
  {
    private IDbObjectModel defaultServer;

    public DbFileResolver(IIocContainer c, IObjectRepository d, IDbObjectModel m)
      : base(c, d)
    {
      this.defaultServer = m;
    }

    public override DbObjectType ModelType
    {
      get
      {
        return DbObjectType.DatabaseFile;
      }
    }

    protected override bool AfterResolve(BinderModelInfo modelInfo)
    {
      this.ResolveFileName(modelInfo);
      return base.AfterResolve(modelInfo);
    }

    private void ResolveFileName(BinderModelInfo modelInfo)
    {
      SqlDbFileModel sqlDbFileModel = (SqlDbFileModel) modelInfo.Model;
      // Hard cast: a non-null server model that is not a ServerModel throws InvalidCastException.
      // A null value passes through and is handled by the check below.
      ServerModel serverModel = (ServerModel) this.defaultServer;
      if (serverModel == null || Path.IsPathRooted(sqlDbFileModel.FileName) || string.IsNullOrWhiteSpace(serverModel.DefaultDataLocation))
        return;
      // For example, location "D:\Data" and FileName "db1.mdf" give "D:\Data\db1.mdf".
      sqlDbFileModel.FileName = Path.Combine(serverModel.DefaultDataLocation, sqlDbFileModel.FileName);
    }
  }
}
