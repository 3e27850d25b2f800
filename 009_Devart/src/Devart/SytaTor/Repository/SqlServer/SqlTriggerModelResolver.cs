/*
 * Resolves trigger references with the base resolver. For the reference described as
 * "TargetObject", it also registers the trigger as a dependency of the resolved target. The
 * DependenciesAdded flag in the bind status limits this to one time per model. The result is false
 * when the base resolution fails or the target object is still null.
 */
#region Using Directives

using System.Runtime.CompilerServices;

#endregion

namespace Devart.SytaTor.Repository.SqlServer
{
  #region Classes

  internal class SqlTriggerModelResolver : SqlServerModelResolver
  {
    #region Constructors

    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlTriggerModelResolver(Shell.IIocContainer container, IObjectRepository repository)
      : base(container, repository)
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the type of the resolved models.
    /// </summary>
    /// <value>The type of the resolved models.</value>
    public override DbObjectType ModelType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return DbObjectType.Trigger; }
    }

    #endregion

    #region Methods

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
    {
      // The base runs first for every reference, so the target's Object is already filled in
      // before the check below.
      bool result = base.ResolveReference(modelInfo, reference);
      if (reference.Description == "TargetObject")
      {
        // The &= operator makes an unresolved target fail the whole reference even when the base
        // succeeded.
        result &= ResolveTargetOfTrigger(modelInfo, reference);
      }

      return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool ResolveTargetOfTrigger(BinderModelInfo modelInfo, IDbObjectReference reference)
    {
      IDbObjectModel model = modelInfo.Model;

      IDbObjectModel parentModel = modelInfo.ParentModel;

      bool isTargetResolved = false;

      // The assignment inside the condition records whether the target is resolved. When
      // dependencies were already added, the call succeeds without adding them again.
      if ((isTargetResolved = reference.Object != null) && modelInfo.Status.HasFlag(BindStatus.DependenciesAdded))
      {
        return true;
      }

      if (isTargetResolved)
      {
        // The flag is set before the dependency is added, so any later pass over this model takes
        // the early return above.
        modelInfo.Status |= BindStatus.DependenciesAdded;

        reference.Object.AddDependency(model);
      }

      return isTargetResolved;
    }

    #endregion
  }

  #endregion
}
