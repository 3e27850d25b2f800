/*
 * Pools open database connections per set of connection options. Each ConnectionSubPool keeps its
 * idle connections in a fixed ring of slots sized to the maximum pool size. Connections are taken
 * from head and put back at tail with an increasing stamp, while activeCount counts every
 * connection the sub pool owns, idle or lent. Acquire takes the head, opens new connections below
 * the minimum or when none are idle, and waits for a release when the maximum is reached.
 * PoolManager holds the sub pools and, on a timer, reclaims orphaned connections, ages idle ones
 * by their stamps and trims surplus ones above the minimum.
 */
using System;
using System.Collections;
using System.Data;
using System.Threading;
using Devart.Common;

namespace Devart.Common.Devart.Data.SqlShim1310139
{
    /// <summary>
    /// Idle connections sit between head and tail of the slots ring, and each one's stamp is kept
    /// at the same index of stamps. Head equal to tail means the ring is either empty or full, and
    /// availableCount tells which. Taking from head runs under acquireLock and putting at tail
    /// under slotLock, so one taker and one putter can work at once.
    /// </summary>
    internal sealed class ConnectionSubPool
    {
        /// <summary>
        /// Number of past stamps Rotate keeps; the last of them marks how many cleanup rounds an
        /// idle connection may sit before cleanup can destroy it.
        /// </summary>
        private const int HistoryLength = 8;
        private readonly ConnectionOptions options;
        private readonly PoolManager manager;
        private readonly int maxSize;
        private readonly int minSize;
        private readonly int[] stamps;
        private readonly int[] history;
        private readonly object[] slots;
        private readonly object acquireLock;
        private readonly object slotLock;
        private readonly bool useLifetime;
        private readonly TimeSpan lifetime;
        private readonly TimeSpan timeout;
        private readonly AutoResetEvent releasedEvent;
        /// <summary>
        /// Every connection this sub pool opened, idle or lent, until DestroyConnection or
        /// DiscardConnection removes it. The list is locked on itself, and the manager scans it for
        /// orphaned connections.
        /// </summary>
        private readonly ArrayList connections;
        private ConnectionRequest waiter;
        private System.Threading.Timer timer;
        private bool closed;
        /// <summary>
        /// Stamp taken by Schedule; ClearExpired destroys idle connections whose stamp is not newer
        /// than it.
        /// </summary>
        private int scheduleStamp;
        /// <summary>
        /// Connections that exist, idle plus lent. DestroyConnection lowers it; DiscardConnection
        /// does not, because its caller opens a replacement at once.
        /// </summary>
        private int activeCount;
        private int availableCount;
        /// <summary>
        /// Lowest idle count above minSize seen on a put since the last Rotate; Rotate turns it
        /// into the trim quota.
        /// </summary>
        private int trimCount;
        private int head;
        private int tail;
        /// <summary>
        /// Counter bumped by each successful TryReturn; it orders returned connections by age.
        /// </summary>
        private int stamp;
        private bool paused;

        internal ConnectionSubPool(PoolManager manager, ConnectionOptions options)
        {
            this.manager = manager;
            this.options = options;
            maxSize = manager.Settings.MaxPoolSize;
            minSize = manager.Settings.MinPoolSize;
            // ConnectionTimeout is read as seconds and bounds the wait in Acquire when the pool is
            // full.
            timeout = new TimeSpan(0, 0, manager.Settings.ConnectionTimeout);
            useLifetime = manager.Settings.UseConnectionLifetime;
            lifetime = manager.Settings.ConnectionLifetime;
            slots = new object[maxSize];
            stamps = new int[maxSize];
            history = new int[HistoryLength];
            acquireLock = new object();
            slotLock = new object();
            releasedEvent = new AutoResetEvent(false);
            connections = new ArrayList(maxSize);
        }

