/*
 * Declares how a caller supplies a source connection with databases to preselect, and a target
 * connection.
 */
using Devart.SytaTor;
using System.Collections.Generic;

namespace tD
{
    interface ICopyDatabaseConnections
    {
        void SetSourceConnection(IDataConnectionSupport connection, IEnumerable<string> databases);
        void SetTargetConnection(IDataConnectionSupport connection);
    }
}
