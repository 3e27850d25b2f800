namespace Devart.SytaTor.Analytics
{
    using Data;
    using Shell;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Threading.Tasks;

    /// <summary>
    /// Base class for server analytics.
    /// Provides methods to retrieve server features and feedback information
    /// by executing specific queries on the database server.
    /// </summary>
    public abstract class ServerAnalytics : IServerAnalytics
    {
        /// <summary>
        /// Asynchronously retrieves server features for a specified database using provided queries.
        /// </summary>
        /// <param name="connection">The data connection to use.</param>
        /// <param name="databaseName">The name of the database to retrieve features from.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains a collection of server features.</returns>
        public async Task<IEnumerable<IServerFeature>> GetServerFeaturesAsync(IDataConnectionSupport connection, string databaseName = null)
        {
            var getServerFeaturesQueries = GetServerFeaturesQueries(connection.ServerInformation);
            if (getServerFeaturesQueries == null || getServerFeaturesQueries.Length == 0)
                return Array.Empty<IServerFeature>();

            var resultCollection = new List<IServerFeature>();
            // The queries and the reader loop run on a pool thread, and the results are returned
            // only after it completes, so resultCollection is never read while being filled.
            await Task.Run(() =>
            {
                var command = connection.CreateCommand(string.Empty);
                var cont = ServiceManager.GetContainer(connection.Provider);
                var lockContext = cont.Resolve<LockConnectionContext>()
                    .SetDatabase(databaseName, connection)
                    .AddLockers("MetadataConnectionLocker");

                // The connection is locked with the "MetadataConnectionLocker" locker and the
                // requested database, so every query runs in that database and the lock is taken
                // before any command executes.
                var lockedConnection = connection.LockConnection(lockContext);
                command.Connection = lockedConnection;
                
                try
                {
                    foreach (var queryText in getServerFeaturesQueries)
                    {
                        command.CommandText = queryText;

                        // Empty or null entries in the query array are skipped, so a subclass may
                        // leave gaps without an execution error.
                        if (!string.IsNullOrEmpty(command.CommandText))
                            resultCollection.AddRange(GetServerFeaturesInternal(command));
                    }
                }
                finally
                {
                    // Unlocking in finally releases the lock even when a query or reader throws;
                    // the exception then propagates out of the awaited task.
                    connection.UnlockConnection(lockedConnection);
                }
            });

            return resultCollection;
        }

        /// <summary>
        /// Gets connection object for subsequent data analytics collection.
        /// This connection object will be logged nd provided via common interface.
        /// Default implementation returns <see langword="null"/>
        /// </summary>
        /// <param name="connection">The data connection support.</param>
        /// <returns>An object representing connection analytics.</returns>
        public virtual object GetConnectionAnalytics(IDataConnectionSupport connection) => null;

        /// <summary>
        /// Indicates whether analytics collection is performed per each database
        /// Default implementation returns <see langword="false"/>
        /// </summary>
        /// <returns><c>true</c> if collect analytics per database; otherwise, <c>false</c>.</returns>
        public virtual bool CollectForDatabases() => false;

        /// <summary>
        /// Returning null or an empty array makes GetServerFeaturesAsync return an empty result
        /// without locking the connection.
        /// </summary>
        protected virtual string[] GetServerFeaturesQueries(IServerInformation serverInformation) => null;

        protected virtual IEnumerable<IServerFeature> GetServerFeaturesInternal(IDbCommandExtension command)
        {
            using (var reader = (IDataReader)command.ExecuteReader())
            {
                while (reader.Read())
                    yield return ReadServerFeature(reader);
                reader.Close();
            }
        }

        protected virtual IServerFeature ReadServerFeature(IDataReader reader) 
            => new ServerFeature(reader.GetString(0));

        internal class ServerFeature : IServerFeature
        {
            public ServerFeature(string name, object data = null)
            {
                Name = name;
                Data = data;
            }

            public string Name { get; }
            public object Data { get; set; }
        }
    }
}