        /// <summary>
        /// Hands out a connection for owner, or null when the pool is full and none is released
        /// within the timeout. Idle connections are reused first, and a new one is opened only when
        /// none are idle and the count is below maxSize.
        /// </summary>
        public object Acquire(DbConnectionBase owner)
        {
            object connection;
            lock (acquireLock)
            {
                // The first call after creation, or after TryClose, adds this sub pool to the
                // manager's list so cleanup visits it. It also sets the flag, so later calls skip
                // this step.
                if (!IsClosed)
                    Unregister();

                // Fills up to minSize before taking. These connections get the current stamp
                // without bumping it, so they count as old as the newest return.
                while (activeCount < minSize)
                {
                    object created = CreateConnection(owner);
                    lock (slotLock)
                    {
                        Interlocked.Exchange(ref slots[tail], created);
                        Interlocked.Exchange(ref stamps[tail], stamp);
                        if (++tail == maxSize)
                            tail = 0;
                        int available = Interlocked.Increment(ref availableCount);
                        if (options.UsePerformanceCounters)
                            Manager.ConnectionFactory.Counters.FreeConnections.Increment();
                        // Same trim bookkeeping as in Release.
                        if (available < trimCount + minSize)
                            trimCount = available - minSize;
                    }
                    Interlocked.Increment(ref activeCount);
                }

                if (availableCount > 0)
                {
                    if (options.UsePerformanceCounters)
                        Manager.ConnectionFactory.Counters.ConnectionsTaken.Increment();
                    DbMonitor.TracePool(owner.Factory.MonitorTarget, MonitorTracePoint.BeforeEvent, (IDbConnection)owner, options != null ? options.GetConnectionString(true) : string.Empty, this);
                    // The slot is cleared so the ring holds no reference to a lent connection.
                    connection = Interlocked.Exchange(ref slots[head], null);
                    if (++head == maxSize)
                        head = 0;
                    Interlocked.Decrement(ref availableCount);
                    if (options.UsePerformanceCounters)
                        Manager.ConnectionFactory.Counters.FreeConnections.Decrement();

                    // While paused, or when options ask for validation, the taken connection is
                    // checked. A passing one clears the pause; a failing one is closed without
                    // lowering activeCount and replaced by a newly opened one.
                    if (IsDraining())
                    {
                        if (manager.ValidateIfRequired(connection, true))
                            Resume();
                        else
                        {
                            DiscardConnection(connection);
                            connection = CreateConnection(owner);
                        }
                    }

                    // A connection that closed while idle is replaced the same way.
                    if (!IsOpen(connection))
                    {
                        DiscardConnection(connection);
                        connection = CreateConnection(owner);
                    }

                    DbMonitor.TracePool(owner.Factory.MonitorTarget, MonitorTracePoint.AfterEvent, (IDbConnection)owner, options != null ? options.GetConnectionString(true) : string.Empty, this);
                    return connection;
                }

                // Full: waits for Release or DestroyConnection to signal, then retries from the
                // start. acquireLock stays held during the wait, and the recursive call re-enters
                // it.
                if (activeCount == maxSize)
                {
                    if (SystemUtils.WaitOne(releasedEvent, timeout, false))
                        return Acquire(owner);
                    return null;
                }

                // No idle connection but room left: the new connection is lent directly and does
                // not enter the ring here.
                connection = CreateConnection(owner);
                Interlocked.Increment(ref activeCount);
            }
            return connection;
        }

        /// <summary>
        /// Puts a lent connection back. It closes the connection instead and returns false when it
        /// can't be pooled, has outlived the lifetime, or is no longer open.
        /// </summary>
        public bool TryReturn(object value)
        {
            PooledConnection connection = (PooledConnection)value;
            // With lifetime checking on and a lifetime of 60 s, a connection created 90 s ago
            // gives CreatedUtc plus 60 s earlier than now, so it is destroyed even if open.
            if (!connection.CanBePooled || (useLifetime && connection.CreatedUtc.Add(lifetime) < DateTime.UtcNow || connection.State != ConnectionState.Open))
            {
                DestroyConnection(value);
                return false;
            }

            Release(value, Interlocked.Increment(ref stamp));
            return true;
        }

        /// <summary>
        /// Puts a connection at tail with the given stamp. Cleanup passes the connection's old
        /// stamp, so putting it back doesn't make it look new. Values that aren't a
        /// PooledConnection skip the open check.
        /// </summary>
        public void Release(object value, int itemStamp)
        {
            PooledConnection connection = value as PooledConnection;
            if (connection != null)
            {
                if (connection.State != ConnectionState.Open)
                    throw new InvalidOperationException("Trying to put closed connection to pool");
            }

            lock (slotLock)
            {
                Interlocked.Exchange(ref slots[tail], value);
                Interlocked.Exchange(ref stamps[tail], itemStamp);
                if (++tail == maxSize)
                    tail = 0;
                int available = Interlocked.Increment(ref availableCount);
                if (options.UsePerformanceCounters)
                    Manager.ConnectionFactory.Counters.FreeConnections.Increment();
                // trimCount only drops, to the idle count minus minSize when that is lower: 5 idle
                // with minSize 2 and trimCount 4 gives 5 < 6, so trimCount becomes 3.
                if (available < trimCount + minSize)
                    trimCount = available - minSize;
                // Wakes one Acquire waiting on a full pool, since the event is auto-reset.
                releasedEvent.Set();
            }
        }

