/*
 * Pools open database connections for each set of connection options and trims them in the
 * background. ConnectionPool keeps idle connections in a fixed-size ring (items and versions, read
 * at head, written at tail). It counts every connection it opened in totalCount. Get takes from
 * the ring or opens a new connection, while TryRelease and Enqueue put connections back stamped
 * with a version number. PoolManager finds or creates pools through weak references, and Get
 * registers a pool in the manager's pools list through Close. A manager timer then runs
 * CleanupPool on each registered pool, using GetStatistics' version history to discard long-idle
 * connections, and drops pools left with no connections.
 */
namespace Devart.Common.Devart.Data.SqlShim1294312 {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using System.Threading;

	/// <summary>
	/// Lock order seen here: Get holds syncRoot while taking queueLock or connections, and
	/// CleanupPool holds connections while TryRelease takes queueLock.
	/// </summary>
	internal sealed class ConnectionPool {
		private readonly ConnectionOptions options;

		private readonly PoolManager manager;

		private readonly int maxSize;

		private readonly int minSize;

		/// <summary>
		/// Version stamp per ring slot, parallel to items; comparisons subtract stamps so ordering
		/// survives int wraparound.
		/// </summary>
		private readonly int[] versions;

		/// <summary>
		/// Last eight version snapshots, newest at index 0, shifted one place by each GetStatistics
		/// call.
		/// </summary>
		private readonly int[] history;

		private readonly object[] items;

		private readonly object syncRoot;

		private readonly object queueLock;

		private readonly bool useLifetime;

		private readonly TimeSpan lifetime;

		private readonly TimeSpan waitTimeout;

		private readonly AutoResetEvent availableEvent;

		/// <summary>
		/// Every connection opened and not yet discarded, busy or idle.
		/// </summary>
		private readonly ArrayList connections;

		private ConnectionOwner owner;

		private Timer timer;

		private bool closing;

		private int timerVersion;

		/// <summary>
		/// Connections opened minus discarded, idle ones included; GetBusyCount returns this total.
		/// </summary>
		private int totalCount;

		private int idleCount;

		/// <summary>
		/// Low-water mark of idleCount minus minSize, lowered only on enqueue. Example: minSize 2,
		/// surplus 5, an enqueue leaving idleCount 4 gives 4 &lt; 7, so surplus becomes 2.
		/// </summary>
		private int surplus;

		private int head;

		private int tail;

		/// <summary>
		/// Raised by each kept TryRelease and stamped on queued entries, so cleanup can tell how
		/// many cycles ago they came back.
		/// </summary>
		private int version;

		/// <summary>
		/// While true, NeedsRefresh is true and Get validates the connection it hands out.
		/// </summary>
		private bool locked;

		/// <summary>
		/// The ring arrays are sized to maxSize, so at most maxSize connections wait idle; the
		/// third setting counts seconds.
		/// </summary>
		internal ConnectionPool(PoolManager manager, ConnectionOptions options) {
			this.manager = manager;
			this.options = options;
			maxSize = manager.GetSettings().d();
			minSize = manager.GetSettings().e();
			waitTimeout = new TimeSpan(0, 0, manager.GetSettings().a());
			useLifetime = manager.GetSettings().h();
			lifetime = manager.GetSettings().c();
			items = new object[maxSize];
			versions = new int[maxSize];
			history = new int[8];
			syncRoot = new object();
			queueLock = new object();
			availableEvent = new AutoResetEvent(false);
			connections = new ArrayList(maxSize);
		}

