/*
 * Defines how a source connection with its database names and a target connection are handed to an
 * implementer.
 */
using Devart.SytaTor;
using System.Collections.Generic;

namespace DataSync
{
    interface ISyncConnections
    {
        void SetSourceConnection(IDataConnection connection, IEnumerable<string> databases);

        void SetTargetConnection(IDataConnection connection);
    }
}
