/*
 * Binds SQL Server object models by registering one resolver per object type, with
 * SqlServerModelResolver as the fallback for every other type. Schemas and servers count as roots
 * in addition to the base roots. When a trigger's alter object has no targets, it is attached to
 * the matching trigger models. For a database-level or server-level trigger, all triggers of the
 * resolved database or server are matched. For any other trigger, only triggers whose target is
 * the resolved TargetObject are matched.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;

#endregion

namespace Devart.SytaTor.Repository.SqlServer
{
	public class SqlServerObjectBinder : DbObjectBinder
	{
		public SqlServerObjectBinder(IIocContainer container, IObjectRepository repository, IDbObjectModel initialServer)
			: base(container, repository, initialServer)
		{
			// Only the database and database-file resolvers receive initialServer, which they use
			// to fill in missing server-derived values.
			RegisterModelResolvers(new IModelResolver[]
			                       {
				                       new SqlDatabaseModelResolver(container, repository, initialServer),
				                       new SqlTriggerModelResolver(container, repository),
				                       new SqlFileGroupModelResolver(container, repository),
				                       new SqlDatabaseFileModelResolver(container, repository, initialServer),
				                       new SqlTableModelResolver(container, repository),
				                       new SqlViewModelResolver(container, repository),
				                       new SqlColumnModelResolver(container, repository),
				                       new SqlIndexModelResolver(container, repository),
				                       new SqlForeignKeyModelResolver(container, repository),
				                       new SqlStatisticModelResolver(container, repository),
				                       new SqlExtendedPropertyModelResolver(container, repository),
									   new SqlDefaultConstraintModelResolver(container, repository),
									   new SqlRuleModelResolver(container, repository),
									   new SqlDefaultModelResolver(container, repository),
									   new SqlDatabaseRoleModelResolver(container, repository),
				                       new SqlEventNotificationModelResolver(container, repository),
				                       new SqlPermissionModelResolver(container, repository),
				                       new SqlUserModelResolver(container, repository)
			                       });
		}

		public override bool IsRoot(DbObjectType type)
		{
			return base.IsRoot(type) || type == DbObjectType.Schema || type == DbObjectType.Server;
		}

		protected override IModelResolver CreateDefaultResolver()
		{
			return new SqlServerModelResolver(Container, Repository);
		}

		/// <summary>
		/// Only alter objects of type Trigger are handled here; all others fall back to the base
		/// behaviour.
		/// </summary>
		protected override void OnTargetsEmpty(IAlterObjectModel alterObject)
		{
			if (alterObject.Type == DbObjectType.Trigger)
			{
				BindAlterObjectWithTrigger(alterObject);
				return;
			}
			base.OnTargetsEmpty(alterObject);
		}

		private void BindAlterObjectWithTrigger(IAlterObjectModel alterObject)
		{
			IDbObjectReference parent = alterObject.Parent;
			// alterDDLTrigger is true when the parent is neither a database nor a server; in that
			// case the TargetObject reference is resolved in place of the parent.
			bool alterDDLTrigger = !(parent.Type == DbObjectType.Database || parent.Type == DbObjectType.Server);

			if (alterDDLTrigger)
			{
				parent = alterObject.GetReference("TargetObject");
			}

			IDbObjectModel aimedObject = Repository.Resolve(parent);

			// For an object-level trigger, the triggers are listed from the members of the
			// target's own parent and are then filtered by target below.
			IList<IDbObjectModel> triggers = alterDDLTrigger ?
				aimedObject.Parent.Object.Members.GetMembersOfType(DbObjectType.Trigger) :
				aimedObject.Members.GetMembersOfType(DbObjectType.Trigger);

			if (triggers != null)
			{
				foreach (IDbObjectModel model in triggers)
				{
					TriggerModel trigger = model as TriggerModel;
					// Members that are not TriggerModel are skipped; each matching trigger
					// receives the alter object.
					if (trigger != null && (!alterDDLTrigger || trigger.Target.Object == aimedObject))
						trigger.AddAlter(alterObject);
				}
			}
		}

	}
}