        /// <summary>
        /// True while paused, otherwise whatever the options ask for validation; Acquire then
        /// validates each taken connection.
        /// </summary>
        public bool IsDraining()
        {
            if (!paused)
                return options.ValidateConnection;
            return true;
        }

        /// <summary>
        /// Cleanup validates idle connections only when this is true, that is when validation on
        /// take is off.
        /// </summary>
        public bool CanRecycle()
        {
            return !options.ValidateConnection;
        }

        public void Pause()
        {
            lock (slotLock)
            {
                paused = true;
            }
        }

        public void Resume()
        {
            lock (slotLock)
            {
                paused = false;
            }
        }

        private bool IsOpen(object value)
        {
            PooledConnection connection = (PooledConnection)value;
            return connection.State == ConnectionState.Open;
        }

        /// <summary>
        /// Shifts the stamp history one place and puts the current stamp first. It returns the
        /// stamp that was first (the last round), the one that was last (HistoryLength rounds
        /// back), the tail index at this moment and the number of surplus idle connections to trim.
        /// </summary>
        public void Rotate(out int recentStamp, out int oldestStamp, out int tailIndex, out int trim)
        {
            int last = history.Length - 1;
            recentStamp = history[0];
            oldestStamp = history[last];
            Array.Copy(history, 0, history, 1, last);
            history[0] = CurrentStamp;

            lock (slotLock)
            {
                // The trim quota is trimCount divided by HistoryLength, rounded so that 2 gives 1:
                // trimCount 10 gives (10 + 6) / 8 = 2, and 1 gives 0. trimCount then restarts from
                // the current surplus minus that quota.
                trim = (trimCount + HistoryLength - 2) / HistoryLength;
                trimCount = AvailableCount - minSize - trim;
                tailIndex = tail;
            }
        }

        /// <summary>
        /// Takes the head idle connection only if its stamp is not newer than maxStamp and head
        /// hasn't reached stopIndex. Otherwise it returns null with stamp 0.
        /// </summary>
        public object TryTakeIdle(int maxStamp, int stopIndex, out int itemStamp)
        {
            lock (acquireLock)
            {
                if (availableCount > 0)
                {
                    // A full ring has head equal to tail, so stopping at the recorded tail would
                    // stop before the first item; fullness overrides that check. A stopIndex of -1
                    // never matches.
                    if (head != stopIndex || availableCount == maxSize)
                    {
                        // Comparing the difference keeps the order right when the counter wraps
                        // past int.MaxValue in unchecked arithmetic.
                        if (stamps[head] - maxStamp <= 0)
                        {
                            object connection = Interlocked.Exchange(ref slots[head], null);
                            itemStamp = stamps[head];
                            if (++head == maxSize)
                                head = 0;
                            Interlocked.Decrement(ref availableCount);
                            if (options.UsePerformanceCounters)
                                Manager.ConnectionFactory.Counters.FreeConnections.Decrement();
                            return connection;
                        }
                    }
                }

                itemStamp = 0;
                return null;
            }
        }

        /// <summary>
        /// Closes the head idle connection whatever its stamp; the close runs outside acquireLock.
        /// </summary>
        public void RemoveOldest()
        {
            object connection = null;
            lock (acquireLock)
            {
                if (availableCount > 0)
                {
                    connection = Interlocked.Exchange(ref slots[head], null);
                    if (++head == maxSize)
                        head = 0;
                    Interlocked.Decrement(ref availableCount);
                    if (options.UsePerformanceCounters)
                        Manager.ConnectionFactory.Counters.FreeConnections.Decrement();
                }
            }

            if (connection != null)
                DestroyConnection(connection);
        }

        /// <summary>
        /// Closes a connection that the caller replaces at once, so activeCount and the released
        /// event are left alone.
        /// </summary>
        private void DiscardConnection(object connection)
        {
            lock (connections)
            {
                connections.Remove(connection);
            }

            manager.CloseConnection(connection);
            if (options.UsePerformanceCounters)
                manager.ConnectionFactory.Counters.PooledConnections.Decrement();
        }

