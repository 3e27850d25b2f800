using System;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer.Resolvers
{
  /// <summary>
  /// Links a trigger to its target object and registers the trigger as a dependency of that target.
  /// </summary>
  internal class TriggerResolver : SqlModelResolver
  {
    public TriggerResolver(IIocContainer c, IObjectRepository d)
      : base(c, d)
    {
    }

    public override DbObjectType ModelType
    {
      get
      {
        return DbObjectType.Trigger;
      }
    }

    protected override bool ResolveReference(BinderModelInfo c, IDbObjectReference d)
    {
      // Base resolution runs first so the target reference can already hold its object.
      bool flag = base.ResolveReference(c, d);
      if (d.Description == "TargetObject")
        flag &= this.ResolveTargetObject(c, d);
      return flag;
    }

    private bool ResolveTargetObject(BinderModelInfo c, IDbObjectReference d)
    {
      IDbObjectModel model = c.Model;
      IDbObjectModel parentModel = c.ParentModel;
      bool flag;
      // DependenciesAreSet guards against adding the dependency twice when the reference is
      // resolved again.
      if ((flag = d.Object != null) && c.Status.HasFlag((Enum) BindStatus.DependenciesAreSet))
        return true;
      if (flag)
      {
        c.Status |= BindStatus.DependenciesAreSet;
        d.Object.AddDependency(model);
      }
      // False while the target object is still unknown.
      return flag;
    }
  }
}
