using Devart.SytaTor;

namespace Devart.SytaTor.SqlServer
{
    /// <summary>
    /// The database provider class for SQL Server databases.
    /// </summary>
    internal class SqlBackupProvider : DatabaseProvider
    {
        /// <summary>
        /// Creates a new instance of the SqlBackupProvider object.
        /// </summary>
        public SqlBackupProvider()
            : base(Constants.SqlProviderId, Constants.SqlProviderModule, "SQL Server")
        { }
    }
}
