/*
 * Resolves SQL Server statistics models: TargetColumns references go through the shared column
 * resolution, and after resolution a system-named statistic with no column list borrows the column
 * references of the index with the same name on its table. Both post-resolution steps run
 * regardless of each other's result.
 */
using System.Linq;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer
{
  internal class SqlStatisticModelResolver : SqlServerModelResolver
  {
    public SqlStatisticModelResolver(IIocContainer container, IObjectRepository repository)
      : base(container, repository)
    {
    }

    public override DbObjectType ModelType
    {
      get { return DbObjectType.Statistic; }
    }

    protected override bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
    {
      if (reference.Description == "TargetColumns")
        return ResolveColumnReferences(modelInfo, reference);

      return base.ResolveReference(modelInfo, reference);
    }

    protected override bool AfterResolve(BinderModelInfo modelInfo)
    {
      return CopyColumnsFromIndex(modelInfo) & base.AfterResolve(modelInfo);
    }

    private bool CopyColumnsFromIndex(BinderModelInfo modelInfo)
    {
      // Statistics that are user-created, user-named or already have TargetColumns need nothing
      // copied.
      if (!modelInfo.Model.IsSystem || !((IDbSystemNamedObject)modelInfo.Model).IsSystemNamed ||
          (modelInfo.Model.GetReference("TargetColumns") != null))
      {
        return true;
      }

      SqlIndexModel targetIndex = null;
      var statistic = (SqlStatisticsModel) modelInfo.Model;
      IDbObjectModel table = statistic.Parent.Object ?? modelInfo.ParentModel;
      if (table == null)
        return false;

      foreach (IDbObjectModel member in table.Members.GetMembersOfType(DbObjectType.Index))
      {
        if (IsNameEquals(member.Name, statistic.Name))
        {
          // The first index with a matching name is taken; if it is not a SqlIndexModel, nothing
          // is copied.
          targetIndex = member as SqlIndexModel;
          break;
        }
      }

      bool result = false;
      if (targetIndex != null)
      {
        foreach (IDbObjectReference c in targetIndex.References)
        {
          if (c.Description == "TargetColumns")
          {
            statistic.AddReference(c);
            // Success means at least one TargetColumns reference was copied.
            result = true;
          }
        }
      }
      return result;
    }
  }
}
