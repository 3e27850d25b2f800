/*
 * Groups connection pools that are keyed by connection options and runs periodic maintenance on
 * them. GetConnectionPool returns a live pool with equal options or creates one, which it holds
 * only by weak reference; a pool is pruned only after ActivateConnectionPool adds it to the active
 * list. A timer first fires after 60 seconds and then every 30 seconds to prune each active pool.
 * Pools left with no connections are shut down, and dead weak references are dropped. Creating,
 * validating and destroying connections is delegated to the connection factory.
 */
using System;
using System.Collections;
using System.Threading;

namespace Devart.Common
{
	internal class DbConnectionPoolGroup
	{
		readonly DbConnectionPoolOptions poolOptions;
		readonly DbConnectionFactory connectionFactory;

		readonly ArrayList connectionPools;
		readonly ArrayList activePools;
		/// <summary>
		/// Keeping the timer in a field keeps it referenced for as long as the group exists, so it
		/// is not collected and keeps firing.
		/// </summary>
		private readonly Timer pruningTimer;
		/// <summary>
		/// Static, so one generator is shared by every pool group.
		/// </summary>
		static readonly CryptoRandom random = new CryptoRandom();
		
		const int PruningDueTime = 60 * 1000;  
		const int PruningPeriod  = 30 * 1000;  
		const int CleanupWaitMin = 10 * 1000; 
		const int CleanupWaitMax = 40 * 1000;

		/// <summary>
		/// Set to 1 while a prune runs and back to 0 when it ends, so a timer callback that
		/// overlaps a running prune does nothing.
		/// </summary>
		private int pruneCount;

		public DbConnectionPoolGroup(DbConnectionFactory connectionFactory, DbConnectionPoolOptions poolOptions)
		{
			this.poolOptions = poolOptions;
			this.connectionFactory = connectionFactory;
			connectionPools = new ArrayList();
			activePools = new ArrayList();
			pruningTimer = CreatePruningTimer();
		}

		public void Clear(bool forced)
		{
			lock (activePools)
			{
				foreach(DbConnectionPool pool in activePools)
					pool.Clear(random.Next(CleanupWaitMin, CleanupWaitMax), forced);
			}
		}

		private Timer CreatePruningTimer() {
			TimerCallback timerCallback = new TimerCallback(PruneConnectionPools);
			Timer timer = new Timer(timerCallback, null, PruningDueTime, PruningPeriod);
			return(timer);
		}

		internal DbConnectionPool GetActiveConnectionPool(DbConnectionOptions options)
		{
			DbConnectionPool[] poolsInUse;
			// The list is copied under the lock and searched outside it, so option comparisons do
			// not hold activePools.
			lock(activePools) 
			{
				poolsInUse = new DbConnectionPool[activePools.Count];
				activePools.CopyTo(poolsInUse, 0);
			}

			foreach(DbConnectionPool pool in poolsInUse)
			{
				if (pool.ConnectionOptions.Equals(options))
					return pool;
			}
			return null;
		}

		internal DbConnectionPool GetConnectionPool(DbConnectionOptions options)
		{
			lock (connectionPools)
			{
				WeakReference weakRef;
				DbConnectionPool connectionPool;
				foreach (object row in connectionPools)
				{
					weakRef = (row as WeakReference);
					if (weakRef == null)
						continue;
					if (!weakRef.IsAlive)
						continue;
					// An exception while reading the target or comparing options skips that entry
					// instead of failing the lookup.
					try
					{
						connectionPool = (weakRef.Target as DbConnectionPool);
						if ((connectionPool == null) || !connectionPool.ConnectionOptions.Equals(options))
							continue;
						return connectionPool;
					}
					catch
					{
					}
				}

				connectionPool = new DbConnectionPool(this, options);
				string connectionString = options.UsersConnectionString(true);
				DbMonitorHelper.OnPoolGroupCreate(ConnectionFactory.MonitorInstance, MonitorTracePoint.BeforeEvent, connectionPool, connectionString);
				DbMonitorHelper.OnPoolGroupCreate(ConnectionFactory.MonitorInstance, MonitorTracePoint.AfterEvent, connectionPool, connectionString);
				// The weak reference does not keep the pool alive; entries whose pool was
				// collected are removed in PruneConnectionPools.
				connectionPools.Add(new WeakReference(connectionPool));
				if (PoolOptions.UsePerformanceMonitor)
					connectionFactory.PerformanceMonitor.NumberOfActiveConnectionPools.Increment();
				return connectionPool;
			}
		}

