/*
 * Builds dependency maps for the objects of one comparison side and passes each map to the task
 * context. Execute picks a named dependency builder and an object source by the scope set through
 * SetScope. BuildDependencies opens the context connection and initializes the builder, and
 * GroupByObjectType buckets the objects by type for that step.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.Compare;
using Devart.Shell;


namespace Tasks.Dependencies
{
	internal class DependencyTask : App.Tasks.TaskBase
	{
		private ComparisonSide scope;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public DependencyTask(TaskContext context, App.Services.ServiceContext serviceContext) : base(context, serviceContext)
		{
		}

		public ComparisonSide GetScope2()
		{
			return scope;
		}

		public void SetScope(ComparisonSide value)
		{
			scope = value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Execute(CancellationToken token)
		{
			// Only Source uses the "Database" builder, the GetReader objects and the live
			// connection. Base and Target use "Folder" without a connection, each side hands its
			// map to a different context method, and any other scope value throws
			// ArgumentException.
			switch (GetScope2())
			{
				case ComparisonSide.Base: 
					GetContext().DS7CdUaaAC(BuildDependencies(GetScope().GetContainer().Resolve<IDependencyBuilder>("Folder"), GetScope().ERlisHoijG().zk7tWJHrUv(), false));
					return;
				case ComparisonSide.Source: 
					GetContext().djRCrF5D3t(BuildDependencies(GetScope().GetContainer().Resolve<IDependencyBuilder>("Database"), GetScope().GetReader().zk7tWJHrUv(), true));
					return;
				case ComparisonSide.Target: 
					GetContext().aGfCXAO7o2(BuildDependencies(GetScope().GetContainer().Resolve<IDependencyBuilder>("Folder"), GetScope().GetWriter().zk7tWJHrUv(), false));
					return;
				default: 
					throw new ArgumentException();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private IDictionary<IDbObject, IList<DependencyInfo>> BuildDependencies(IDependencyBuilder builder, IEnumerable<IDbObject> dbObjects, bool useConnection)
		{
			var connection = GetContext().SleIk1qtem().uxyVkyV46K();
			Guard.ArgumentNotNull(connection, "connection");

			// The connection is opened whatever useConnection is, because its ServerInformation
			// reaches the builder either way; when useConnection is false, only the connection
			// argument becomes null.
			connection.Open();

			var databases = new[] { GetContext().SleIk1qtem().Database };

			builder.Initialize(databases, GroupByObjectType(dbObjects), useConnection ? connection : null, connection.ServerInformation, null, GetContext().Options.SchemaComparisonOptions);

			return builder.BuildDependencies();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private IDictionary<string, IList<IDbObject>> GroupByObjectType(IEnumerable<IDbObject> list)
		{
			// Keeps input order within each type, e.g. Table t1, View v1, Table t2 gives {Table:
			// [t1, t2], View: [v1]}; empty input gives an empty dictionary.
			var result = new Dictionary<string, IList<IDbObject>>();
			foreach (var current in list)
			{
				IList<IDbObject> list2 = null;
				if (result.ContainsKey(current.ObjectType))
				{
					list2 = result[current.ObjectType];
				}
				else
				{
					result.Add(current.ObjectType, list2 = new List<IDbObject>());
				}

				list2.Add(current);
			}
			return result;
		}
	}
}
