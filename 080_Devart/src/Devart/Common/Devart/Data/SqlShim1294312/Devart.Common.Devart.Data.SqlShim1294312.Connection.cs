/*
 * Declares ConnectionOwner, whose constructor keeps none of its stream, key and version arguments
 * and whose virtual GetSchemaTable returns null for any input.
 */
using Devart.Data;
using System.Data;
using System.Data.Common;
using System.IO;

namespace Devart.Common.Devart.Data.SqlShim1294312
{
    internal class ConnectionOwner
    {
        public ConnectionOwner(Stream contextStream, string key, string version)
        { }

        public virtual DataTable GetSchemaTable(DbConnection connection, PooledConnection pooledConnection, string collectionName, string[] restrictionValues)
        { return null; }
    }
}