        /// <summary>
        /// Closes a connection for good: lowers activeCount and signals a waiter in Acquire that
        /// room has freed.
        /// </summary>
        public void DestroyConnection(object connection)
        {
            lock (connections)
            {
                connections.Remove(connection);
            }

            Interlocked.Decrement(ref activeCount);
            releasedEvent.Set();
            manager.CloseConnection(connection);
            if (options.UsePerformanceCounters)
                manager.ConnectionFactory.Counters.PooledConnections.Decrement();
        }

        /// <summary>
        /// Opens through the manager and records the connection before it is lent; the caller
        /// updates activeCount.
        /// </summary>
        private object CreateConnection(DbConnectionBase owner)
        {
            object connection = manager.OpenConnection(this, owner);
            lock (connections)
            {
                connections.Add(connection);
            }
            return connection;
        }

        public void Shutdown()
        {
            Schedule(0, false);
        }

        /// <summary>
        /// Records the current stamp and clears idle connections not newer than it, either now or
        /// after delay milliseconds. ClearExpired disposes the timer after its first run, so the
        /// timer fires once.
        /// </summary>
        public void Schedule(int delay, bool immediate)
        {
            scheduleStamp = CurrentStamp;
            if (immediate)
            {
                ClearExpired(null);
                return;
            }

            timer = CreateTimer(delay);
        }

        private System.Threading.Timer CreateTimer(int period)
        {
            return new System.Threading.Timer(new TimerCallback(ClearExpired), null, period, period);
        }

        private void ClearExpired(object state)
        {
            // The idle count is read once, so the loop looks at no more items than were idle at
            // the start. TryTakeIdle stops it early at the first newer stamp.
            int count = availableCount;
            for (int i = 0; i < count; i++)
            {
                int itemStamp;
                object connection = TryTakeIdle(scheduleStamp, -1, out itemStamp);
                if (connection == null)
                    break;
                DestroyConnection(connection);
            }

            System.Threading.Timer current = timer;
            timer = null;
            if (current != null)
                current.Dispose();
        }

        /// <summary>
        /// Adds this sub pool to the manager's list and sets the flag that Acquire checks, so the
        /// add happens once per registration.
        /// </summary>
        public void Unregister()
        {
            manager.AddSubPool(this);
            closed = true;
        }

        /// <summary>
        /// Succeeds only when no connections are left. It clears the flag, so the next Acquire
        /// registers the sub pool again.
        /// </summary>
        public bool TryClose()
        {
            lock (acquireLock)
            {
                if (activeCount == 0)
                {
                    closed = false;
                    return true;
                }
                return false;
            }
        }

        public bool IsClosed
        {
            get { return closed; }
        }

        internal ConnectionRequest Waiter
        {
            get { return waiter; }
            set { waiter = value; }
        }

        internal int ActiveCount
        {
            get { return activeCount; }
        }

        internal ConnectionOptions Options
        {
            get { return options; }
        }

        internal ArrayList ActiveConnections
        {
            get { return connections; }
        }

        internal int MinSize
        {
            get { return minSize; }
        }

        public int CurrentStamp
        {
            get { return stamp; }
        }

        public int AvailableCount
        {
            get { return availableCount; }
        }

        public PoolManager Manager
        {
            get { return manager; }
        }
    }

    /// <summary>
    /// Owns the sub pools: it holds weak references to every created one and a strong list of those
    /// Acquire has registered, which the cleanup timer walks.
    /// </summary>
    internal class PoolManager
    {
        /// <summary>
        /// Cleanup first runs 60 s after the manager is built, then every 30 s.
        /// </summary>
        private const int CleanupDueTime = 60000;
        private const int CleanupPeriod = 30000;
        private const int MinExpireDelay = 10000;
        private const int MaxExpireDelay = 40000;
        private readonly PoolSettings settings;
        private readonly PoolConnectionFactory connectionFactory;
        private readonly ArrayList subPoolReferences;
        private readonly ArrayList subPools;
        private readonly System.Threading.Timer cleanupTimer;
        private int cleanupRunning;

