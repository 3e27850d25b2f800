/*
 * Pools version control clients per repository and hands them out so that each client is used by
 * one caller at a time. Entries are grouped by repository info compared through its ToString text.
 * An entry is busy while its LastUsed is DateTime.MaxValue and free otherwise, with LastUsed then
 * holding the release time. GetClient reuses a free live client, queues the caller on a busy one
 * when sharing or exclusive use calls for it, or creates and connects a new one; ReleaseClient
 * either hands the client straight to the next queued caller or marks it free. A UI-thread timer
 * disposes clients idle past the limit, shell unload disposes them all, and dictionary changes
 * happen under syncRoot.
 */
namespace GIGO
{
    internal class VersionControlClientManager : Devart.SytaTor.VersionControl.IVersionControlClientManager
    {
        /// <summary>
        /// Keyed with RepositoryInfoComparer, so two info objects with the same ToString text share
        /// one list; a list may hold several entries when multiple connections are allowed.
        /// </summary>
        private System.Collections.Generic.Dictionary<Devart.SytaTor.VersionControl.IRepositoryInfo, System.Collections.Generic.List<VersionControlClientManager.ClientEntry>> clients;

        /// <summary>
        /// A Windows Forms timer created by StartCleanupTimer on the shell's synchronizing thread;
        /// it stays null until that call runs.
        /// </summary>
        private System.Windows.Forms.Timer cleanupTimer;

        private object syncRoot = new object();

        public VersionControlClientManager()
        {
            clients = new System.Collections.Generic.Dictionary<Devart.SytaTor.VersionControl.IRepositoryInfo, System.Collections.Generic.List<VersionControlClientManager.ClientEntry>>(new VersionControlClientManager.RepositoryInfoComparer());
            Devart.Shell.ServiceManager.Shell.Unload += new System.EventHandler(this.OnShellUnload);
            System.Action startTimer = new System.Action(this.StartCleanupTimer);
            // When the manager is constructed off that thread, the timer start is posted with
            // BeginInvoke and the constructor returns before it has run; otherwise the timer
            // starts at once.
            if (((System.ComponentModel.ISynchronizeInvoke) Devart.Shell.ServiceManager.SyncInvoke).InvokeRequired)
            {
                ((System.ComponentModel.ISynchronizeInvoke) Devart.Shell.ServiceManager.SyncInvoke).BeginInvoke(startTimer, null);
                return;
            }
            startTimer.Invoke();
        }

        public bool IsMultipleConnectionsAllowed(Devart.SytaTor.VersionControl.IRepositoryInfo repositoryInfo)
        {
            return Devart.SytaTor.VersionControl.VersionControlUtils.IsMultipleConnectionsAllowed(repositoryInfo);
        }

