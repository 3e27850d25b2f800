/*
 * Binds event notification models whose parent may not be found the usual way. When base parent
 * resolution fails, it takes the grandparent from the parent reference, resolving it through the
 * repository if it isn't bound. It then searches the grandparent's members of the parent's type
 * for a name match and links the notification to that member in both directions.
 */
using Devart.SytaTor.DbObjectModels;
using System.Runtime.CompilerServices;
using System.Linq;
using System;
using Devart.Shell;
namespace Devart.SytaTor.Repository.SqlServer
{
  internal class SqlEventNotificationModelResolver : SqlServerModelResolver
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlEventNotificationModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
    {
    }
    public override DbObjectType ModelType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return DbObjectType.EventNotification;
      }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool ResolveParent(BinderModelInfo modelInfo, IDbObjectReference parentReference)
    {
      if (base.ResolveParent(modelInfo, parentReference))
      {
        return true;
      }
      IDbObjectModel model = modelInfo.Model;
      IDbObjectModel iDbObjectModel = modelInfo.ParentModel;
      // The grandparent reference's bound object is preferred, and the repository is asked only
      // when that object is null. A null result or a grandparent with no members ends the search
      // with false.
      iDbObjectModel = (model.Parent.Parent.Object ?? base.Repository.Resolve(model.Parent.Parent));
      if (iDbObjectModel == null || iDbObjectModel.Members.IsEmpty)
      {
        return false;
      }
      // Names are compared with IsNameEquals, and only the first match is used.
      var parent = (from m in iDbObjectModel.Members.GetMembersOfType(model.Parent.Type)
                    where this.IsNameEquals(m.Name, model.Parent.Name)
                    select m).FirstOrDefault<IDbObjectModel>();
      if (parent == null)
      {
        return false;
      }
      // Setting the reference's object and the parent's member list together keeps the link
      // consistent in both directions.
      model.Parent.Object = parent;
      parent.Members.Add(model);
      return true;
    }
  }
}
