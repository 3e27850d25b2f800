/*
 * Keeps a separate, always-open clone of a connection for receiving PostgreSQL notifications.
 * Subscribe stores a PoolKey per channel and handler pair in a hashtable used as a set and sends
 * LISTEN for each new key. Unsubscribe sends UNLISTEN only when no key for that channel remains,
 * and stops when the set is empty. A background thread loops on ReceiveUntilReady. The
 * connection's Notification event reaches OnNotification, which calls the Owner of each key whose
 * text matches the channel, and receive errors go to every key's Scope. FProtocol serves as the
 * lock shared by the thread, LISTEN/UNLISTEN and Stop.
 */
using System;
using System.Threading;

using Devart.Common;

namespace Devart.Data.PostgreSql
{
    internal class NotificationListener
    {
        private PgSqlConnection FConnection;

        private Thread FNotificationThread;
        /// <summary>
        /// The loop in ThreadMain runs while this is false, and Stop sets it true.
        /// </summary>
        private bool FIsRun;
        private ProtocolHandler FProtocol;

        /// <summary>
        /// Keys are PoolKey entries and values are always null. Access goes through SyncRoot, and
        /// handlers run on snapshots taken under it.
        /// </summary>
        private System.Collections.Hashtable FHashTable = new System.Collections.Hashtable();
        /// <summary>
        /// Starts signaled. It is reset while LISTEN or UNLISTEN is being sent, so the loop blocks
        /// in WaitOne instead of taking the lock again.
        /// </summary>
        private ManualResetEvent fManualEvent = new ManualResetEvent(true);

        public NotificationListener(PgSqlConnection Connection)
        {
            this.FConnection = (PgSqlConnection)Connection.Clone();
            // A command timeout of 0 keeps long waits for notifications from timing out.
            this.FConnection.ConnectionString += ";Default Command Timeout=0";
            this.FConnection.Password = Connection.Password;
            this.FConnection.Notification += new LogMessageEventHandler(this.OnNotification);
            this.FConnection.Open();
            this.FProtocol = this.FConnection.GetInternalConnection().ServerConnection;
        }

        public void Subscribe(string[] AlertNames, PoolOwner handler_Notification, PoolScope handler_Error)
        {
            // The receive thread starts on the first Subscribe only.
            if (FNotificationThread == null)
                this.StartNotificationThread();

            for (int Lv1 = 0; Lv1 < AlertNames.Length; Lv1++)
            {
                PoolKey notification = new PoolKey(AlertNames[Lv1], handler_Notification, handler_Error);

                lock (this.FHashTable.SyncRoot)
                {
                    // A key already present (equal by PoolKey's own equality) is skipped, so the
                    // same subscription never sends a second LISTEN.
                    if (this.FHashTable.ContainsKey(notification))
                        continue;

                    this.FHashTable.Add(notification, null);
                }

                // LISTEN is sent after the hashtable lock is released, under the protocol lock
                // instead.
                this.AddMonitorNotification(notification.Text);
            }
        }

        public void Unsubscribe(string[] AlertNames, PoolOwner handler_Notification, PoolScope handler_Error)
        {
            for (int Lv1 = 0; Lv1 < AlertNames.Length; Lv1++)
            {
                PoolKey objNotification = new PoolKey(AlertNames[Lv1], handler_Notification, handler_Error);
                if (FHashTable.ContainsKey(objNotification))
                {
                    StringComparison strComp = StringComparison.InvariantCulture;
                    int Count = 0;
                    lock (FHashTable.SyncRoot)
                    {
                        FHashTable.Remove(objNotification);
                        // Counts the remaining keys on the same channel. For example, with two
                        // alerters on "jobs", the first Unsubscribe leaves a count of 1 and sends
                        // no UNLISTEN.
                        foreach (object hashCont in FHashTable.Keys)
                            if (String.Compare(((PoolKey)hashCont).Text, objNotification.Text, strComp) == 0)
                                Count++;
                    }
                    if (Count < 1) 
                        this.RemoveMoniorNotification(objNotification.Text);
                    objNotification = null;
                }
            }
            // An empty set stops the thread and closes the listening connection.
            if (this.FHashTable.Count == 0)
                this.Stop();
        }

        private void AddMonitorNotification(string AlertName)
        {
            // Reset before taking the lock so the loop, once it releases the lock, waits until Set
            // in finally. Set runs even if LISTEN fails.
            this.fManualEvent.Reset();
            this.FProtocol.ProcessMessages(this.FConnection.Protocol == ProtocolVersion.Ver20);

            Monitor.Enter(this.FProtocol);
            try
            {
                string commandText = string.Format("LISTEN \"{0}\"", AlertName.Replace("\"", "\"\""));
                using (PgSqlResultReader command = new PgSqlResultReader(FProtocol, commandText, true, true))
                {
                    // No timeout for the LISTEN command on this connection.
                    this.FProtocol.CommandTimeout = 0;
                    command.Execute();
                }
            }
            finally
            {
                Monitor.Exit(this.FProtocol);
                this.fManualEvent.Set();
            }
        }

