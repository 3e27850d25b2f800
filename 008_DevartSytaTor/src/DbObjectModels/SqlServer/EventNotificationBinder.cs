/*
 * Binds event notifications when the base cannot resolve their parent. The code takes the
 * grandparent reference, resolves it through the repository if its object is not yet set, and
 * finds among its members the object whose type and name match the notification's parent
 * reference. It then links the notification and that object in both directions.
 */
using System.Linq;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
    internal class EventNotificationBinder : DbObjectModelBinder
    {
        #region ..ctor
        public EventNotificationBinder(IIocContainer c, IObjectRepository d) : base(c, d)
        {
        }
        #endregion

        #region DbObjectModelBinder
        public override DbObjectType ModelType
        {
            get { return DbObjectType.EventNotification; }
        }
        #endregion

        #region IModelMetadataBinder members
        protected override bool ResolveParent(BinderModelInfo dto, IDbObjectReference reference)
        {
            if (base.ResolveParent(dto, reference))
                return true;

            var model = dto.Model;

            // model.Parent.Parent must exist here; only its Object may still be null.
            var parent = model.Parent.Parent.Object;

            if (parent == null)
                parent = Repository.Resolve(model.Parent.Parent);

            if (parent == null || parent.Members.IsEmpty)
                return false;

            // Candidates are filtered by model.Parent.Type and compared by name through
            // IsNameEquals; if several match, the first is taken.
            var queue = parent.Members.GetMembersOfType(model.Parent.Type).Where(m => IsNameEquals(m.Name, model.Parent.Name)).FirstOrDefault();

            if (queue == null)
                return false;

            // The parent reference gets the found object, and the found object lists the
            // notification among its members.
            model.Parent.Object = queue;
            queue.Members.Add(model);

            return true;
        }
        #endregion
    }
}