		/// <summary>
		/// Runs wholly under syncRoot: fills up to minSize, then hands out the oldest idle
		/// connection, else opens a new one below maxSize.
		/// </summary>
		public object Get(ConnectionRequest request) {
			object obj;
			Monitor.Enter(syncRoot);
			try {
				// Registers the pool with the manager on first use, and again after TryFinalize
				// clears the flag.
				if (!IsClosing()) {
					Close();
				}
				// Warm-up entries take the current version without raising it; with minSize 3 and
				// an empty pool, three are queued and the first is taken below.
				while (totalCount < minSize) {
					object created = CreateConnection(request);
					Monitor.Enter(queueLock);
					try {
						Interlocked.Exchange(ref items[tail], created);
						Interlocked.Exchange(ref versions[tail], version);
						if (++tail == maxSize) {
							tail = 0;
						}
						int num = Interlocked.Increment(ref idleCount);
						if (options.an()) {
							GetManager().GetFactory().b().i.d();
						}
						if (num < surplus + minSize) {
							surplus = num - minSize;
						}
					} finally {
						Monitor.Exit(queueLock);
					}
					Interlocked.Increment(ref totalCount);
				}
				if (idleCount > 0) {
					if (options.an()) {
						GetManager().GetFactory().b().etz.d();
					}
					PoolTracer.a(request.h().hy(), MonitorTracePoint.BeforeEvent, (IDbConnection)request, ((options != null) ? options.id(true) : string.Empty), (object)this);
					obj = Interlocked.Exchange(ref items[head], null);
					if (++head == maxSize) {
						head = 0;
					}
					Interlocked.Decrement(ref idleCount);
					if (options.an()) {
						GetManager().GetFactory().b().i.e();
					}
					// A failed check closes the connection through Discard, which lowers
					// totalCount, and the replacement raises it again, keeping the total
					// unchanged.
					if (NeedsRefresh()) {
						if (manager.ValidateConnection(obj, true)) {
							Unlock();
						} else {
							Discard(obj);
							obj = CreateConnection(request);
							Interlocked.Increment(ref totalCount);
						}
					}
					if (!IsOpen(obj)) {
						Discard(obj);
						obj = CreateConnection(request);
						Interlocked.Increment(ref totalCount);
					}
					PoolTracer.a(request.h().hy(), MonitorTracePoint.AfterEvent, (IDbConnection)request, ((options != null) ? options.id(true) : string.Empty), (object)this);
					return obj;
				}
				// At capacity with nothing idle: when the helper call on availableEvent and
				// waitTimeout returns true, Get starts over (Monitor lets this thread re-enter
				// syncRoot); otherwise the caller gets null.
				if (totalCount == maxSize) {
					if (ConnectionHelper.a(availableEvent, waitTimeout, false)) {
						return Get(request);
					}
					return null;
				}
				obj = CreateConnection(request);
				Interlocked.Increment(ref totalCount);
			} finally {
				Monitor.Exit(syncRoot);
			}
			return obj;
		}

		/// <summary>
		/// Closes the connection and returns false when ejv() is false, when useLifetime is on and
		/// r() plus lifetime is already past in UTC, or when it is not Open. A kept connection gets
		/// a freshly incremented version.
		/// </summary>
		public bool TryRelease(object connection) {
			PooledConnection val = (PooledConnection)connection;
			if (!val.ejv() || (useLifetime && val.r().Add(lifetime) < DateTime.UtcNow) || val.bn9() != ConnectionState.Open) {
				Discard(connection);
				return false;
			}
			Enqueue(connection, Interlocked.Increment(ref version));
			return true;
		}

		/// <summary>
		/// Signals availableEvent so a waiting Get can retry. The caller picks the version, so
		/// CleanupPool can requeue a connection with its old stamp; non-PooledConnection objects
		/// skip the Open check.
		/// </summary>
		public void Enqueue(object connection, int connectionVersion) {
			PooledConnection val = connection as PooledConnection;
			if (val != null && val.bn9() != ConnectionState.Open) {
				throw new InvalidOperationException("Trying to put closed connection to pool");
			}
			Monitor.Enter(queueLock);
			try {
				Interlocked.Exchange(ref items[tail], connection);
				Interlocked.Exchange(ref versions[tail], connectionVersion);
				if (++tail == maxSize) {
					tail = 0;
				}
				int num = Interlocked.Increment(ref idleCount);
				if (options.an()) {
					GetManager().GetFactory().b().i.d();
				}
				if (num < surplus + minSize) {
					surplus = num - minSize;
				}
				availableEvent.Set();
			} finally {
				Monitor.Exit(queueLock);
			}
		}

		public bool NeedsRefresh() {
			if (!locked) {
				return options.ak();
			}
			return true;
		}

		/// <summary>
		/// CleanupPool passes this as the check flag, so the factory validates idle connections
		/// there only when ak() is false.
		/// </summary>
		public bool IsDisabled()
			=> !options.ak();

		public void Lock() {
			Monitor.Enter(queueLock);
			try {
				locked = true;
			} finally {
				Monitor.Exit(queueLock);
			}
		}

		public void Unlock() {
			Monitor.Enter(queueLock);
			try {
				locked = false;
			} finally {
				Monitor.Exit(queueLock);
			}
		}

		private bool IsOpen(object connection) {
			PooledConnection val = (PooledConnection)connection;
			return val.bn9() == ConnectionState.Open;
		}

