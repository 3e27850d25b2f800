using System.Collections.Generic;
using Devart.SytaTor;

namespace ConnectionSetup
{
    /// <summary>
    /// Accepts the source and target connections of a data operation.
    /// </summary>
    internal interface IConnectionSetup
    {
        /// <summary>
        /// The names are passed along with the source connection only.
        /// </summary>
        void SetSourceConnection(IDataConnection connection, IEnumerable<string> names);

        /// <summary>
        /// The target takes a connection without names.
        /// </summary>
        void SetTargetConnection(IDataConnection connection);
    }
}
