/*
 * Lazily yields the data connections an IConnectable can offer, using the registered connection
 * service when its connection may be changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor
{
    /// <summary>
    /// Extension methods for a <see cref="IConnectable"/>.
    /// </summary>
    public static class ConnectableExtensions
    {
        /// <summary>
        /// Gets an enumerator of the specified connectable data connections.
        /// </summary>
        /// <param name="connectable"></param>
        /// <returns></returns>
        public static IEnumerable<IDataConnectionSupport> GetConnections(this IConnectable connectable)
        {
            // When the connection may change, each connection registered for the provider is
            // yielded, followed by the object's own connection if none of them has an equivalent
            // login.
            if (connectable.AllowChangeConnection)
            {
                IEnumerable<IDataConnection> connections = Shell.ServiceManager.GetService<IDataConnectionService>().GetConnections(connectable.Provider);
                foreach (IDataConnection dataConnection in connections)
                {
                    yield return dataConnection.ConnectionSupport;
                }

                // This check runs after the loop, so connections is enumerated a second time.
                if (connectable.ConnectionSupport != null
                    && connections.FirstOrDefault(c => c.ConnectionSupport.LoginEquivalentTo(connectable.ConnectionSupport.DataConnectionModel, Array.Empty<string>())) == null)
                {
                    yield return connectable.ConnectionSupport;
                }
            }
            else if (connectable.ConnectionSupport != null)
            {
                // Otherwise only the current connection is yielded, or nothing if it is null.
                yield return connectable.ConnectionSupport;
            }
        }
    }
}