		/// <summary>
		/// recentVersion is the version saved at the previous call, and oldestVersion the one saved
		/// eight calls ago (zero until history fills). excess is (surplus + 6) / 8: surplus 1 gives
		/// 0, 2 gives 1, 10 gives 2, and zero or negative gives at most 0. surplus restarts from
		/// the idle count left after trimming, and tailIndex marks where this cycle's entries end.
		/// </summary>
		public void GetStatistics(out int recentVersion, out int oldestVersion, out int tailIndex, out int excess) {
			int num = history.Length - 1;
			recentVersion = history[0];
			oldestVersion = history[num];
			Array.Copy(history, 0, history, 1, num);
			history[0] = GetVersion();
			Monitor.Enter(queueLock);
			try {
				excess = (surplus + 8 - 2) / 8;
				surplus = GetCount() - minSize - excess;
				tailIndex = tail;
			} finally {
				Monitor.Exit(queueLock);
			}
		}

		/// <summary>
		/// Takes head only if it precedes stopIndex and its version is not newer than maxVersion. A
		/// full ring has head equal to tail, hence the idleCount == maxSize exception; -1 never
		/// stops. A null result with version 0 ends the callers' loops.
		/// </summary>
		public object TakeIdle(int maxVersion, int stopIndex, out int connectionVersion) {
			Monitor.Enter(syncRoot);
			try {
				if (idleCount > 0 && (head != stopIndex || idleCount == maxSize) && versions[head] - maxVersion <= 0) {
					object result = Interlocked.Exchange(ref items[head], null);
					connectionVersion = versions[head];
					if (++head == maxSize) {
						head = 0;
					}
					Interlocked.Decrement(ref idleCount);
					if (options.an()) {
						GetManager().GetFactory().b().i.e();
					}
					return result;
				}
				connectionVersion = 0;
				return null;
			} finally {
				Monitor.Exit(syncRoot);
			}
		}

		/// <summary>
		/// The connection is closed after syncRoot is released, so Get is not blocked by the close;
		/// no-op when nothing is idle.
		/// </summary>
		public void RemoveIdle() {
			object obj = null;
			Monitor.Enter(syncRoot);
			try {
				if (idleCount > 0) {
					obj = Interlocked.Exchange(ref items[head], null);
					if (++head == maxSize) {
						head = 0;
					}
					Interlocked.Decrement(ref idleCount);
					if (options.an()) {
						GetManager().GetFactory().b().i.e();
					}
				}
			} finally {
				Monitor.Exit(syncRoot);
			}
			if (obj == null) {
				return;
			}
			Discard(obj);
		}

		/// <summary>
		/// Unlike Discard, leaves totalCount and availableEvent untouched.
		/// </summary>
		private void Destroy(object connection) {
			Monitor.Enter(connections);
			try {
				connections.Remove(connection);
			} finally {
				Monitor.Exit(connections);
			}
			manager.CloseConnection(connection);
			if (options.an()) {
				manager.GetFactory().b().l.e();
			}
		}

		/// <summary>
		/// Signalling availableEvent lets a Get waiting at capacity open a replacement. Re-locking
		/// connections inside CleanupPool works because Monitor is reentrant.
		/// </summary>
		public void Discard(object connection) {
			Monitor.Enter(connections);
			try {
				connections.Remove(connection);
			} finally {
				Monitor.Exit(connections);
			}
			Interlocked.Decrement(ref totalCount);
			availableEvent.Set();
			manager.CloseConnection(connection);
			if (options.an()) {
				manager.GetFactory().b().l.e();
			}
		}

		/// <summary>
		/// Callers raise totalCount themselves.
		/// </summary>
		private object CreateConnection(ConnectionRequest request) {
			object obj = manager.OpenConnection(this, request);
			Monitor.Enter(connections);
			try {
				connections.Add(obj);
			} finally {
				Monitor.Exit(connections);
			}
			return obj;
		}

		public void Start()
			=> StartWithTimer(0, false);

		/// <summary>
		/// Fixes the cutoff at the current version, then purges now on this thread or after period
		/// milliseconds, disposing any timer it replaces; connections released later carry higher
		/// versions and survive.
		/// </summary>
		public void StartWithTimer(int period, bool immediate) {
			timerVersion = GetVersion();
			if (immediate) {
				OnTimer((object)null);
			} else {
				Timer previous = Interlocked.Exchange(ref timer, CreateTimer(period));
				if (previous != null) {
					previous.Dispose();
				}
			}
		}

		private Timer CreateTimer(int period)
			=> new Timer(new TimerCallback(OnTimer), (object)null, period, period);

		/// <summary>
		/// Discards from head while versions are at or below timerVersion, bounded by the starting
		/// idle count; disposing the timer afterwards makes each scheduling purge once.
		/// </summary>
		private void OnTimer(object state) {
			int num = idleCount;
			for (int i = 0; i < num; i++) {
				int num2;
				object obj = TakeIdle(timerVersion, -1, out num2);
				if (obj == null) {
					break;
				}
				Discard(obj);
			}
			Timer val;
			val = timer;
			timer = null;
			if (val == null) {
				return;
			}
			val.Dispose();
		}

