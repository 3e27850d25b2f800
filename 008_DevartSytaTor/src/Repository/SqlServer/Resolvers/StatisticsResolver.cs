/*
 * Resolves statistics models. The "TargetColumns" reference goes through ResolveColumnReferences.
 * After binding, a system-named system statistic that has no TargetColumns reference copies those
 * references from the same-named index on the same parent. AfterResolve joins the two results with
 * the non-short-circuit &, so the base step always runs. The result is true only if both steps
 * succeed.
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
  internal class StatisticsResolver : SqlModelResolver
  {
    public StatisticsResolver(IIocContainer c, IObjectRepository d)
      : base(c, d)
    {
    }

    public override DbObjectType ModelType
    {
      get
      {
        return DbObjectType.Statistic;
      }
    }

    protected override bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
    {
      if (reference.Description == "TargetColumns")
        return ResolveColumnReferences(modelInfo, reference);
      return base.ResolveReference(modelInfo, reference);
    }

    protected override bool AfterResolve(BinderModelInfo modelInfo)
    {
      return ResolveSystemStatisticsColumns(modelInfo) & base.AfterResolve(modelInfo);
    }

    private bool ResolveSystemStatisticsColumns(BinderModelInfo modelInfo)
    {
      // Non-system statistics, user-named ones, and ones that already have TargetColumns need no
      // work and count as success. A system model must implement IDbSystemNamedObject, or the cast
      // throws.
      if (!modelInfo.Model.IsSystem || !((IDbSystemNamedObject) modelInfo.Model).IsSystemNamed || modelInfo.Model.GetReference("TargetColumns") != null)
        return true;
      SqlIndexModel sqlIndexModel = (SqlIndexModel) null;
      SqlStatisticsModel sqlStatisticsModel = (SqlStatisticsModel) modelInfo.Model;
      // Falls back to the binder's ParentModel when the Parent reference is not yet set. With no
      // parent at all, the statistic fails.
      IDbObjectModel dbObjectModel = sqlStatisticsModel.Parent.Object ?? modelInfo.ParentModel;
      if (dbObjectModel == null)
        return false;
      // The first index whose name matches wins. A match that is not a SqlIndexModel leaves
      // sqlIndexModel null.
      foreach (IDbObjectModel dbObjectModel1 in dbObjectModel.Members.GetMembersOfType(DbObjectType.Index))
      {
        if (this.IsNameEquals(dbObjectModel1.Name, sqlStatisticsModel.Name))
        {
          sqlIndexModel = dbObjectModel1 as SqlIndexModel;
          break;
        }
      }
      bool flag = false;
      if (sqlIndexModel != null)
      {
        foreach (IDbObjectReference dbObjectReference in sqlIndexModel.References)
        {
          if (dbObjectReference.Description == "TargetColumns")
          {
            // Every TargetColumns reference of the index is added, not only the first.
            sqlStatisticsModel.AddReference(dbObjectReference);
            flag = true;
          }
        }
      }
      // Returns false when no matching index exists or the index has no TargetColumns reference,
      // and AfterResolve then reports failure.
      return flag;
    }
  }
}
