/*
 * Tracks the pooled connections enlisted in each System.Transactions transaction so that later
 * requests in the same transaction can reuse them. A static dictionary maps each transaction to
 * its registry, and each registry groups connections by ConnectionOptions. EnlistConnection
 * creates the registry on first use and subscribes to TransactionCompleted, and that handler
 * removes the registry when the transaction ends. AcquireConnection looks the registry up and
 * hands out a free connection with matching options. The static dictionary and each registry's
 * dictionary are each guarded by locking on themselves.
 */
using System;
using System.Transactions;
using System.Collections.Generic;

namespace Devart.Common.Devart.Data.SqlShim1294312
{
    internal class TransactionRegistry
    {
        /// <summary>
        /// Keyed by options, so lookups rely on the equality that ConnectionOptions defines.
        /// </summary>
        Dictionary<ConnectionOptions, List<PooledConnection>> connections;

        public TransactionRegistry()
        {
            connections = new Dictionary<ConnectionOptions, List<PooledConnection>>();
        }

        /// <summary>
        /// Returns false when the transaction has no registry.
        /// </summary>
        public static bool HasConnections(Transaction transaction)
        {
            TransactionRegistry currentTransData = FindRegistry(transaction);
            if (currentTransData == null)
                return false;

            return currentTransData.HasPendingConnections();
        }

        /// <summary>
        /// Returns null when nothing is registered for the transaction. Otherwise TakeConnection
        /// decides, and it may throw NotSupportedException.
        /// </summary>
        public static PooledConnection AcquireConnection(Transaction transaction, ConnectionOptions options)
        {
            TransactionRegistry currentTransData = FindRegistry(transaction);
            if (currentTransData == null)
                return null;

            return currentTransData.TakeConnection(options);
        }

        public static void EnlistConnection(Transaction transaction, PooledConnection pooledConnection)
        {
            TransactionRegistry transData = GetOrCreateRegistry(transaction);
            transData.AddConnection(pooledConnection);
        }

        /// <summary>
        /// Only looks the transaction up and never creates a registry, so it returns null for a
        /// transaction that has not been enlisted.
        /// </summary>
        public static TransactionRegistry FindRegistry(Transaction transaction)
        {
            lock (Transactions)
            {
                TransactionRegistry result;
                Transactions.TryGetValue(transaction, out result);
                return result;
            }
        }

        /// <summary>
        /// The completion handler is attached only when the registry is first added, so a
        /// transaction gets one handler however many connections it enlists.
        /// </summary>
        public static TransactionRegistry GetOrCreateRegistry(Transaction transaction)
        {
            lock (Transactions)
            {
                TransactionRegistry result;
                if (!Transactions.TryGetValue(transaction, out result))
                {
                    result = new TransactionRegistry();
                    Transactions.Add(transaction, result);
                    transaction.TransactionCompleted += TransactionCompleted;
                }

                return result;
            }
        }

        /// <summary>
        /// Removes the registry once the transaction completes, so later lookups for it return
        /// null.
        /// </summary>
        static void TransactionCompleted(object sender, TransactionEventArgs e)
        {
            RemoveTrans(e.Transaction);
        }

        static void RemoveTrans(Transaction transaction)
        {
            lock (Transactions)
            {
                Transactions.Remove(transaction);
            }
        }

        public void AddConnection(PooledConnection pooledConnection)
        {
            lock (connections)
            {
                // The key comes from w() cast to ConnectionRequest, and that cast throws
                // InvalidCastException for any other type.
                ConnectionOptions connection = ((ConnectionRequest)pooledConnection.w()).i();
                List<PooledConnection> list;
                if (!connections.TryGetValue(connection, out list))
                {
                    list = new List<PooledConnection>();
                    connections.Add(connection, list);
                }

                list.Add(pooledConnection);
            }
        }

        /// <summary>
        /// True once any options key has been added. The shown code never removes keys or list
        /// entries, so this stays true after connections are taken.
        /// </summary>
        public bool HasPendingConnections()
        {
            return connections.Count > 0;
        }

        /// <summary>
        /// A taken connection stays in its list and is only marked with a(false). Null means the
        /// caller gets no connection from this transaction.
        /// </summary>
        public PooledConnection TakeConnection(ConnectionOptions options)
        {
            lock (connections)
            {
                List<PooledConnection> result;
                if (!connections.TryGetValue(options, out result))
                {
                    // When options.aj() is true, asking for options that differ from those already
                    // enlisted throws.
                    if (options.aj() && connections.Count > 0)
                        throw new NotSupportedException("Connections with different connection strings inside the same local transaction are not currently supported.");

                    return null;
                }

                foreach (PooledConnection conPool in result)
                {
                    // Locking each connection keeps the ak() check and the a(false) call together
                    // for other code that locks the same connection.
                    lock (conPool)
                    {
                        if (conPool.ak())
                        {
                            conPool.a(false);
                            return conPool;
                        }
                    }
                }

                // When options.aj() is true, finding every matching connection in use throws
                // instead of returning null.
                if (options.aj())
                    throw new NotSupportedException("Multiple simultaneous connections inside the same local transaction are not currently supported.");
                return null;
            }
        }

        /// <summary>
        /// Shared by all threads and also used as its own lock object.
        /// </summary>
        static Dictionary<Transaction, TransactionRegistry> Transactions = new Dictionary<Transaction, TransactionRegistry>();
    }
}