		public void Close() {
			manager.AddPool(this);
			closing = true;
		}

		/// <summary>
		/// Succeeds only with no connections left, clearing closing so a later Get registers the
		/// pool again.
		/// </summary>
		public bool TryFinalize() {
			Monitor.Enter(syncRoot);
			try {
				if (totalCount == 0) {
					closing = false;
					return true;
				}
				return false;
			} finally {
				Monitor.Exit(syncRoot);
			}
		}

		public bool IsClosing()
			=> closing;

		internal ConnectionOwner GetOwner()
			=> owner;

		internal void SetOwner(ConnectionOwner value) {
			owner = value;
		}

		internal int GetBusyCount()
			=> totalCount;

		internal ConnectionOptions GetOptions()
			=> options;

		internal ArrayList GetConnections()
			=> connections;

		internal int GetMinimumIdle()
			=> minSize;

		public int GetVersion()
			=> version;

		public int GetCount()
			=> idleCount;

		public PoolManager GetManager()
			=> manager;
	}

	internal class PoolManager {
		/// <summary>
		/// Upper bound for Refresh's random delay.
		/// </summary>
		private const int MaxRefreshDelay = 40000;

		private static readonly SecureRandom random = new SecureRandom();

		private readonly PoolSettings settings;

		private readonly ConnectionFactory factory;

		private readonly ArrayList poolReferences;

		private readonly ArrayList pools;

		private readonly Timer cleanupTimer;

		private int cleaning;

		public PoolManager(ConnectionFactory factory, PoolSettings settings) {
			this.settings = settings;
			this.factory = factory;
			poolReferences = new ArrayList();
			pools = new ArrayList();
			cleanupTimer = CreateTimer();
		}

		/// <summary>
		/// Delays come from NextInRange(10000, 40000), or a fixed 25000 ms when
		/// ConnectionHelper.a() returns true, so pools do not purge together.
		/// </summary>
		public void Refresh(bool immediate) {
			Monitor.Enter(pools);
			try {
				foreach (ConnectionPool item in pools) {
					int num = (!ConnectionHelper.a()) ? random.NextInRange(10000, MaxRefreshDelay) : 25000;
					item.StartWithTimer(num, immediate);
				}
			} finally {
				Monitor.Exit(pools);
			}
		}

		private Timer CreateTimer() {
			TimerCallback timerCallback = new TimerCallback(OnCleanupTimer);
			// First cleanup after 60 seconds, then every 30.
			return new Timer(timerCallback, (object)null, 60000, 30000);
		}

		/// <summary>
		/// Equals runs on a copy, outside the lock on pools.
		/// </summary>
		internal ConnectionPool FindPool(ConnectionOptions options) {
			Monitor.Enter(pools);
			ConnectionPool[] array;
			try {
				array = new ConnectionPool[pools.Count];
				pools.CopyTo(array, 0);
			} finally {
				Monitor.Exit(pools);
			}
			ConnectionPool[] array2 = array;
			foreach (ConnectionPool val in array2) {
				if (val.GetOptions().Equals(options)) {
					return val;
				}
			}
			return null;
		}

		/// <summary>
		/// Creation happens under the poolReferences lock, so concurrent callers with equal options
		/// share one pool. Pools are held only weakly here; exceptions while reading a reference
		/// are ignored.
		/// </summary>
		internal ConnectionPool GetOrCreatePool(ConnectionOptions options) {
			Monitor.Enter(poolReferences);
			try {
				foreach (WeakReference item in poolReferences) {
					if (!item.IsAlive) {
						continue;
					}
					try {
						ConnectionPool val = (ConnectionPool)item.Target;
						if (val != null && val.GetOptions().Equals(options)) {
							return val;
						}
					} catch {
					}
				}
				ConnectionPool val2 = new ConnectionPool(this, options);
				string text = options.id(true);
				PoolTracer.a(GetFactory().hy(), MonitorTracePoint.BeforeEvent, (object)val2, text);
				PoolTracer.a(GetFactory().hy(), MonitorTracePoint.AfterEvent, (object)val2, text);
				poolReferences.Add((object)new WeakReference((object)val2));
				if (GetSettings().i()) {
					factory.b().n.d();
				}
				return val2;
			} finally {
				Monitor.Exit(poolReferences);
			}
		}