        public PoolManager(PoolConnectionFactory connectionFactory, PoolSettings settings)
        {
            this.settings = settings;
            this.connectionFactory = connectionFactory;
            subPoolReferences = new ArrayList();
            subPools = new ArrayList();
            cleanupTimer = CreateTimer();
        }

        /// <summary>
        /// Schedules each registered sub pool to clear its idle connections, using a fixed 25 s
        /// delay or one drawn between 10 s and 40 s, unless immediate is set.
        /// </summary>
        public void ExpireSubPools(bool immediate)
        {
            lock (subPools)
            {
                foreach (ConnectionSubPool pool in subPools)
                {
                    int delay;
                    if (SystemUtils.UseFixedDelay())
                        delay = 25000;
                    else
                        delay = delayGenerator.Next(MinExpireDelay, MaxExpireDelay);
                    pool.Schedule(delay, immediate);
                }
            }
        }

        private System.Threading.Timer CreateTimer()
        {
            TimerCallback callback = new TimerCallback(OnCleanup);
            return new System.Threading.Timer(callback, null, CleanupDueTime, CleanupPeriod);
        }

        /// <summary>
        /// Searches a snapshot of the registered sub pools, so the lock isn't held during the
        /// Equals calls. Returns null when none match.
        /// </summary>
        internal ConnectionSubPool FindSubPool(ConnectionOptions options)
        {
            ConnectionSubPool[] pools;
            lock (subPools)
            {
                pools = new ConnectionSubPool[subPools.Count];
                subPools.CopyTo(pools, 0);
            }

            foreach (ConnectionSubPool pool in pools)
            {
                if (pool.Options.Equals(options))
                    return pool;
            }
            return null;
        }

        /// <summary>
        /// Returns a live sub pool with equal options or creates one. A new sub pool is only weakly
        /// held here and joins the cleanup list on its first Acquire. Errors while reading a
        /// reference are ignored.
        /// </summary>
        internal ConnectionSubPool GetOrCreateSubPool(ConnectionOptions options)
        {
            lock (subPoolReferences)
            {
                ConnectionSubPool pool;
                foreach (WeakReference reference in subPoolReferences)
                {
                    if (reference.IsAlive)
                    {
                        try
                        {
                            pool = (ConnectionSubPool)reference.Target;
                            if (pool != null && pool.Options.Equals(options))
                                return pool;
                        }
                        catch
                        {
                        }
                    }
                }

                pool = new ConnectionSubPool(this, options);
                string connectionString = options.GetConnectionString(true);
                DbMonitor.TracePool(ConnectionFactory.MonitorTarget, MonitorTracePoint.BeforeEvent, pool, connectionString);
                DbMonitor.TracePool(ConnectionFactory.MonitorTarget, MonitorTracePoint.AfterEvent, pool, connectionString);
                subPoolReferences.Add(new WeakReference(pool));
                if (Settings.UsePerformanceCounters)
                    connectionFactory.Counters.ActivePools.Increment();
                return pool;
            }
        }

        /// <summary>
        /// Runs each cleanup tick: cleans every registered sub pool, drops those with no
        /// connections left, then prunes weak references whose target is gone.
        /// </summary>
        private void OnCleanup(object state)
        {
            // A tick is skipped while the counter shows an earlier one still running.
            if (cleanupRunning == 0)
            {
                Interlocked.Increment(ref cleanupRunning);
                try
                {
                    ConnectionSubPool[] pools;
                    lock (subPools)
                    {
                        pools = new ConnectionSubPool[subPools.Count];
                        subPools.CopyTo(pools, 0);
                    }

                    foreach (ConnectionSubPool pool in pools)
                    {
                        CleanupSubPool(pool);
                        if (pool.ActiveCount == 0)
                        {
                            lock (subPools)
                            {
                                if (Settings.UsePerformanceCounters)
                                {
                                    ConnectionFactory.Counters.ActivePools.Decrement();
                                    ConnectionFactory.Counters.InactivePools.Increment();
                                }
                                // TryClose checks the count again under acquireLock, since an
                                // Acquire may have opened a connection after the check above.
                                if (pool.TryClose())
                                    subPools.Remove(pool);
                            }
                        }
                    }

                    lock (subPoolReferences)
                    {
                        int index = 0;
                        while (index < subPoolReferences.Count)
                        {
                            WeakReference reference = (WeakReference)subPoolReferences[index];
                            if (!reference.IsAlive)
                            {
                                if (Settings.UsePerformanceCounters)
                                    ConnectionFactory.Counters.InactivePools.Decrement();
                                subPoolReferences.RemoveAt(index);
                            }
                            else
                                index++;
                        }
                    }
                }
                finally
                {
                    Interlocked.Decrement(ref cleanupRunning);
                }
            }
        }

