/*
 * Binds SQL Server object models through a set of type-specific resolvers registered at
 * construction. Resolvers needing the initial server use it to fill in server-derived defaults.
 * Schemas and servers are treated as roots in addition to the base root types. When an alter
 * object of a trigger has no targets, the binder gives it to the matching triggers. Otherwise the
 * base handling applies.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DbObjectModels;

namespace Devart.SytaTor.Repository.SqlServer
{
  /// <summary>
  /// Binds models into the common object model in context of a specified server object.
  /// </summary>
  public class SqlServerObjectBinder : DbObjectBinder
  {
    /// <summary>Initializes a new instance of the <see cref="SqlServerObjectBinder" /> class.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlServerObjectBinder(Shell.IIocContainer container, IObjectRepository repository, IDbObjectModel initialServer)
      : base(container, repository, initialServer)
    {
      // Each resolver reports the object type it handles through ModelType. Only the database and
      // database-file resolvers receive initialServer, which they use to fill database settings
      // and make file paths absolute.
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

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool IsRoot(DbObjectType type)
    {
      // Schema and Server are added to whatever the base already treats as roots.
      return base.IsRoot(type) || type == DbObjectType.Schema || type == DbObjectType.Server;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override IModelResolver CreateDefaultResolver()
    {
      // The fallback resolver is the SQL Server base resolver, so the table-source-under-parameter
      // re-parenting in GetParent also applies to types without a dedicated resolver.
      return new SqlServerModelResolver(Container, Repository);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnTargetsEmpty(IAlterObjectModel alterObject)
    {
      // Only trigger alters get special handling. Every other type keeps the base behaviour.
      if (alterObject.Type == DbObjectType.Trigger)
      {
        AddToTargetOfTrigger(alterObject);
      }
      else
      {
        base.OnTargetsEmpty(alterObject);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AddToTargetOfTrigger(IAlterObjectModel alterObject)
    {
      IDbObjectReference parent = alterObject.Parent;
      // When the parent is neither a database nor a server, the alter's "TargetObject" reference
      // names the object to resolve instead of the parent.
      bool isDDLTrigger = parent.Type != DbObjectType.Database && parent.Type != DbObjectType.Server;
      if (isDDLTrigger)
      {
        parent = alterObject.GetReference("TargetObject");
      }

      // Repository.Resolve is assumed to find the target. Both branches below dereference its
      // result without a null check.
      IDbObjectModel targetModel = Repository.Resolve(parent);
      IList<IDbObjectModel> triggers = null;
      if (isDDLTrigger)
      {
        // In this case the triggers are collected from the target's parent. Only those whose
        // Target is the resolved object receive the alter (see the check below).
        triggers = targetModel.Parent.Object.Members.GetMembersOfType(DbObjectType.Trigger);
      }
      else
      {
        // Under a database or server, every trigger of the resolved object receives the alter.
        triggers = targetModel.Members.GetMembersOfType(DbObjectType.Trigger);
      }
      if (triggers != null)
      {
        foreach (IDbObjectModel trigger in triggers)
        {
          TriggerModel triggerModel = trigger as TriggerModel;
          if (triggerModel != null)
          {
            if (!isDDLTrigger || triggerModel.Target.Object == targetModel)
            {
              // Members that are not TriggerModel instances are skipped.
              triggerModel.AddAlter(alterObject);
            }
          }
        }
      }
    }
  }
}
