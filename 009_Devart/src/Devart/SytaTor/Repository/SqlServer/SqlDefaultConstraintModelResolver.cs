/*
 * Binds default constraint models. When base resolution succeeds for a reference described as
 * "DefaultConstraint_Column", the referenced object (the constrained column) gets a back-reference
 * that points to this constraint.
 */
using Devart.SytaTor.DbObjectModels;
using System.Runtime.CompilerServices;
using Devart.Shell;
namespace Devart.SytaTor.Repository.SqlServer
{
  internal class SqlDefaultConstraintModelResolver : SqlServerModelResolver
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlDefaultConstraintModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
    {
    }
    public override DbObjectType ModelType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return DbObjectType.DefaultConstraint;
      }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
    {
      bool flag = base.ResolveReference(modelInfo, reference);
      if (flag && reference.Description == "DefaultConstraint_Column")
      {
        this.SetDefaultConstraint(modelInfo, reference);
      }
      return flag;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetDefaultConstraint(BinderModelInfo modelInfo, IDbObjectReference reference)
    {
      IDbObjectModel model = modelInfo.Model;
      // The back-reference is typed DefaultConstraint but described "DefaultObject", the same
      // description SqlDefaultModelResolver writes for bound defaults. A column therefore carries
      // either kind under one description.
      reference.Object.AddReference(new DbObjectReference
      {
        Name = model.Name,
        Object = model,
        Type = DbObjectType.DefaultConstraint,
        Description = "DefaultObject"
      });
    }
  }
}