        /// <summary>
        /// First reclaims orphaned connections, then ages the idle ring using the stamps from
        /// Rotate, then trims surplus connections, and finally clears any pause.
        /// </summary>
        private void CleanupSubPool(ConnectionSubPool pool)
        {
            ArrayList connections = pool.ActiveConnections;
            lock (connections)
            {
                int index = 0;
                while (index < connections.Count)
                {
                    PooledConnection connection = (PooledConnection)connections[index];
                    // TryEnter skips a connection that another thread holds; the orphaned state is
                    // checked again once the lock is owned.
                    if (connection.IsOrphaned && System.Threading.Monitor.TryEnter(connection))
                    {
                        try
                        {
                            if (connection.IsOrphaned)
                            {
                                connection.SetOwner(null);
                                if (Settings.UsePerformanceCounters)
                                    ConnectionFactory.Counters.ReclaimedConnections.Increment();
                                if (!connection.CanBePooled)
                                {
                                    pool.DestroyConnection(connection);
                                    // DestroyConnection removed it from the list, so the index
                                    // already points at the next item. The nested lock on the list
                                    // is reentrant, and the finally block still releases the
                                    // monitor.
                                    continue;
                                }
                                // A failed return also destroyed and removed it. A successful one
                                // leaves it in the list, which holds idle connections too.
                                if (!pool.TryReturn(connection))
                                    continue;
                            }
                        }
                        finally
                        {
                            System.Threading.Monitor.Exit(connection);
                        }
                    }
                    index++;
                }
            }

            int recentStamp, oldestStamp, tailIndex, trim;
            // Only connections returned before the previous round are examined, and only up to the
            // tail as it was then, so those put back below are not seen again.
            pool.Rotate(out recentStamp, out oldestStamp, out tailIndex, out trim);
            int available = pool.AvailableCount;
            int removed = 0;
            for (int i = 0; i < available; i++)
            {
                int itemStamp;
                object connection = pool.TryTakeIdle(recentStamp, tailIndex, out itemStamp);
                if (connection == null)
                    break;

                // A connection returned at least HistoryLength rounds ago while the pool is above
                // its minimum is destroyed. Otherwise it is validated when CanRecycle allows, put
                // back at tail with its old stamp if it passes, and destroyed if not.
                if (itemStamp - oldestStamp <= 0 && pool.ActiveCount > pool.MinSize)
                {
                    pool.DestroyConnection(connection);
                    removed++;
                }
                else if (ValidateIfRequired(connection, pool.CanRecycle()))
                    pool.Release(connection, itemStamp);
                else
                {
                    pool.DestroyConnection(connection);
                    removed++;
                }
            }

            // Connections destroyed by aging count toward the quota, and the rest of the quota is
            // taken from the head regardless of age. For example, quota 3 with 1 removed closes 2
            // more.
            if (removed < trim)
            {
                trim -= removed;
                for (int i = 0; i < trim; i++)
                    pool.RemoveOldest();
            }

            pool.Resume();
        }

        internal void AddSubPool(ConnectionSubPool pool)
        {
            lock (subPools)
            {
                subPools.Add(pool);
            }
        }

        /// <summary>
        /// Returns true without asking the factory when validate is false.
        /// </summary>
        internal bool ValidateIfRequired(object connection, bool validate)
        {
            if (validate)
                return connectionFactory.Validate((PooledConnection)connection);
            return true;
        }

        internal object OpenConnection(ConnectionSubPool pool, DbConnectionBase owner)
        {
            return connectionFactory.CreateConnection(pool, pool.Options, owner);
        }

        /// <summary>
        /// Errors from Close are swallowed so the pool's bookkeeping carries on.
        /// </summary>
        internal void CloseConnection(object connection)
        {
            try
            {
                ((PooledConnection)connection).Close();
            }
            catch
            {
            }
        }

        public PoolSettings Settings
        {
            get { return settings; }
        }

        public PoolConnectionFactory ConnectionFactory
        {
            get { return connectionFactory; }
        }

        private static readonly PoolTrace delayGenerator = new PoolTrace();
    }
}