        /// <summary>
        /// Returns a connected client for the repository, marked busy for the caller, who must hand
        /// it back with ReleaseClient. The lookup and any creation run under the lock; a queued
        /// caller then blocks outside the lock until a release signals its handle.
        /// </summary>
        public Devart.SytaTor.VersionControl.IVersionControlClient GetClient(Devart.SytaTor.VersionControl.IRepositoryInfo repositoryInfo, bool wait = false)
        {
            VersionControlClientManager.ClientEntry entry = null;
            System.Threading.ManualResetEvent waitHandle = null;
            lock (syncRoot)
            {
                // A free entry whose client is no longer connected or alive is disposed and
                // dropped rather than reused.
                entry = FindEntry(repositoryInfo, true);
                if (entry != null && !IsClientAlive(entry.Client))
                {
                    ((System.IDisposable) entry.Client).Dispose();
                    clients[repositoryInfo].Remove(entry);
                    entry = null;
                }
                if (entry == null)
                {
                    // For types that allow one connection, the scan covers every repository of the
                    // same version control type. Free clients are disposed to make room, and a
                    // busy one either takes a wait handle when wait is true or causes an
                    // exception.
                    if (!Devart.SytaTor.VersionControl.VersionControlUtils.IsMultipleConnectionsAllowed(repositoryInfo))
                    {
                        foreach (System.Collections.Generic.KeyValuePair<Devart.SytaTor.VersionControl.IRepositoryInfo, System.Collections.Generic.List<VersionControlClientManager.ClientEntry>> p in clients)
                        {
                            if (p.Key.VersionControl == repositoryInfo.VersionControl)
                            {
                                // Iterating backwards keeps indexes valid while RemoveAt shrinks
                                // the list.
                                for (int t = p.Value.Count - 1; t >= 0; t--)
                                {
                                    if (p.Value[t].IsFree)
                                    {
                                        ((System.IDisposable) p.Value[t].Client).Dispose();
                                        p.Value.RemoveAt(t);
                                    }
                                    else
                                    if (wait)
                                    {
                                        p.Value[t].Waiters.Enqueue(waitHandle = new System.Threading.ManualResetEvent(false));
                                        entry = p.Value[t];
                                    }
                                    else
                                    {
                                        throw new Devart.SytaTor.VersionControl.VersionControlException("Can't create the parallel connection to " + Devart.SytaTor.VersionControl.VersionControlUtils.GetVersionControlTypeDisplayName(repositoryInfo.VersionControl));
                                    }
                                }
                            }
                        }
                    }
                    else if (CanShareClient(repositoryInfo))
                    {
                        // Git and Mercurial clients of the same repository are shared: if a busy
                        // entry exists, the caller queues on it instead of opening a new
                        // connection.
                        if ((entry = FindEntry(repositoryInfo, false)) != null)
                        {
                            entry.Waiters.Enqueue(waitHandle = new System.Threading.ManualResetEvent(false));
                        }
                    }
                    if (entry == null)
                    {
                        // Loads a shell module by fixed id before a client is created.
                        Devart.Shell.ServiceManager.Modules.LoadModule(new System.Guid("C6FF565A-796B-4463-B8C5-266769FED4B0"));
                        entry = new VersionControlClientManager.ClientEntry { Client = Devart.SytaTor.VersionControl.VersionControlFactory.CreateClient(repositoryInfo) };
                        try
                        {
                            // A client that fails to connect is disposed and never stored, so the
                            // exception leaves the pool unchanged.
                            entry.Client.Connect();
                        }
                        catch
                        {
                            ((System.IDisposable) entry.Client).Dispose();
                            throw;
                        }
                        if (!clients.ContainsKey(repositoryInfo))
                        {
                            clients[repositoryInfo] = new System.Collections.Generic.List<VersionControlClientManager.ClientEntry>();
                        }
                        clients[repositoryInfo].Add(entry);
                    }
                }
                // Marking the entry busy here, still under the lock, also covers queued callers:
                // the entry stays busy through the handoff in ReleaseClient.
                entry.LastUsed = System.DateTime.MaxValue;
            }
            // Blocks until the holder releases the client; this waiter then disposes the handle.
            if (waitHandle != null)
            {
                waitHandle.WaitOne();
                waitHandle.Dispose();
                // After the wait, the client may belong to another repository of the same type,
                // borrowed in the single-connection scan, or it may have died. In either case it
                // is replaced by a new client for this repository, and the entry moves to this
                // repository's list.
                if (!VersionControlClientManager.RepositoryInfoComparer.Instance.Equals(repositoryInfo, entry.Client.RepositoryInfo) || !IsClientAlive(entry.Client))
                {
                    Devart.SytaTor.VersionControl.IRepositoryInfo previousInfo = entry.Client.RepositoryInfo;
                    ((System.IDisposable) entry.Client).Dispose();
                    entry.Client = Devart.SytaTor.VersionControl.VersionControlFactory.CreateClient(repositoryInfo);
                    lock (syncRoot)
                    {
                        clients[previousInfo].Remove(entry);
                        if (!clients.ContainsKey(repositoryInfo))
                        {
                            clients[repositoryInfo] = new System.Collections.Generic.List<VersionControlClientManager.ClientEntry>();
                        }
                        clients[repositoryInfo].Add(entry);
                    }
                    try
                    {
                        entry.Client.Connect();
                    }
                    catch
                    {
                        // The new client is handed back through ReleaseClient before the error is
                        // rethrown.
                        ReleaseClient(entry.Client);
                        throw;
                    }
                }
            }
            return entry.Client;
        }

        /// <summary>
        /// Disposes the client and throws ArgumentException if the client is not in the pool. With
        /// waiters queued, the first one is signalled and inherits the client while the entry stays
        /// busy; otherwise LastUsed is set to now, which makes the entry free and starts its idle
        /// time.
        /// </summary>
        public void ReleaseClient(Devart.SytaTor.VersionControl.IVersionControlClient client)
        {
            Devart.Guard.ArgumentNotNull<Devart.SytaTor.VersionControl.IVersionControlClient>(client, "client");
            lock (syncRoot)
            {
                VersionControlClientManager.ClientEntry entry = null;
                if (!clients.ContainsKey(client.RepositoryInfo) || (entry = clients[client.RepositoryInfo].Find(item => item.Client == client)) == null)
                {
                    ((System.IDisposable) client).Dispose();
                    throw new System.ArgumentException("client wasn't created through the manager");
                }
                if (entry.Waiters.Count == 0)
                {
                    entry.LastUsed = System.DateTime.Now;
                }
                else
                {
                    entry.Waiters.Dequeue().Set();
                }
            }
        }

        private bool IsClientAlive(Devart.SytaTor.VersionControl.IVersionControlClient client)
        {
            // Needs the client to be a VersionControlClientBase for the KIUa check; the state test
            // comes first and short-circuits it.
            return client.State == Devart.SytaTor.VersionControl.ClientState.Connected && ((Devart.SytaTor.VersionControl.VersionControlClientBase) (object) client).KIUa();
        }

