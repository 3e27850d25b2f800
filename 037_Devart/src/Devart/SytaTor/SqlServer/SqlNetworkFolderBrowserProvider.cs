/*
 * Browses the folders shared by a SQL Server machine over the network. The server name comes
 * either from a live connection, by asking the server for its machine name, or from a string,
 * where an IP address is resolved to a host name by reverse DNS. Listing the root enumerates the
 * server's shares and caches them. FindSelectedNetworkDirectory searches that cache, so a root
 * listing or NetworkFolderValid must run before a deeper path can be listed. Deeper paths are
 * walked one segment at a time with case-insensitive name matching. Paths take the form
 * \\server\share\folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Devart.SytaTor;
using Devart.Shell;
namespace Devart.SytaTor.SqlServer
{
    public class SqlNetworkFolderBrowserProvider : IFileSystemBrowserProvider
    {
        #region private members

        private string server;
        IPAddress ipAddress;

        /// <summary>
        /// Filled by GetNetworkDirectories on each call and read by FindSelectedNetworkDirectory.
        /// </summary>
        private ShareCollection shareCollection;
        private bool cancel = false;
        #endregion

        public SqlNetworkFolderBrowserProvider(IDataConnectionSupport connectionSupport)
        {
            // The machine name is read from the SQL Server itself, through the given connection.
            this.server = this.GetServerName(connectionSupport);
        }

        public SqlNetworkFolderBrowserProvider(string server)
        {
            // The parsed address is kept so that NetworkFolderValid can substitute the resolved
            // name for it in paths.
            if (IPAddress.TryParse(server, out this.ipAddress))
            {
                this.server = this.GetMachineNameFromIPAddress(this.ipAddress);
            }
            else
                this.server = server;
        }

        /// <summary>
        /// For example, "\\srv\share\dir" gives "srv". A path without the two leading separators,
        /// or an empty path, gives null.
        /// </summary>
        public static string GetServerPathPart(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            string directorySlashes = string.Format("{0}{1}", Path.DirectorySeparatorChar, Path.DirectorySeparatorChar);
            if (path.StartsWith(directorySlashes))
            {
                string[] items = path.TrimStart(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);
                return items[0];
            }
            return null;
        }

        public string ServerPartOfPath
        {
            get
            {
                // For server "srv" this gives "\\srv\", the prefix every valid path must start
                // with.
                return $"\\\\{this.server}\\";
            }
        }

        public bool NetworkFolderValid(string path)
        {

            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            // A path written with the IP address is rewritten to use the host name, so that the
            // prefix check below can match.
            if (this.ipAddress != null)
                path = path.Replace(this.ipAddress.ToString(), this.server);

            if (!path.StartsWith(this.ServerPartOfPath))
            {
                return false;
            }
            // The bare server root is not a folder, so it is rejected.
            if (string.CompareOrdinal(path, this.ServerPartOfPath) == 0)
            {
                return false;
            }
            // For example, "\\srv\Share\sub\" becomes "Share\sub".
            string fullName = path.Replace(this.ServerPartOfPath, string.Empty).TrimEnd(Path.DirectorySeparatorChar);

            string validDirectoryName = null;
            // This call refreshes the share cache and lists only file-system shares; the first
            // share whose name starts the path, ignoring case, is taken.
            foreach (string networkDirectoryName in GetNetworkDirectories(true))
            {
                if (fullName.StartsWith(networkDirectoryName, StringComparison.CurrentCultureIgnoreCase))
                {
                    validDirectoryName = networkDirectoryName;
                    break;
                }
            }
            if (validDirectoryName == null)
            {
                return false;
            }
            // A path that names a share exactly is valid without listing its contents.
            if (string.Compare(fullName, validDirectoryName, true) == 0)
            {
                return true;
            }
            // A null result means a path segment was not found or access was denied during the
            // walk.
            List<string> directories = this.GetDirectories(fullName);
            if (directories == null)
            {
                return false;
            }
            return true;
        }

        public bool HasDrives {get;set;}

        public string SourceName
        {
            get
            {
                return this.server;
            }
        }
        public void Cancel()
        {
        }    

        public string Directory
        {
            get { return string.Empty; }
        }


        public string FormatSelectedPath(string text)
        {
            // For example, "Share\sub" becomes "\\srv\Share\sub\", ending with a separator.
            string slash = new string(Path.DirectorySeparatorChar, 1);
            if (!text.EndsWith(slash))
                text += slash;
            return string.Format(@"\\{0}\{1}", server, text);
        }

        /// <summary>
        /// This method can accept either null (root path) or the path returned by a previous filesystem operation.
        /// </summary>
        public List<string> GetDirectories(string nodePath)
        {
            List<string> directories = new List<string>();
            // The root lists every share, including shares that are not file systems. Zero shares
            // is reported as the server not being found.
            if (nodePath == null)
            {
                directories = this.GetNetworkDirectories(false);
                if (directories.Count == 0)
                {
                    throw new MessageException(string.Format(MsSqlSR.SqlNetworkFolderBrowserProvider_ErrorServerNotFound,
                        this.server));
                }
            }
            else
            {
                // The first segment names the share and is looked up in the cache left by an
                // earlier share listing; the rest are folder names.
                string[] pathParts = nodePath.Split('\\');
                Share selectedShare = this.FindSelectedNetworkDirectory(pathParts[0]);
                if (selectedShare != null && selectedShare.IsFileSystem)
                {
                    DirectoryInfo rootDirectory = selectedShare.Root;
                    int i = 0;
                    try
                    {
                        // Each segment is resolved by listing the children of the current
                        // directory and matching the name without regard to case.
                        for (i = 1; i < pathParts.Length; i++)
                        {
                            rootDirectory = this.GetSelectedDirectoryInfo(rootDirectory, pathParts[i]);
                            if (rootDirectory == null || this.cancel)
                            {
                                return null;
                            }
                        }
                        if (rootDirectory != null)
                        {
                            foreach (DirectoryInfo childDirectory in rootDirectory.GetDirectories())
                            {
                                directories.Add(childDirectory.Name);
                            }
                        }
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // If access is denied during the walk, the path is unusable and null is
                        // returned. If it is denied only while listing the final directory, the
                        // names gathered so far are returned.
                        if (rootDirectory == null || i < pathParts.Length)
                        {
                            directories = null;
                        }
                    }
                }
                else
                    return null;
            }
            return directories;
        }

        public List<string> GetFiles(string nodePath, string extension)
        {
            throw new NotImplementedException();
        }

        #region private methods

        private string GetMachineNameFromIPAddress(IPAddress ip)
        {
            try
            {
                // Any lookup failure is turned into a MessageException, so callers see a single
                // error type.
                return Dns.GetHostEntry(ip).HostName;
            }
            catch (Exception)
            {
                throw new MessageException("Failed to get the machine name at the specified IP address.");
            }
        }

        private string GetServerName(IDataConnectionSupport connectionSupport)
        {
            System.Data.IDbConnection connection = null;

            string result = null;
            try
            {
                // The connection is locked for the query and unlocked in finally only if the lock
                // was obtained.
                connection = connectionSupport.LockIDbConnection(null);
                using (System.Data.IDbCommand command = (System.Data.IDbCommand)connectionSupport.CreateCommand(string.Empty))
                {
                    command.Connection = connection;
                    command.CommandText = "SELECT SERVERPROPERTY('MachineName')";

                    // A result that is not a string becomes null.
                    result = command.ExecuteScalar() as string;
                }
            }
            finally
            {
                if (connection != null)
                    connectionSupport.UnlockIDbConnection(connection);
            }

            return result;
        }

        private List<string> GetNetworkDirectories(bool addOnlyValidFolder)
        {
            List<string> directories = new List<string>();

            this.shareCollection = ShareCollection.GetShares(this.server);

            foreach (Share share in this.shareCollection)
            {
                // When addOnlyValidFolder is true, only shares that are file systems are kept.
                if (!addOnlyValidFolder || share.IsFileSystem)
                {
                    directories.Add(share.NetName);
                }
                if (this.cancel)
                    break;
            }
            return directories;
        }

        private Share FindSelectedNetworkDirectory(string directoryName)
        {
            Share selectedShare = null;
            foreach (Share share in this.shareCollection)
            {
                if (this.cancel)
                    break;

                // A share matches only if it has a root directory and its name equals the segment,
                // ignoring case.
                if (share.Root != null && string.Compare(directoryName, share.NetName, true) == 0)
                {
                    selectedShare = share;
                    break;
                }
            }
            return selectedShare;
        }      
        
        private DirectoryInfo GetSelectedDirectoryInfo(DirectoryInfo rootDirectory, string childDirectoryName)
        {
            // The directory is listed again on every call, and null is returned when no child has
            // the given name.
            DirectoryInfo[] subdirectories = rootDirectory.GetDirectories();
            DirectoryInfo selectedDirectory = null;
            foreach (DirectoryInfo subdirectory in subdirectories)
            {
                if (string.Compare(subdirectory.Name, childDirectoryName, true) == 0)
                {
                    selectedDirectory = subdirectory;
                    break;
                }
            }
            return selectedDirectory;
        }
        #endregion
    }
}
