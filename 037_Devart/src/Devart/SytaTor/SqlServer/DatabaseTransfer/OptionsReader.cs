/*
 * Parses the options of the transfer-database command into one TransferDatabasesInfo object. Each
 * static CanRead method matches an option name case-insensitively against the constants below. The
 * matching Read method then fills the shared object or throws CommandLineUsageException with the
 * expected syntax. Options are read one at a time, so a repeated option either overwrites an
 * earlier value or appends another list entry.
 */
using System;
using System.Linq;
using Devart.Data.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
    internal class OptionsReader
    {
        /// <summary>
        /// These strings serve both as option names and as option values or attribute names, and
        /// every comparison against them ignores case.
        /// </summary>
        public const string Source = "source";

        public const string Target = "target";

        public const string Name = "name";

        public const string Connection = "connection";

        public const string Server = "server";

        public const string User = "user";

        public const string Password = "password";

        public const string Database = "database";

        public const string CopyDatabase = "copy";

        public const string MoveDatabase = "move";

        public const string AttachAs = "attachas";

        public const string OverrideDatabase = "override";

        public const string ErrorHandling = "errorhandling";

        public const string ErrorMode = "mode";

        public const string IgnoreAllErrors = "ignore";

        public const string Abort = "abort";

        public const string LogFilePath = "log";

        public const string CopyLogins = "copylogins";

        public const string CopyAllLogins = "all";

        public const string LoginDestinationName = "destname";

        public const string ProjectFile = "projfile";

        public const string SharedFolder = "sharedfolder";

        public const string Proxy = "proxy";

        /// <summary>
        /// Created once per reader, so every Read method adds to or overwrites the same instance.
        /// </summary>
        private TransferDatabasesInfo transferDatabasesInfo;

        public TransferDatabasesInfo TransferDatabasesInfo
        {
            get
            {
                return this.transferDatabasesInfo;
            }
        }

        public OptionsReader()
        {
            transferDatabasesInfo = new TransferDatabasesInfo();
        }

        public static bool CanReadProxyInfo(ICommandLineOption option)
        {
            return String.Equals(option.Name, Proxy, StringComparison.OrdinalIgnoreCase);
        }

        public static bool CanReadErrorHandling(ICommandLineOption option)
        {
            return String.Equals(option.Name, ErrorHandling, StringComparison.OrdinalIgnoreCase);
        }

        public static bool CanReadDatabaseOperations(ICommandLineOption option)
        {
            return String.Equals(option.Name, Database, StringComparison.OrdinalIgnoreCase);
        }

        public static bool CanReadConnectionSupport(ICommandLineOption option)
        {
            return String.Equals(option.Name, Connection, StringComparison.OrdinalIgnoreCase);
        }

        public static bool CanReadSharedFolder(ICommandLineOption option)
        {
            return String.Equals(option.Name, SharedFolder, StringComparison.OrdinalIgnoreCase);
        }

        public static bool CanReadProjectFile(ICommandLineOption option)
        {
            return String.Equals(option.Name, ProjectFile, StringComparison.OrdinalIgnoreCase);
        }

        public static bool CanReadCopyLigins(ICommandLineOption option)
        {
            return String.Equals(option.Name, CopyLogins, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Example: /proxy:target user:u1 password:p1 stores a proxy account with both values as
        /// TargetProxyAccount, while /proxy:source name:n1 stores an operating system proxy as
        /// SourceOperatingSystemProxy.
        /// </summary>
        public void ReadProxyInfo(ICommandLineOption option)
        {
            bool readSourceProxyAccount = false;
            if (String.Equals(option.Value, Source, StringComparison.OrdinalIgnoreCase))
            {
                readSourceProxyAccount = true;
            }
            else if (!String.Equals(option.Value, Target, StringComparison.OrdinalIgnoreCase))
            {
                throw new CommandLineUsageException("Unexpected format. Use /proxy:source|target");
            }

            // A user attribute takes precedence: name is looked at only when no user attribute
            // exists.
            var proxyOption = option.Attributes.FirstOrDefault(a => String.Equals(a.Name, User, StringComparison.OrdinalIgnoreCase));
            if (proxyOption == null)
            {
                proxyOption = option.Attributes.FirstOrDefault(a => String.Equals(a.Name, Name, StringComparison.OrdinalIgnoreCase));

                if (proxyOption == null)
                {
                    throw new CommandLineUsageException("Unexpected format. Use /proxy:source|target user:<name> [password:<***>] | name:<name>");
                }

                var opProxy = new OperatingSystemProxy()
                {
                    Name = proxyOption.Value
                };

                if (readSourceProxyAccount)
                {
                    this.transferDatabasesInfo.SourceOperatingSystemProxy = opProxy;
                }
                else
                {
                    this.transferDatabasesInfo.TargetOperatingSystemProxy = opProxy;
                }

                // The name form ends here, so a password attribute given with it is not read.
                return;
            }

            var proxyAccount = new ProxyAccountInfo()
            {
                UserName = proxyOption.Value
            };

            // Password is optional; without it the account keeps only the user name.
            proxyOption = option.Attributes.FirstOrDefault(a => String.Equals(a.Name, Password, StringComparison.OrdinalIgnoreCase));
            if (proxyOption != null)
            {
                proxyAccount.Password = proxyOption.Value;
            }

            if (readSourceProxyAccount)
            {
                this.transferDatabasesInfo.SourceProxyAccount = proxyAccount;
            }
            else
            {
                this.transferDatabasesInfo.TargetProxyAccount = proxyAccount;
            }
        }

        public void ReadSharedFolder(ICommandLineOption option)
        {
            transferDatabasesInfo.SharedFolder = option.Value;
        }

        public void ReadProjectFile(ICommandLineOption option)
        {
            // The template is given the shared info object and then loads the file at the option's
            // path.
            var dbTransferTemplate = new DbTransferTemplate(transferDatabasesInfo);
            dbTransferTemplate.LoadFromFile(option.Value);
        }

        /// <summary>
        /// The value all selects every login and ignores any attributes. Otherwise each attribute
        /// must be name, optionally followed directly by destname. Example: name:a destname:b
        /// name:c adds a→b and c with a null DestinationName, while a destname that does not follow
        /// a name throws.
        /// </summary>
        public void ReadCopyLogins(ICommandLineOption option)
        {
            if (String.Equals(option.Value, CopyAllLogins, StringComparison.OrdinalIgnoreCase))
            {
                this.transferDatabasesInfo.CopyLoginsMode = CopyLoginsMode.CopyAll;
                return;
            }

            if (option.Attributes.Count == 0)
            {
                throw new CommandLineUsageException("Unexpected format. Use /copylogins:all| (name:<login>[destname:<login>])+");
            }

            this.transferDatabasesInfo.CopyLoginsMode = CopyLoginsMode.CopySelected;
            for (int i = 0; i < option.Attributes.Count; i++)
            {
                var attr = option.Attributes[i];
                if (String.Equals(attr.Name, Name, StringComparison.OrdinalIgnoreCase))
                {
                    var loginInfo = new TransferLoginInfo() { SourceName = attr.Value };

                    int index = i + 1;
                    if (index < option.Attributes.Count)
                    {
                        attr = option.Attributes[index];
                        if (String.Equals(attr.Name, LoginDestinationName, StringComparison.OrdinalIgnoreCase))
                        {
                            loginInfo.DestinationName = attr.Value;
                            // Moves the loop past the consumed destname so it is not read as a
                            // stray attribute.
                            i = index;
                        }
                    }

                    this.transferDatabasesInfo.Logins.Add(loginInfo);
                }
                else
                {
                    throw new CommandLineUsageException("Unexpected format. Use /copylogins: (name:<login>[destname:<login>])+");
                }
            }
        }

        public void ReadErrorHandling(ICommandLineOption option)
        {
            // Writes into the ErrorHandling object already held by the info, rather than replacing
            // it.
            var info = this.transferDatabasesInfo.ErrorHandling;
            // The mode attribute is required and must be ignore or abort; the log attribute is
            // optional.
            ICommandLineOption errHendlOption = option.Attributes.FirstOrDefault(a => String.Equals(a.Name, ErrorMode, StringComparison.OrdinalIgnoreCase));

            if (errHendlOption == null)
            {
                throw new CommandLineUsageException("Unexpected format. Use /errorhandling: mode:ignore|abort [log:<filepath>]");
            }

            if (String.Equals(errHendlOption.Value, IgnoreAllErrors, StringComparison.OrdinalIgnoreCase))
            {
                info.HandlingType = ErrorHandlingMode.Ignore;
            }
            else if (String.Equals(errHendlOption.Value, Abort, StringComparison.OrdinalIgnoreCase))
            {
                info.HandlingType = ErrorHandlingMode.Abort;
            }
            else
            {
                throw new CommandLineUsageException("Unexpected format. Use mode:ignore|abort");
            }

            errHendlOption = option.Attributes.FirstOrDefault(a => String.Equals(a.Name, LogFilePath, StringComparison.OrdinalIgnoreCase));
            if (errHendlOption != null)
            {
                // Supplying a log path is what turns on writing the report to a file.
                info.WriteReportToLogFile = true;
                info.LogFilePath = errHendlOption.Value;
            }
        }

        /// <summary>
        /// Each call appends a new entry to Databases, and duplicate names are not checked. The
        /// first attribute must be name; the later ones may be attachas or override, and a repeated
        /// one keeps its last value.
        /// </summary>
        public void ReadDatabaseOperationInfo(ICommandLineOption option)
        {
            DatabaseOperationInfo dbOperation = null;
            if (String.Equals(option.Value, CopyDatabase, StringComparison.OrdinalIgnoreCase))
            {
                dbOperation = new DatabaseOperationInfo();
                dbOperation.Operation = TransferOperationTypes.Copy;
            }
            else if (String.Equals(option.Value, MoveDatabase, StringComparison.OrdinalIgnoreCase))
            {
                dbOperation = new DatabaseOperationInfo();
                dbOperation.Operation = TransferOperationTypes.Move;
            }

            if (dbOperation == null)
            {
                throw new CommandLineUsageException("Unexpected format. Use /database:copy|move");
            }

            if (option.Attributes.Count == 0)
            {
                throw new CommandLineUsageException("Unexpected format. Use /database:copy|move name:<name>");
            }

            var attr = option.Attributes[0];
            if (String.Equals(attr.Name, Name, StringComparison.OrdinalIgnoreCase))
            {
                dbOperation.DatabaseName = attr.Value;
            }
            else
            {
                throw new CommandLineUsageException("Unexpected format. Use /database:copy|move name:<name>");
            }

            for (int i = 1; i < option.Attributes.Count; i++)
            {
                attr = option.Attributes[i];

                if (String.Equals(attr.Name, AttachAs, StringComparison.OrdinalIgnoreCase))
                {
                    dbOperation.AttachAs = attr.Value;
                }
                else if (String.Equals(attr.Name, OverrideDatabase, StringComparison.OrdinalIgnoreCase))
                {
                    int value;
                    // An integer goes through Convert.ToBoolean, so 0 gives false and any other
                    // number, such as 2, gives true. Other text goes to Boolean.TryParse, which
                    // accepts true or false in any case.
                    if (Int32.TryParse(attr.Value, out value))
                    {
                        dbOperation.Override = Convert.ToBoolean(value);
                    }
                    else
                    {
                        bool boolValue;
                        if (Boolean.TryParse(attr.Value, out boolValue))
                        {
                            dbOperation.Override = boolValue;
                        }
                        else
                        {
                            throw new CommandLineUsageException("Unexpected format. Use override:true|false|0|1");
                        }
                    }
                }
                else
                {
                    throw new CommandLineUsageException("Unexpected format. Use /database:copy|move name:<name> [attachas:<name>] [override:<name>]");
                }
            }

            this.transferDatabasesInfo.Databases.Add(dbOperation);
        }

        /// <summary>
        /// With a server attribute the connection string is built from server, user and password.
        /// Without one, the option must hold exactly one unnamed attribute, whose value is used as
        /// a ready connection string.
        /// </summary>
        public void ReadDataConnectionSupport(ICommandLineOption option)
        {
            bool source = false;
            if (String.Equals(option.Value, Source, StringComparison.OrdinalIgnoreCase))
            {
                source = true;
            }
            else if (!String.Equals(option.Value, Target, StringComparison.OrdinalIgnoreCase))
            {
                throw new CommandLineUsageException("Unexpected format. Use /connection:source|target");
            }

            SqlDataConnectionSupport connectionInfo = null;
            var attr = option.Attributes.FirstOrDefault(a => String.Equals(a.Name, Server, StringComparison.OrdinalIgnoreCase));

            if (attr == null)
            {
                attr = option.Attributes.FirstOrDefault(a => String.Equals(a.Name, String.Empty, StringComparison.OrdinalIgnoreCase));
                // Extra attributes next to the unnamed one are rejected, so a raw connection
                // string cannot be mixed with named parts.
                if (attr == null || option.Attributes.Count > 1)
                {
                    throw new CommandLineUsageException("Unexpected format. Use /connection:source|target server:<name> | <connection string>");
                }

                connectionInfo = new SqlDataConnectionSupport();
                connectionInfo.ConnectionString = attr.Value;
            }
            else
            {
                var cs = new SqlConnectionStringBuilder();
                cs.DataSource = attr.Value;
                attr = option.Attributes.FirstOrDefault(a => String.Equals(a.Name, User, StringComparison.OrdinalIgnoreCase));
                if (attr == null)
                {
                    // Without a user, the connection uses integrated security, and any password
                    // attribute is not read.
                    cs.IntegratedSecurity = true;
                }
                else
                {
                    cs.UserID = attr.Value;
                    attr = option.Attributes.FirstOrDefault(a => String.Equals(a.Name, Password, StringComparison.OrdinalIgnoreCase));
                    if (attr != null)
                    {
                        cs.Password = attr.Value;
                    }
                }

                connectionInfo = new SqlDataConnectionSupport();
                connectionInfo.ConnectionString = cs.ToString();
            }

            if (source)
            {
                this.transferDatabasesInfo.SourceConnection = connectionInfo;
            }
            else
            {
                this.transferDatabasesInfo.TargetConnection = connectionInfo;
            }
        }
    }
}
