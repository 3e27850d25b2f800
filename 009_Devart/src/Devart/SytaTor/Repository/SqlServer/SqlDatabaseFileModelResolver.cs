/*
 * Makes a resolved database-file model's relative file name absolute by prefixing the default data
 * location of the server model passed in at construction. AfterResolve does this first and then
 * returns whatever the base AfterResolve returns. Rooted paths are left unchanged, and so are
 * names under a server with no default location.
 */
using System.Runtime.CompilerServices;
using System.IO;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.SytaTor.Repository.SqlServer
{
  internal class SqlDatabaseFileModelResolver : SqlServerModelResolver
  {
    private readonly IDbObjectModel initialServer;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlDatabaseFileModelResolver(Shell.IIocContainer container, IObjectRepository repository, IDbObjectModel initialServer)
      : base(container, repository)
    {
      this.initialServer = initialServer;
    }

    public override DbObjectType ModelType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return DbObjectType.DatabaseFile; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool AfterResolve(BinderModelInfo modelInfo)
    {
      SetFileFullName(modelInfo);

      return base.AfterResolve(modelInfo);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetFileFullName(BinderModelInfo modelInfo)
    {
      SqlDbFileModel dbFile = (SqlDbFileModel) modelInfo.Model;

      // This is a direct cast, so a non-null initialServer that is not a ServerModel throws
      // InvalidCastException. A null server skips the adjustment.
      ServerModel serverModel = (ServerModel) initialServer;

      if (serverModel != null)
      {
        if (!Path.IsPathRooted(dbFile.FileName) && !string.IsNullOrWhiteSpace(serverModel.DefaultDataLocation))
        {
          // Example: a DefaultDataLocation of "D:\Data" and a FileName of "shop.mdf" become
          // "D:\Data\shop.mdf".
          dbFile.FileName = Path.Combine(serverModel.DefaultDataLocation, dbFile.FileName);
        }
      }
    }
  }
}
