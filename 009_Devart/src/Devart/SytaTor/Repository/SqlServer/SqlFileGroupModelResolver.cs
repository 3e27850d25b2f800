/*
 * Keeps at most one default filegroup of each filegroup type within a database after each
 * filegroup model resolves. A primary filegroup becomes the default only when no other filegroup
 * of its type already is. A non-primary filegroup marked default takes the flag away from the
 * existing default. Filegroups with no parent database, and those of type FileStreamDataFileGroup,
 * are left untouched. The base AfterResolve result is returned.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Devart.Data.SqlServer;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.SytaTor.Repository.SqlServer
{
  internal class SqlFileGroupModelResolver : SqlServerModelResolver
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlFileGroupModelResolver(Shell.IIocContainer container, IObjectRepository repository)
      : base(container, repository)
    {
    }

    public override DbObjectType ModelType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return DbObjectType.FileGroup; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool AfterResolve(BinderModelInfo modelInfo)
    {
      SetDefaultFilegroup(modelInfo);

      return base.AfterResolve(modelInfo);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetDefaultFilegroup(BinderModelInfo modelInfo)
    {
      SqlDbFileGroupModel fileGroup = (SqlDbFileGroupModel) modelInfo.Model;

      IDbObjectModel database = ((DbObjectModel) fileGroup).Parent.Object;

      if (database == null)
      {
        return;
      }
      if (fileGroup.FileGroupType == SqlDbFileGroupType.FileStreamDataFileGroup)
      {
        return;
      }

      SqlDbFileGroupModel current =
        (SqlDbFileGroupModel)
          database.Members.GetMembersOfType(DbObjectType.FileGroup).Where(
            m =>
            {
              SqlDbFileGroupModel fg = (SqlDbFileGroupModel) m;

              // Only other filegroups of the same type that are marked default count as
              // competitors.
              return fileGroup != fg && fg.FileGroupType == fileGroup.FileGroupType && fg.IsDefault;
            }).FirstOrDefault();

      if (fileGroup.IsPrimary)
      {
        // This overwrites the primary's flag in both directions. It is cleared even if it was set,
        // whenever another default of the same type exists.
        fileGroup.IsDefault = current == null;
      }
      else
      {
        if (fileGroup.IsDefault && current != null)
        {
          // Only the first competing default found is cleared.
          current.IsDefault = false;
        }
      }
    }
  }
}
