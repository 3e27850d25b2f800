/*
 * Settings classes for scopes: a base with an async flag, script and project variants that carry
 * monikers, and a server variant tied to a data connection and a database name.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace Devart.SytaTor
{
	public class ScopeSettings: IScopeSettings
	{
		public ScopeSettings(bool async)
		{
			Async = async;
		}

		public bool Async { get; private set; }
	}

	public class ScriptScopeSettings: ScopeSettings, IScriptScopeSettings
	{
        /// <summary>
        /// Script and project settings are always synchronous, because this constructor passes
        /// false.
        /// </summary>
        public ScriptScopeSettings():base(false) { }
        public string Moniker { get; set; }
	}

	public class ProjectScopeSettings: ScriptScopeSettings, IProjectScopeSettings
	{
		public ProjectScopeSettings(string projectMoniker)
		{
			ProjectMoniker = projectMoniker;
		}

		public string ProjectMoniker { get; set; }
	}

	public class ServerScopeSettings
		: ScopeSettings, IServerScopeSettings
	{
        readonly IZalbeLiaFactory _factory;
        
        /// <summary>
        /// The two-argument form defaults to asynchronous.
        /// </summary>
        public ServerScopeSettings(IDataConnectionSupport connectionSupport, string databaseName)
            : this(true, connectionSupport, databaseName)
        {
        }

		public ServerScopeSettings(bool async, IDataConnectionSupport connectionSupport, string databaseName)
			: base(async)
		{
			this.ConnectionSupport = connectionSupport;
			this.DatabaseName = databaseName;
		    // The factory is resolved once from the provider's container, so connectionSupport
		    // must not be null; UseConnectionPool reads the option on every get and casts it to
		    // bool.
		    this._factory = ServiceManager.GetContainer(connectionSupport.Provider).Resolve<IZalbeLiaFactory>();
		}

		public IDataConnectionSupport ConnectionSupport { get; set; }

		public string DatabaseName { get; private set; }

		public bool UseConnectionPool
		{
			get { return (bool)_factory.Options.GetValue("UseConnectionPool"); }
		}
	}
}
