/*
 * Binds rule models and is the base class for bound defaults. When a reference described as
 * "TargetObject" resolves, the target object gets a back-reference to this model. That
 * back-reference carries the model's name, type and parent, and its description comes from the
 * overridable Description property.
 */
using Devart.SytaTor.DbObjectModels;
using System.Runtime.CompilerServices;
using Devart.SytaTor.Common;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;
namespace Devart.SytaTor.Repository.SqlServer
{
  internal class SqlRuleModelResolver : SqlServerModelResolver
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlRuleModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
    {
    }
    public override DbObjectType ModelType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return DbObjectType.Rule;
      }
    }
    /// <summary>
    /// Subclasses override this to change only the back-reference description;
    /// SqlDefaultModelResolver returns "DefaultObject".
    /// </summary>
    protected virtual string Description
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return "Rule";
      }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
    {
      // The back-reference is added only when base resolution succeeds, and the base result is
      // returned unchanged.
      bool flag = base.ResolveReference(modelInfo, reference);
      if (flag && reference.Description == "TargetObject")
      {
        this.SetTargetObjectReference(modelInfo, reference);
      }
      return flag;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetTargetObjectReference(BinderModelInfo modelInfo, IDbObjectReference reference)
    {
      IDbObjectModel model = modelInfo.Model;
      reference.Object.AddReference(new DbObjectReference
      {
        Name = model.Name,
        Object = model,
        Description = Description,
        Type = model.Type,
        Parent = model.Parent
      });
    }
  }
}
