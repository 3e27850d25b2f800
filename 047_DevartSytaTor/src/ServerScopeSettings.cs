/*
 * Ties a declaration scope to a connection and a database name, and decides whether another
 * scope's settings differ enough to replace them. ShouldUpdate and Update react only to settings
 * that implement IServerScopeSettings; any other kind is ignored.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor
{
    /// <summary>
    /// Scope settings for a connection and database name, with options read from the shared
    /// "ZalbeLiaOptions" group.
    /// </summary>
    public class ServerScopeSettings : IServerScopeSettings
    {
        private readonly IOptionGroup _options;
        private IDataConnectionSupport _connectionSupport;
        private string _databaseName;

        public ServerScopeSettings(IDataConnectionSupport connectionSupport, string databaseName)
        {
            ConnectionSupport = connectionSupport;
            DatabaseName = databaseName;
            // The option group is fetched once here. UseConnectionPool reads its value from this
            // group on every access instead of caching it.
            _options = ServiceManager.Options.GetOptionGroup("ZalbeLiaOptions");
        }

        public IDataConnectionSupport ConnectionSupport
        {
            get { return _connectionSupport; }
            set { _connectionSupport = value; }
        }

        public string DatabaseName
        {
            get { return _databaseName; }
            // After construction DatabaseName changes only through Update, while ConnectionSupport
            // has a public setter.
            private set { _databaseName = value; }
        }

        public bool UseConnectionPool
        {
            get { return _options.GetValue<bool>("UseConnectionPool"); }
        }

        public bool ShouldUpdate(IScopeSettings settings)
        {
            var serverScopeSettings = settings as IServerScopeSettings;
            // An update is needed when the connections' Database values or the database names
            // differ. A null ConnectionSupport on either side throws here.
            return serverScopeSettings != null &&
                   (serverScopeSettings.ConnectionSupport.Database != ConnectionSupport.Database || DatabaseName != serverScopeSettings.DatabaseName);
        }

        public void Update(IScopeSettings settings)
        {
            var serverScopeSettings = settings as IServerScopeSettings;
            if (serverScopeSettings != null)
            {
                ConnectionSupport = serverScopeSettings.ConnectionSupport;
                DatabaseName = serverScopeSettings.DatabaseName;
            }
        }
    }
}
