/*
 * Resolves event notification models, falling back to a manual parent lookup when the base
 * resolver cannot bind the parent. The fallback takes the grandparent reference, using its bound
 * object or a repository resolve. It then searches that model's members of the parent's type for a
 * matching name and links notification and parent in both directions.
 */
using System.Linq;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer
{
	class SqlEventNotificationModelResolver : SqlServerModelResolver
	{
		public SqlEventNotificationModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
		{
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.EventNotification; }
		}

		protected override bool ResolveParent(BinderModelInfo modelInfo, IDbObjectReference parentReference)
		{
			if (base.ResolveParent(modelInfo, parentReference))
			{
				return true;
			}

			IDbObjectModel model = modelInfo.Model;
			IDbObjectModel parentModel = modelInfo.ParentModel;
			parentModel = model.Parent.Parent.Object ?? Repository.Resolve(model.Parent.Parent);
			// A grandparent that cannot be found, or one with no members, leaves the parent
			// unbound and returns false.
			if (parentModel == null || parentModel.Members.IsEmpty)
			{
				return false;
			}
			IDbObjectModel parent = parentModel.Members.GetMembersOfType(model.Parent.Type)
				.Where(m => IsNameEquals(m.Name, model.Parent.Name)).FirstOrDefault();
			if (parent == null)
			{
				return false;
			}
			// Both sides are set: the reference points at the parent, and the parent lists this
			// notification among its members.
			model.Parent.Object = parent;
			parent.Members.Add(model);
			return true;
		}

	}
}
