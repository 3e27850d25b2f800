/*
 * Holds the settings for a database transfer: the databases and logins, the login copy mode, the
 * source and target connections, optional proxy accounts, error handling and a shared folder. It
 * also counts how many operations the transfer will perform.
 */
using System.Collections.Generic;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
    internal class TransferDatabasesInfo
    {
        public List<DatabaseOperationInfo> Databases { get; private set; }

        public ErrorHandlingInfo ErrorHandling { get; private set; }

        public IDataConnectionSupport SourceConnection { get; set; }

        public IDataConnectionSupport TargetConnection { get; set; }

        public ProxyAccountInfo SourceProxyAccount { get; set; }
        public OperatingSystemProxy SourceOperatingSystemProxy { get; set; }

        public ProxyAccountInfo TargetProxyAccount { get; set; }
        public OperatingSystemProxy TargetOperatingSystemProxy { get; set; }

        public List<TransferLoginInfo> Logins { get; private set; }

        public CopyLoginsMode CopyLoginsMode { get; set; }

        public bool ShowAllServerLogins { get; set; }

        public string SharedFolder { get; set; }
        /// <summary>
        /// Any string that is not null and not empty counts as a folder, including one made only of
        /// whitespace.
        /// </summary>
        public bool HasSharedFolder { get { return !string.IsNullOrEmpty(SharedFolder); } }

        public TransferDatabasesInfo()
        {
            Databases = new List<DatabaseOperationInfo>();
            Logins = new List<TransferLoginInfo>();
            ErrorHandling = new ErrorHandlingInfo();
        }

        /// <summary>
        /// A proxy account counts 2 only when its operating-system proxy is missing or does not
        /// exist. For example, a source account whose proxy does not exist, an existing target
        /// proxy, 3 databases and CopySelected give 2 + 0 + 3 + 1 = 6.
        /// </summary>
        internal int GetNumberOfOperations()
        {
            int count = 0;
            if (SourceOperatingSystemProxy == null || !SourceOperatingSystemProxy.Exists)
            {
                if (SourceProxyAccount != null) 
                    count += 2;
            }
            if (TargetOperatingSystemProxy == null || !TargetOperatingSystemProxy.Exists)
            {
                if (TargetProxyAccount != null)
                    count += 2;
            }
            count += Databases.Count;
            if (CopyLoginsMode == CopyLoginsMode.CopyAll || CopyLoginsMode == CopyLoginsMode.CopySelected)
                count++;
            return count;
        }
    }
}