        private bool CanShareClient(Devart.SytaTor.VersionControl.IRepositoryInfo repositoryInfo)
        {
            return repositoryInfo.VersionControl == Devart.SytaTor.VersionControl.VersionControlType.Git || repositoryInfo.VersionControl == Devart.SytaTor.VersionControl.VersionControlType.Mercurial;
        }

        /// <summary>
        /// Git and Mercurial repositories with no local folder never expire. Any other entry
        /// expires after more than 15 minutes idle, for example a client released 16 minutes before
        /// the tick.
        /// </summary>
        private bool IsExpired(Devart.SytaTor.VersionControl.IRepositoryInfo repositoryInfo, System.TimeSpan idleTime)
        {
            Devart.SytaTor.VersionControl.VersionControlType vc;
            vc = repositoryInfo.VersionControl;
            if ((vc == Devart.SytaTor.VersionControl.VersionControlType.Git || vc == Devart.SytaTor.VersionControl.VersionControlType.Mercurial) && string.IsNullOrEmpty(repositoryInfo.LocalFolder))
            {
                return false;
            }
            return idleTime > new System.TimeSpan(0, 15, 0);
        }

        /// <summary>
        /// Runs every 5 minutes (300000 ms) on the UI thread and considers only free entries, so
        /// busy clients are never disposed here. With the 15-minute limit, a client is disposed
        /// between 15 and 20 minutes after its release.
        /// </summary>
        private void OnCleanupTimerTick(object sender, System.EventArgs e)
        {
            lock (syncRoot)
            {
                foreach (var p in clients)
                {
                    for (int r = p.Value.Count - 1; r >= 0; r--)
                    {
                        if (p.Value[r].IsFree && IsExpired(p.Key, System.DateTime.Now - p.Value[r].LastUsed))
                        {
                            ((System.IDisposable) p.Value[r].Client).Dispose();
                            p.Value.RemoveAt(r);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With free set to true it returns the first free entry, with false the first busy one; it
        /// returns null when the repository has no list or no match.
        /// </summary>
        private VersionControlClientManager.ClientEntry FindEntry(Devart.SytaTor.VersionControl.IRepositoryInfo repositoryInfo, bool free)
        {
            if (clients.ContainsKey(repositoryInfo))
            {
                return clients[repositoryInfo].Find(entry => entry.IsFree == free);
            }
            return null;
        }

        /// <summary>
        /// Detaches and disposes the timer, then disposes every pooled client, free or busy, under
        /// the lock.
        /// </summary>
        private void OnShellUnload(object sender, System.EventArgs e)
        {
            cleanupTimer.Tick -= new System.EventHandler(this.OnCleanupTimerTick);
            cleanupTimer.Dispose();
            lock (syncRoot)
            {
                foreach (var p in clients)
                {
                    foreach (VersionControlClientManager.ClientEntry s in p.Value)
                    {
                        ((System.IDisposable) s.Client).Dispose();
                    }
                }
            }
        }

        private void StartCleanupTimer()
        {
            cleanupTimer = new System.Windows.Forms.Timer();
            cleanupTimer.Interval = 300000;
            cleanupTimer.Start();
            // Attaching Tick after Start is harmless: a Windows Forms timer delivers ticks through
            // this thread's message loop, so none can arrive before this method returns.
            cleanupTimer.Tick += new System.EventHandler(this.OnCleanupTimerTick);
        }

        private class RepositoryInfoComparer : System.Collections.Generic.IEqualityComparer<Devart.SytaTor.VersionControl.IRepositoryInfo>
        {
            /// <summary>
            /// A shared instance that GetClient uses after a handoff to compare the waiter's
            /// repository with the client's.
            /// </summary>
            public static VersionControlClientManager.RepositoryInfoComparer Instance { get; } = new VersionControlClientManager.RepositoryInfoComparer();

            public bool Equals(Devart.SytaTor.VersionControl.IRepositoryInfo x, Devart.SytaTor.VersionControl.IRepositoryInfo y)
            {
                // Equality and hash both come from ToString, which keeps them consistent for
                // dictionary use.
                return string.Equals(x.ToString(), y.ToString());
            }

            public int GetHashCode(Devart.SytaTor.VersionControl.IRepositoryInfo obj)
            {
                return obj.ToString().GetHashCode();
            }
        }

        /// <summary>
        /// A pool slot pairing a client with its busy or free state and the queue of callers
        /// waiting for it.
        /// </summary>
        private class ClientEntry
        {
            public System.DateTime LastUsed { get; set; }

            public Devart.SytaTor.VersionControl.IVersionControlClient Client { get; set; }

            public bool IsFree
            {
                get
                {
                    return LastUsed != System.DateTime.MaxValue;
                }
            }

            /// <summary>
            /// Each waiter enqueues its own unsignalled event, and ReleaseClient signals them one
            /// at a time in arrival order.
            /// </summary>
            public System.Collections.Generic.Queue<System.Threading.ManualResetEvent> Waiters { get; set; } = new System.Collections.Generic.Queue<System.Threading.ManualResetEvent>();
        }
    }
}
