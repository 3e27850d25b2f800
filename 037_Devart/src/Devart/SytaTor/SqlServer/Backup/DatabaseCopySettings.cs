/*
 * Holds the options for copying databases from a source connection to a target connection. It
 * covers optional SQL Agent proxies and their accounts on each side, the databases and logins to
 * copy, the login copy mode and a shared folder. GetStepCount turns these options into a step
 * total: extra steps for each side's proxy that must be set up, plus one per database and one for
 * logins.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;

namespace Devart.SytaTor.SqlServer.Backup {
	internal class DatabaseCopySettings {
		private SqlMaintenancePlanState state;
		private IDataConnectionSupport sourceConnection;
		private IDataConnectionSupport targetConnection;
		private List<SqlMaintenancePlanDatabase> databases;
		private SqlAgentProxyAccountInfo sourceProxyAccount;
		private SqlAgentProxy sourceProxy;
		private SqlAgentProxyAccountInfo targetProxyAccount;
		private SqlAgentProxy targetProxy;
		private List<SqlServerLogin> logins;
		private LoginCopyMode copyLoginsMode;
		private bool showAllServerLogins;
		private string sharedFolder;

		public SqlMaintenancePlanState State {
			get => state;
			private set => state = value;
		}

		public IDataConnectionSupport SourceConnection {
			get => sourceConnection;
			set => sourceConnection = value;
		}

		public IDataConnectionSupport TargetConnection {
			get => targetConnection;
			set => targetConnection = value;
		}

		public List<SqlMaintenancePlanDatabase> Databases {
			get => databases;
			private set => databases = value;
		}

		public SqlAgentProxyAccountInfo SourceProxyAccount {
			get => sourceProxyAccount;
			set => sourceProxyAccount = value;
		}

		public SqlAgentProxy SourceProxy {
			get => sourceProxy;
			set => sourceProxy = value;
		}

		public SqlAgentProxyAccountInfo TargetProxyAccount {
			get => targetProxyAccount;
			set => targetProxyAccount = value;
		}

		public SqlAgentProxy TargetProxy {
			get => targetProxy;
			set => targetProxy = value;
		}

		public List<SqlServerLogin> Logins {
			get => logins;
			private set => logins = value;
		}

		public LoginCopyMode CopyLoginsMode {
			get => copyLoginsMode;
			set => copyLoginsMode = value;
		}

		public bool ShowAllServerLogins {
			get => showAllServerLogins;
			set => showAllServerLogins = value;
		}

		public string SharedFolder {
			get => sharedFolder;
			set => sharedFolder = value;
		}

		/// <summary>
		/// A null or empty SharedFolder both count as having no shared folder.
		/// </summary>
		public bool HasSharedFolder => !string.IsNullOrEmpty(SharedFolder);

		/// <summary>
		/// The lists and state are created here, and their setters are private, so callers fill
		/// these same instances and never meet a null list.
		/// </summary>
		public DatabaseCopySettings() {
			Databases = new List<SqlMaintenancePlanDatabase>();
			Logins = new List<SqlServerLogin>();
			State = new SqlMaintenancePlanState();
		}

		/// <summary>
		/// Worked example: source proxy null with an account set adds 2, an existing target proxy
		/// adds 0, three databases add 3, and mode Users adds 1, for a total of 6.
		/// </summary>
		internal int GetStepCount() {
			int num = 0;
			// A proxy counts as missing when it is null or its Name is empty (Exists); two steps
			// are added only when an account is also available to build it.
			if (SourceProxy == null || !SourceProxy.Exists) {
				if (SourceProxyAccount != null) {
					num += 2;
				}
			}
			if (TargetProxy == null || !TargetProxy.Exists) {
				if (TargetProxyAccount != null) {
					num += 2;
				}
			}
			// Only the Users and UsersAndPermissions modes add the single login step; any other
			// mode adds nothing.
			return (num += Databases.Count) + ((CopyLoginsMode == LoginCopyMode.UsersAndPermissions || CopyLoginsMode == LoginCopyMode.Users) ? 1 : 0);
		}
	}
}