        private void RemoveMoniorNotification(string AlertName)
        {
            this.fManualEvent.Reset();
            this.FProtocol.ProcessMessages(this.FConnection.Protocol == ProtocolVersion.Ver20);

            Monitor.Enter(this.FProtocol);
            try
            {
                string commandText = string.Format("UNLISTEN \"{0}\"", AlertName.Replace("\"", "\"\""));
                using (PgSqlResultReader command = new PgSqlResultReader(FProtocol, commandText, true, true))
                {
                    this.FProtocol.CommandTimeout = 0;
                    command.Execute();
                }
            }
            finally
            {
                Monitor.Exit(this.FProtocol);
                this.fManualEvent.Set();
            }
        }

        /// <summary>
        /// Copies the keys under the lock so handlers run without holding it and may subscribe or
        /// unsubscribe.
        /// </summary>
        private PoolKey[] GetKeysSnapshot()
        {
            lock (this.FHashTable.SyncRoot)
            {
                PoolKey[] keys = new PoolKey[this.FHashTable.Count];
                this.FHashTable.Keys.CopyTo(keys, 0);
                return keys;
            }
        }

        private void StartNotificationThread()
        {
            this.FIsRun = false;
            FNotificationThread = new Thread(new ThreadStart(this.ThreadMain));
            FNotificationThread.Name = "Devart_PgSqlAlerter_Notification";
            // A background thread does not keep the process alive on exit.
            FNotificationThread.IsBackground = true;
            FNotificationThread.Start();
        }

        internal void Stop()
        {
            this.FIsRun = true;
            this.FProtocol.ProcessMessages(this.FConnection.Protocol == ProtocolVersion.Ver20);

            Monitor.Enter(this.FProtocol);
            try
            {
                if (FNotificationThread != null)
                {
                    try
                    {
                        // Thread.Abort throws PlatformNotSupportedException on .NET Core and
                        // later, so that is caught and the connection still closes.
                        FNotificationThread.Abort();
                    }
                    catch (PlatformNotSupportedException)
                    { }
                    FNotificationThread = null;
                }

                FConnection.Close();
            }
            finally
            {
                Monitor.Exit(this.FProtocol);
            }
        }

        private void ThreadMain()
        {
            while (!FIsRun)
            {
                this.fManualEvent.WaitOne();
                Monitor.Enter(this.FProtocol);
                try
                {
                    // Receiving under the protocol lock keeps LISTEN, UNLISTEN and Stop from using
                    // the protocol at the same time.
                    this.FProtocol.ReceiveUntilReady(true, true);
                }
                catch (Exception ex)
                {
                    // All handlers share one args object, so Handled set by any of them makes
                    // isLost true.
                    ExceptionEventArgs lostException = new ExceptionEventArgs(ex);

                    bool isLost = false;

                    foreach (PoolKey objConnectionHandler in this.GetKeysSnapshot())
                    {
                        objConnectionHandler.Scope(this.FConnection, lostException);
                        isLost |= lostException.Handled;
                    }
                    // Stop is skipped if already stopping. Monitor is re-entrant, so calling it
                    // while this thread holds the lock does not block.
                    if (isLost && !FIsRun)
                        this.Stop();
                }
                finally
                {
                    Monitor.Exit(this.FProtocol);
                }
            }
        }

        private void OnNotification(object Sender, NotificationEventArgs Notification)
        {
            NotificationEventArgs2 notificationEventArgs = new NotificationEventArgs2(Notification.Channel, Notification.Payload, Notification.ProcessId);

            foreach (PoolKey notificationAlerter in this.GetKeysSnapshot())
            {
                StringComparison strComp = StringComparison.InvariantCulture;
                // Channels match by InvariantCulture comparison. Handlers get the original sender,
                // which PgSqlAlerter.OnNotification replaces with itself.
                if (String.Compare(notificationAlerter.Text, Notification.Channel, strComp) == 0)
                {
                    notificationAlerter.Owner(Sender, notificationEventArgs);
                }
            }
        }
    }

    /// <summary>
    /// Carries the channel, payload and process id copied from the connection's notification.
    /// </summary>
    internal class NotificationEventArgs2 : System.EventArgs
    {
        private readonly string FChannelName;
        private readonly string FPayload;
        private int FProcessId;

        internal NotificationEventArgs2(string ChannelName, string Payload, int ProcessId)
        {
            FChannelName = ChannelName;
            FPayload = Payload;
            FProcessId = ProcessId;
        }

        public string ChannelName
        {
            get { return FChannelName; }
        }

        public string Payload
        {
            get { return FPayload; }
        }

        public int ProcessId
        {
            get { return FProcessId; }
        }
    }

    internal class ExceptionEventArgs : System.EventArgs
    {
        private readonly Exception FException;
        private bool FHandled;

        internal ExceptionEventArgs(Exception Ex)
        {
            FException = Ex;
            FHandled = false;
        }

        public Exception Exception
        {
            get { return FException; }
        }

        /// <summary>
        /// Starts false. A handler that sets it true makes the listener stop after the failed
        /// receive.
        /// </summary>
        public bool Handled
        {
            get { return FHandled; }
            set { FHandled = value; }
        }
    }

    internal class AlertStoppedEventArgs : System.EventArgs
    {
        internal AlertStoppedEventArgs()
        {
        }
    }
}
