/*
 * Binds default objects by reusing the rule resolver's TargetObject handling unchanged. It
 * overrides only the model type and the description written on each target's back-reference.
 */
using Devart.SytaTor.DbObjectModels;
using System.Runtime.CompilerServices;
using Devart.Shell;
namespace Devart.SytaTor.Repository.SqlServer
{
  internal class SqlDefaultModelResolver : SqlRuleModelResolver
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlDefaultModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
    {
    }
    public override DbObjectType ModelType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return DbObjectType.Default;
      }
    }
    protected override string Description
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // This matches the description that default constraints write onto their columns.
        return "DefaultObject";
      }
    }
  }
}
