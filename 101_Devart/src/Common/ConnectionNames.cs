/*
 * Two string constants, each of which has its own name as its value.
 */
using Devart.Common;

namespace Devart.Common {
    internal class ConnectionNames {
        public const string ConnectoToSSHServer = "ConnectoToSSHServer";
        public const string ConnectoToMySqlServer = "ConnectoToMySqlServer";
    }
}
