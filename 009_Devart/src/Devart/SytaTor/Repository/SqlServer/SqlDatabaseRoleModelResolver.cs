/*
 * Binds database role models. It extends base reference resolution so that a reference described
 * as "RoleMember", once it resolves, adds its object to the role's member list.
 */
using Devart.SytaTor.DbObjectModels;
using System.Runtime.CompilerServices;
using Devart.Shell;
namespace Devart.SytaTor.Repository.SqlServer
{
  internal class SqlDatabaseRoleModelResolver : SqlServerModelResolver
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlDatabaseRoleModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
    {
    }
    public override DbObjectType ModelType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return DbObjectType.DatabaseRole;
      }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
    {
      bool flag = base.ResolveReference(modelInfo, reference);
      // Members are added only after the base call succeeds, and its result is passed back
      // unchanged. A failed reference therefore still reports failure and adds nothing.
      if (flag && reference.Description == "RoleMember")
      {
        modelInfo.Model.Members.Add(reference.Object);
      }
      return flag;
    }
  }
}
