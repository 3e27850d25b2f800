/*
 * Reconciles the IsDefault flag of a filegroup, after binding, with the other filegroups of the
 * same type in its parent. The primary filegroup becomes default only when no other filegroup of
 * its type already is. A non-primary filegroup marked default removes the flag from the existing
 * default. FILESTREAM filegroups and filegroups without a parent are left as they are.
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
  internal class FileGroupResolver : SqlModelResolver
  {
    public FileGroupResolver(IIocContainer c, IObjectRepository d)
      : base(c, d)
    {
    }

    public override DbObjectType ModelType
    {
      get
      {
        return DbObjectType.FileGroup;
      }
    }

    protected override bool AfterResolve(BinderModelInfo modelInfo)
    {
      this.ResolveDefaultFileGroup(modelInfo);
      return base.AfterResolve(modelInfo);
    }

    private void ResolveDefaultFileGroup(BinderModelInfo modelInfo)
    {
      SqlDbFileGroupModel fileGroup = (SqlDbFileGroupModel) modelInfo.Model;
      IDbObjectModel dbObjectModel = ((DbObjectModel) fileGroup).Parent.Object;
      if (dbObjectModel == null || fileGroup.FileGroupType == SqlDbFileGroupType.FILESTREAM)
        return;
      // The first other filegroup in the same parent with the same FileGroupType that is already
      // default. The reference comparison keeps the filegroup being bound out of the search.
      SqlDbFileGroupModel defaultFilegroup = (SqlDbFileGroupModel) Enumerable.FirstOrDefault<IDbObjectModel>(Enumerable.Where<IDbObjectModel>((System.Collections.Generic.IEnumerable<IDbObjectModel>) dbObjectModel.Members.GetMembersOfType(DbObjectType.FileGroup), m =>
      {
        SqlDbFileGroupModel other = (SqlDbFileGroupModel) m;
        return (object) fileGroup != (object) other && other.FileGroupType == fileGroup.FileGroupType && other.IsDefault;
      }));
      if (fileGroup.IsPrimary)
      {
        // This also clears IsDefault on a primary filegroup when another filegroup of its type is
        // already default.
        fileGroup.IsDefault = defaultFilegroup == null;
      }
      else
      {
        // For example, if B is bound with IsDefault while A is default, A is cleared and B stays
        // default. A non-default B changes nothing.
        if (!fileGroup.IsDefault || defaultFilegroup == null)
          return;
        defaultFilegroup.IsDefault = false;
      }
    }
  }
}