		private void OnCleanupTimer(object state) {
			// Skips a tick while an earlier cleanup is still running.
			if (cleaning != 0) {
				return;
			}
			Interlocked.Increment(ref cleaning);
			try {
				Monitor.Enter(pools);
				ConnectionPool[] array;
				try {
					array = new ConnectionPool[pools.Count];
					pools.CopyTo(array, 0);
				} finally {
					Monitor.Exit(pools);
				}
				ConnectionPool[] array2 = array;
				foreach (ConnectionPool val in array2) {
					CleanupPool(val);
					if (val.GetBusyCount() != 0) {
						continue;
					}
					Monitor.Enter(pools);
					try {
						if (GetSettings().i()) {
							GetFactory().b().n.e();
							GetFactory().b().o.d();
						}
						if (val.TryFinalize()) {
							pools.Remove(val);
						}
					} finally {
						Monitor.Exit(pools);
					}
				}
				// Prunes references whose pool has been collected.
				Monitor.Enter(poolReferences);
				try {
					int j = 0;
					while (j < poolReferences.Count) {
						WeakReference weakReference = (WeakReference)poolReferences[j];
						if (!weakReference.IsAlive) {
							if (GetSettings().i()) {
								GetFactory().b().o.e();
							}
							poolReferences.RemoveAt(j);
						} else {
							j++;
						}
					}
				} finally {
					Monitor.Exit(poolReferences);
				}
			} finally {
				Interlocked.Decrement(ref cleaning);
			}
		}

		/// <summary>
		/// First pass: for each connection whose v() holds and whose monitor is free, v() is
		/// rechecked under the lock, b(null) is called, and it is requeued or closed. A removal
		/// shifts the list, so i advances only when the entry stayed.
		/// </summary>
		private void CleanupPool(ConnectionPool pool) {
			ArrayList connections = pool.GetConnections();
			Monitor.Enter(connections);
			try {
				int i = 0;
				while (i < connections.Count) {
					PooledConnection val = (PooledConnection)connections[i];
					if (val.v() && Monitor.TryEnter(val)) {
						bool removed = false;
						try {
							if (val.v()) {
								val.b(null);
								if (GetSettings().i()) {
									GetFactory().b().k.d();
								}
								if (val.ejv()) {
									removed = !pool.TryRelease(val);
								} else {
									pool.Discard(val);
									removed = true;
								}
							}
						} finally {
							Monitor.Exit(val);
						}
						if (removed) {
							continue;
						}
					}
					i++;
				}
			} finally {
				Monitor.Exit(connections);
			}
			// Second pass over entries before tailIndex up to recentVersion: ones not newer than
			// oldestVersion go while totalCount exceeds the minimum; failed ones go too. Example:
			// oldestVersion 40, entry 35, totalCount 5, minimum 2 gives a discard.
			pool.GetStatistics(out int recentVersion, out int oldestVersion, out int tailIndex, out int excess);
			int num = pool.GetCount();
			int num2 = 0;
			for (int j = 0; j < num; j++) {
				object obj = pool.TakeIdle(recentVersion, tailIndex, out int connectionVersion);
				if (obj == null) {
					break;
				}
				if (connectionVersion - oldestVersion <= 0 && pool.GetBusyCount() > pool.GetMinimumIdle()) {
					pool.Discard(obj);
					num2++;
				} else {
					if (!ValidateConnection(obj, pool.IsDisabled())) {
						pool.Discard(obj);
						num2++;
					} else {
						pool.Enqueue(obj, connectionVersion);
					}
				}
			}
			// Trims the shortfall from head: excess 2 with one discard removes one more.
			if (num2 < excess) {
				excess -= num2;
				for (int k = 0; k < excess; k++) {
					pool.RemoveIdle();
				}
			}
			// Clears locked so Get stops forcing validation.
			pool.Unlock();
		}

		internal void AddPool(ConnectionPool pool) {
			Monitor.Enter(pools);
			try {
				pools.Add(pool);
			} finally {
				Monitor.Exit(pools);
			}
		}

		internal bool ValidateConnection(object connection, bool check) {
			if (check) {
				return factory.a((PooledConnection)connection);
			}
			return true;
		}

		internal object OpenConnection(ConnectionPool pool, ConnectionRequest request)
			=> factory.a(pool, pool.GetOptions(), request);

		/// <summary>
		/// Exceptions from o() are swallowed so Discard and cleanup always finish.
		/// </summary>
		internal void CloseConnection(object connection) {
			try {
				((PooledConnection)connection).o();
			} catch {
			}
		}

		public PoolSettings GetSettings()
			=> settings;

		public ConnectionFactory GetFactory()
			=> factory;
	}
}
