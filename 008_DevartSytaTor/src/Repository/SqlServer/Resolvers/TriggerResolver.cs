/*
 * Resolves trigger references through the base class. For "TargetObject" it also registers the
 * trigger as a dependency of the target object. The BindStatus.DependenciesAreSet flag on the
 * binder info keeps later passes from adding the same dependency again.
 */
using System;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer.Resolvers
{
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

    protected override bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
    {
      // The base step runs first, so reference.Object is already filled in when the target is
      // checked.
      bool flag = base.ResolveReference(modelInfo, reference);
      if (reference.Description == "TargetObject")
        flag &= this.ResolveTargetObject(modelInfo, reference);
      return flag;
    }

    private bool ResolveTargetObject(BinderModelInfo modelInfo, IDbObjectReference reference)
    {
      IDbObjectModel model = modelInfo.Model;
      IDbObjectModel parentModel = modelInfo.ParentModel;
      bool flag;
      // If the target is resolved and the dependency is already registered, this succeeds without
      // adding it again.
      if ((flag = reference.Object != null) && modelInfo.Status.HasFlag(BindStatus.DependenciesAreSet))
        return true;
      if (flag)
      {
        modelInfo.Status |= BindStatus.DependenciesAreSet;
        reference.Object.AddDependency(model);
      }
      // False when no target was found. The flag stays unset, so a later pass can still register
      // the dependency.
      return flag;
    }
  }
}
