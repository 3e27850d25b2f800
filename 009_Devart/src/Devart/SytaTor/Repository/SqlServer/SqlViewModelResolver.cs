/*
 * After a SQL Server view is resolved, each of its columns that lacks a TargetColumns reference is
 * given one from the view's own TargetColumns references, matched by position.
 */
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.DbObjectModels;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer
{
  internal class SqlViewModelResolver : SqlServerModelResolver
  {
    public SqlViewModelResolver(IIocContainer container, IObjectRepository repository)
      : base(container, repository)
    {
    }

    public override DbObjectType ModelType
    {
      get { return DbObjectType.View; }
    }

    protected override bool AfterResolve(BinderModelInfo modelInfo)
    {
      return ResolveViewColumn(modelInfo) & base.AfterResolve(modelInfo);
    }

    private bool ResolveViewColumn(BinderModelInfo modelInfo)
    {
      IDbObjectModel view = modelInfo.Model;
      IList<IDbObjectModel> columns = view.Members.GetMembersOfType(DbObjectType.Column);
      // A view with no column members fails resolution.
      if (columns.Count == 0)
        return false;
      if (columns.All(x => x.GetReference("TargetColumns") != null))
        return true;
      List<IDbObjectReference> references =
        view.References.Where(x => x.Description == "TargetColumns").ToList();
      // Pairing only happens when the counts match, e.g. three columns and three references give
      // column i reference i; otherwise nothing is assigned and the result is still true.
      if (columns.Count == references.Count)
      {
        for (int i = 0; i < references.Count; i++)
        {
          if (columns[i].GetReference("TargetColumns") == null)
            columns[i].AddReference(references[i]);
        }
      }
      return true;
    }
  }
}
