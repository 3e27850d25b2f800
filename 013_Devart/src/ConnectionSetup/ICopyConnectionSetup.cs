/*
 * Contract for setting a copy's source connection with its file paths, and its target connection.
 */
using System.Collections.Generic;
using Devart.SytaTor;

namespace ConnectionSetup
{
    internal interface ICopyConnectionSetup
	{
        void SetSourceConnection(IDataConnection connection, IEnumerable<string> filePaths);

        void SetTargetConnection(IDataConnection connection);

	}
}
