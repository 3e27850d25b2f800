/*
 * Pools connected version control clients per repository, keyed by the string form of the
 * repository info. GetClient hands out an idle pooled client after a health check, or creates and
 * connects a new one. ReleaseClient returns a client to the pool with a timestamp. A five-minute
 * Windows Forms timer disposes clients that were released more than fifteen minutes ago.
 * Dictionary access happens under syncRoot, and when the shell starts unloading modules the timer
 * is stopped and every pooled client is disposed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor.VersionControl
{
    internal class VersionControlClientManager : IVersionControlClientManager
    {
        /// <summary>
        /// Guards clientDict; GetClient, ReleaseClient, the timer tick and module unloading all
        /// lock on it.
        /// </summary>
        private object syncRoot = new object();
        private Dictionary<IRepositoryInfo, List<ClientEntry>> clientDict;
        private Timer disconnectTimer;

        public VersionControlClientManager()
        {
            // The custom comparer makes lookups match on the repository info's ToString text
            // rather than on object identity.
            this.clientDict = new Dictionary<IRepositoryInfo, List<ClientEntry>>(new RepositoryInfoComparer());
            ServiceManager.Shell.ModulesUnloading += this.ModulesUnloading;
            // The timer is created through SyncInvoke when called off that thread, because a
            // Windows Forms timer raises Tick on the thread that created it. The interval is 5 *
            // 60 * 1000 = 300000 ms. Combined with the 15-minute limit, a released client can sit
            // idle for up to about 20 minutes before disposal.
            var beginInvokeAction = new Action(() =>
                {
                    disconnectTimer = new Timer();
                    disconnectTimer.Interval = 5 * 60 * 1000;
                    disconnectTimer.Start();
                    disconnectTimer.Tick += DisconnectTimer_Tick;
                });
            if (ServiceManager.SyncInvoke.InvokeRequired)
            {
                ServiceManager.SyncInvoke.BeginInvoke(beginInvokeAction, null);
            }
            else
            {
                beginInvokeAction();
            }
        }

        public bool IsMultipleConnectionsAllowed(IRepositoryInfo repositoryInfo)
        {
            return VersionControlUtils.IsMultipleConnectionsAllowed(repositoryInfo);
        }

        public IVersionControlClient GetClient(IRepositoryInfo info)
        {
            lock (this.syncRoot)
            {
                // Passing true matches entries whose InUse is true, meaning ReleaseClient has
                // stamped them. Entries currently handed out hold DateTime.MaxValue and are
                // skipped.
                ClientEntry clientEntry = FindClientEntry(info, true);
                // A pooled client that is not in the Normal state, or that fails Ping, is disposed
                // and dropped, and a fresh one is created below.
                if (clientEntry != null
                    && !this.CheckClientState(clientEntry.Client))
                {
                    clientEntry.Client.Dispose();
                    this.clientDict[info].Remove(clientEntry);
                    clientEntry = null;
                }

                if (clientEntry == null)
                {
                    // When this type allows only one connection, released clients of the same
                    // VersionControl type in any repository are disposed and removed. Finding one
                    // that is still handed out (InUse false) aborts with VersionControlException.
                    if (!VersionControlUtils.IsMultipleConnectionsAllowed(info))
                    {
                        foreach (KeyValuePair<IRepositoryInfo, List<ClientEntry>> keyValuePair in this.clientDict)
                        {
                            if (keyValuePair.Key.VersionControl == info.VersionControl)
                            {
                                for (int i = keyValuePair.Value.Count - 1; i >= 0; i--)
                                {
                                    if (!keyValuePair.Value[i].InUse)
                                    {
                                        throw new VersionControlException("Can't create the parallel connection to " + VersionControlUtils.GetVersionControlTypeDisplayName(info.VersionControl));
                                    }

                                    keyValuePair.Value[i].Client.Dispose();
                                    keyValuePair.Value.RemoveAt(i);
                                }
                            }
                        }
                    }

                    // Loads the module with this fixed id before the factory creates the client.
                    ServiceManager.Modules.LoadModule(new Guid("C6FF565A-796B-4463-B8C5-266769FED4B0"));
                    clientEntry = new ClientEntry();
                    clientEntry.Client = VersionControlFactory.CreateClient(info);
                    // If Connect throws, the new client is disposed and the exception rethrown, so
                    // nothing is added to the pool.
                    try
                    {
                        clientEntry.Client.Connect();
                    }
                    catch
                    {
                        clientEntry.Client.Dispose();
                        throw;
                    }
                    if (!this.clientDict.ContainsKey(info))
                    {
                        this.clientDict[info] = new List<ClientEntry>();
                    }
                    this.clientDict[info].Add(clientEntry);
                }
                // Setting Time to DateTime.MaxValue marks the entry as handed out, making InUse
                // false until ReleaseClient runs.
                clientEntry.Time = DateTime.MaxValue;
                return clientEntry.Client;
            }
        }

        public void ReleaseClient(IVersionControlClient client)
        {
            Devart.Guard.ArgumentNotNull(client, "client");
            ClientEntry clientEntry = null;
            lock (this.syncRoot)
            {
                // A client whose repository has no pool, or whose entry isn't found, is disposed
                // before ArgumentException is thrown.
                if (!this.clientDict.ContainsKey(client.RepositoryInfo)
                    || (clientEntry = this.clientDict[client.RepositoryInfo].Find(e => e.Client == client))
                       == null)
                {
                    client.Dispose();
                    throw new ArgumentException("client wasn't created through the manager");
                }

                // Stamping the current time makes InUse true, so GetClient can reuse the entry and
                // the timer can age it out.
                clientEntry.Time = DateTime.Now;
            }
        }

        private bool CheckClientState(IVersionControlClient client)
        {
            // Ping runs only when State is Normal. The cast throws InvalidCastException for a
            // client that does not derive from VersionControlClientBase.
            return client.State == ClientState.Normal
                   && ((VersionControlClientBase)client).Ping();
        }

        /// <summary>
        /// Git and Mercurial repositories without a local folder are never aged out. Others are
        /// aged out once idle for more than 15 minutes: a client released 16 minutes ago is
        /// disposed, and one released 10 minutes ago is kept.
        /// </summary>
        private bool IsNeedDispose(IRepositoryInfo a, TimeSpan timeSpan)
        {
            VersionControlType versionControlType = a.VersionControl;
            if (versionControlType == VersionControlType.Git
               || versionControlType == VersionControlType.Mercurial)
            {
                string localFolder = a.LocalFolder;
                if (string.IsNullOrEmpty(localFolder))
                {
                    return false;
                }
            }
            TimeSpan currentTimeSpan = new TimeSpan(0, 15, 0);
            return timeSpan > currentTimeSpan;
        }

        private void DisconnectTimer_Tick(object sender, EventArgs e)
        {
            lock (this.syncRoot)
            {
                foreach (var dictPair in this.clientDict)
                {
                    // Iterating backward keeps the indexes valid while RemoveAt drops entries.
                    // Only released entries are considered, since handed-out ones carry
                    // DateTime.MaxValue.
                    for (int i = dictPair.Value.Count - 1; i >= 0; i--)
                    {
                        if (dictPair.Value[i].InUse
                          && IsNeedDispose(dictPair.Key, (DateTime.Now - dictPair.Value[i].Time)))
                        {
                            dictPair.Value[i].Client.Dispose();
                            dictPair.Value.RemoveAt(i);
                        }
                    }
                }
            }
        }

        private ClientEntry FindClientEntry(IRepositoryInfo repositoryInfo, bool lookForFreeOne)
        {
            return this.clientDict.ContainsKey(repositoryInfo)
                       ? this.clientDict[repositoryInfo].Find(entry => entry.InUse == lookForFreeOne)
                       : null;
        }

        /// <summary>
        /// Two repository infos are the same key when their ToString results match, so separate
        /// instances with equal text share one pool list.
        /// </summary>
        private class RepositoryInfoComparer : IEqualityComparer<IRepositoryInfo>
        {
            public bool Equals(IRepositoryInfo a, IRepositoryInfo b)
            {
                return string.Equals(a.ToString(), b.ToString());
            }

            public int GetHashCode(IRepositoryInfo a)
            {
                return a.ToString().GetHashCode();
            }
        }

        private class ClientEntry
        {
            private DateTime time;

            private IVersionControlClient client;

            public DateTime Time
            {
                get { return this.time; }
                set { this.time = value; }
            }

            public IVersionControlClient Client
            {
                get { return this.client; }
                set { this.client = value; }
            }

            /// <summary>
            /// True whenever Time holds a real timestamp, i.e. after ReleaseClient; false while the
            /// client is handed out from GetClient.
            /// </summary>
            public bool InUse
            {
                get { return this.Time != DateTime.MaxValue; }
            }
        }

        #region sunscribe to modules unloading
        /// <summary>
        /// The timer is detached and disposed before the clients are. Every client is then
        /// disposed, released or handed out, while the dictionary keeps its entries.
        /// </summary>
        private void ModulesUnloading()
        {
            this.disconnectTimer.Tick -= DisconnectTimer_Tick;
            this.disconnectTimer.Dispose();
            lock (this.syncRoot)
            {
                foreach (KeyValuePair<IRepositoryInfo, List<ClientEntry>> keyValuePair in this.clientDict)
                {
                    foreach (var c in keyValuePair.Value)
                    {
                        c.Client.Dispose();
                    }
                }
            }
        }
        #endregion
    }
}