		private void PruneConnectionPools(object state)
		{
			// Only the caller that changes 0 to 1 prunes; the Decrement in finally resets the flag
			// even if pruning throws.
			if (Interlocked.CompareExchange(ref pruneCount, 1, 0) == 0)
			{
				try
				{
					DbConnectionPool[] activePoolList;
					lock (activePools) 
					{
						activePoolList = new DbConnectionPool[activePools.Count];
						activePools.CopyTo(activePoolList, 0);
					}

					foreach (DbConnectionPool pool in activePoolList)
					{
						PruneConnectionPool(pool);
						// An empty pool leaves the active list only if Shutdown returns true; its
						// counters then move from active to inactive.
						if (pool.TotalCount == 0)
						{
							lock (activePools)
							{
								if (pool.Shutdown())
								{
									if (PoolOptions.UsePerformanceMonitor)
									{
										connectionFactory.PerformanceMonitor.NumberOfActiveConnectionPools.Decrement();
										connectionFactory.PerformanceMonitor.NumberOfInactiveConnectionPools.Increment();
									}
									activePools.Remove(pool);
								}
							}
						}
					}

					lock(connectionPools)
					{
						// The index advances only when nothing is removed, because RemoveAt shifts
						// the next entry into slot i.
						for (int i = 0; i < connectionPools.Count; )
						{
							WeakReference weakRef = (WeakReference)connectionPools[i];
							if (!weakRef.IsAlive)
							{
								if (PoolOptions.UsePerformanceMonitor)
									connectionFactory.PerformanceMonitor.NumberOfInactiveConnectionPools.Decrement();
								connectionPools.RemoveAt(i);
							}
							else
								i++;
						}
					}
				}
				finally
				{
					Interlocked.Decrement(ref pruneCount);
				}
			}
		}

		private void PruneConnectionPool(DbConnectionPool pool)
		{
			ArrayList connections = pool.Objects;
			lock (connections)
			{
				for (int i = 0; i < connections.Count; )
				{
					DbConnectionInternal connection = (DbConnectionInternal)connections[i];
					lock (connection)
					{
						// An emancipated connection is reclaimed: it is returned with PutObject if
						// it can be pooled, otherwise removed, and in both continue cases i stays
						// put so the entry now at i is examined next.
						if (connection.IsEmancipated)
						{
							connection.PrePush(null);
							if (PoolOptions.UsePerformanceMonitor)
								connectionFactory.PerformanceMonitor.NumberOfReclaimedConnections.Increment();
							if (connection.CanBePooled)
							{
								if (!pool.PutObject(connection))
									continue;
							}
							else
							{
								pool.RemoveObject(connection);
								continue;
							}
						}
					}
					i++;
				}
			}

			int waitQueues;
			int minFreeObjects;
			int timeoutQueues;
			int maxCreateCount;
			pool.EnqueueStatistics(out waitQueues, out minFreeObjects, out timeoutQueues, out maxCreateCount);
			int count = pool.Count;
			int pruneCount = 0;
			// At most Count objects are peeked. For example, lifetime 3 and minFreeObjects 5 give
			// 3 - 5 <= 0, so the object is removed while TotalCount exceeds MinPoolSize. Otherwise
			// it is validated when the pool requires it and is put back with its lifetime only if
			// valid.
			for (int i = 0; i < count; i++)
			{
				int lifetime;
				object oldestObject = pool.PeekObject(waitQueues, timeoutQueues, out lifetime);
				if (oldestObject == null)
					break;

				if (((lifetime - minFreeObjects) <= 0) && (pool.TotalCount > pool.MinPoolSize))
				{
					pool.RemoveObject(oldestObject);
					pruneCount++;
				}
				else
				{
					if (ValidateObject(oldestObject, pool.NeedValidateOnPruneConnPool()))
					{
						pool.PutObject(oldestObject, lifetime);
					}
					else
					{
						pool.RemoveObject(oldestObject);
						pruneCount++;
					}
				}
			}

			// For example, maxCreateCount 4 and pruneCount 1 doom 3 objects; if pruneCount is at
			// least maxCreateCount, no object is doomed.
			if (pruneCount < maxCreateCount)
			{
				maxCreateCount -= pruneCount;
				for (int i = 0; i < maxCreateCount; i++)
				{
					pool.DoomObject();
				}
			}

			pool.PoolValidated();
		}

		internal void ActivateConnectionPool(DbConnectionPool pool)
		{
			lock (activePools)
			{
				activePools.Add(pool);
			}
		}

		internal bool ValidateObject(object connection, bool need)
		{
			// When need is false, the connection is reported valid without calling the factory.
			if (need)
				return connectionFactory.ValidateConnection((DbConnectionInternal)connection);
			return true;
		}

		internal object CreateObject(DbConnectionPool pool, DbConnectionBase owningConnection)
		{
			return connectionFactory.CreatePooledConnection(pool, pool.ConnectionOptions, owningConnection);
		}

		internal void DestroyObject(object connection)
		{
			try
			{
				((DbConnectionInternal)connection).Dispose();
			}
			catch
			{ // swallow all exceptions during Destroy to ensure live connection caller isn't impacted
			}
		}

		public DbConnectionPoolOptions PoolOptions
		{
			get { return poolOptions; }
		}

		public DbConnectionFactory ConnectionFactory
		{
			get { return connectionFactory; }
		}
	}
}
