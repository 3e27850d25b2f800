/*
 * Backs an editor for a Vault repository connection. It holds the server, SSL flag and repository
 * name, plus child view models for the display name, login and database folder. Assigning
 * RepositoryInfo pushes the info into those children and the saved connection settings. It then
 * parses the stored server URI back into Server and UseSsl. Validate checks every field,
 * normalizes the remote folder and rebuilds the server URI from Server and UseSsl. The display
 * name follows server, repository and folder until the user edits it. A successful test, or
 * validation for create or edit, records the server and user in the saved settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Shell.Common;
using ConnectionTesting;
using Devart.SytaTor.VersionControl.ViewModels;
using ServerModels;
using AuthenticationViewModel = P2c4.AuthenticationViewModel;
using DatabaseFolderViewModel = Devart.SytaTor.VersionControl.ViewModels.RepositoryDatabaseFolderViewModel;

namespace VaultConnection {
	class VaultConnectionViewModel : ConnectionViewModelBase {

        #region Fields
		
		private string serverUriErrorText;
		private string repositoryErrorText;
        private AuthenticationViewModel loginViewModel;
        private VaultRepositoryInfo repositoryInfo;
        private ConnectionSettings vaultProvider;
		private IVersionControlPath _path;
		private bool _useSsl;
		private string _server;

        #endregion

		public VaultConnectionViewModel(IIocContainer container) : base(container) {
			this.NameViewModel = new RepositoryNameViewModel();
			this.loginViewModel = new AuthenticationViewModel();
			// Handlers are attached before the first RepositoryInfo assignment so later changes to
			// the name, folder and login reach this view model.
			this.GetSettingsModel().PropertyChanged += LoginViewModel_PropertyChanged;
			this.DatabaseFolderViewModel = new DatabaseFolderViewModel();
			this.vaultProvider = new ConnectionSettings(container);
			this.DatabaseFolderViewModel.PropertyChanged += DatabaseFolderViewModel_PropertyChanged;
			this.NameViewModel.PropertyChanged += NameViewModel_PropertyChanged;
			// The editor binds its fields before the dialog hands in the info: until then they show an empty one.
			this.NameViewModel.RepositoryInfo = this.repositoryInfo = new VaultRepositoryInfo();
		}

		public override IRepositoryInfo RepositoryInfo {
			get {
				return this.repositoryInfo;
			}
			set {
				// A non-Vault info object fails this cast. The steps below run in order: the path
				// is created first, the children get the info, and the stored URI is parsed last
				// so Server and UseSsl reflect the new info.
				this.repositoryInfo = (VaultRepositoryInfo)value;
				this._path = VersionControlFactory.CreatePath(this.repositoryInfo, null);
				this.NameViewModel.RepositoryInfo = this.DatabaseFolderViewModel.RepositoryInfo = this.repositoryInfo;
				this.GetSettingsModel().SetAuthenticationInfo(this.repositoryInfo.AuthenticationInfo);
				this.vaultProvider.SyncWith(this.repositoryInfo);
				this.UpdateVaultConnectionSettings();
				this.OnPropertyChanged(() => this.Repository);
			}
		}

		#region Properties

		#region Connection panel

		[Bindable(true)]
		public bool UseSsl {
			get {
				return this._useSsl;
			}
			set {
				if(this._useSsl == value) {
					return;
				}
				this._useSsl = value;
				this.OnPropertyChanged(() => this.UseSsl);
			}
		}

		/// <summary>
		/// Gets or sets the server.
		/// </summary>
		/// <value>The server.</value>
		[Bindable(true)]
		public string Server {
			get {
				return this._server;
			}
			set {
				if(this._server != value) {
					this._server = value;
					// Editing the server clears any earlier URI error until the next validation.
					this.ServerUriErrorText = null;
					this.OnPropertyChanged(() => this.Server);
				}
			}
		}

		/// <summary>
		/// Gets the complete URL of vault server.
		/// </summary>
		/// <returns>The complete URL of vault server.</returns>
		public string GetServerUriText() {
			if (this.repositoryInfo.ServerUri == null) {
				return "";
			}
			return this.repositoryInfo.ServerUri.ToString();
		}

		/// <summary>
		/// Sets the complete URL of vault server.
		/// </summary>
		/// <param name="value">The complete URL of vault server.</param>
		public void SetServerUriText(string value) {
			// The bool result is dropped; a rejected URI shows up only through ServerUriErrorText.
			this.ParseServerUriString(value);
		}

		/// <summary>
		/// Gets or sets the vault server error text.
		/// </summary>
		/// <value>A <see cref="System.String"/> that could display an error message associated with the currently selected vault server.</value>
		[Bindable(true)]
		public string ServerUriErrorText {
			get {
				return this.serverUriErrorText;
			}
			set {
				if (string.Equals(this.serverUriErrorText, value)) {
					return;
				}
				this.serverUriErrorText = value;
				base.OnPropertyChanged(() => this.ServerUriErrorText);
			}
		}

		/// <summary>
		/// Gets or sets the repository error text.
		/// </summary>
		/// <value>A <see cref="System.String"/> that could display an error message associated with the currently selected repository.</value>
		[Bindable(true)]
		public string RepositoryErrorText {
			get {
				return this.repositoryErrorText;
			}
			set {
				if (string.Equals(this.repositoryErrorText, value)) {
					return;
				}
				this.repositoryErrorText = value;
				base.OnPropertyChanged(() => this.RepositoryErrorText);
			}
		}

		public RepositoryNameViewModel NameViewModel {
			get;
			private set;
		}

		public AuthenticationViewModel GetSettingsModel() {
			return this.loginViewModel;
		}

		public DatabaseFolderViewModel DatabaseFolderViewModel {
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the name of vault repository.
		/// </summary>
		/// <value>A <see cref="System.String"/> that represents the current vault repository.</value>
		[Bindable(true)]
		public string Repository {
			get {
				return this.repositoryInfo.Repository;
			}
			set {
				if (this.repositoryInfo.Repository != value) {
					this.repositoryInfo.Repository = value;
					// While the name is synced, changing the repository regenerates the display
					// name.
					if (this.IsNameSynced) {
						this.NameViewModel.Name = this.GetRepositoryName();
					}
					// A blank value does not set an error here; only Validate does that.
					if (!string.IsNullOrWhiteSpace(value)) {
						this.RepositoryErrorText = null;
					}
					base.OnPropertyChanged(() => this.Repository);
				}
			}
		}
		#endregion

		#endregion

		#region Methods

		/// <summary>
		/// Gets the server URIs.
		/// </summary>
		/// <returns>Returns a collection of server URIs.</returns>
		public ICollection<string> GetServers() {
			return this.vaultProvider.GetServerUris();
		}

		/// <summary>
		/// Gets the usernames.
		/// </summary>
		/// <returns>Returns a collection of usernames.</returns>
		public ICollection<string> GetUsers() {
			return this.vaultProvider.GetUsernames();
		}

		/// <summary>
		/// Tests the server connection.
		/// </summary>
		/// <param name="callbacks">Delegates that are executed after test connection action.</param>
		public override void TestConnectionAsync(params Action<bool>[] callbacks) {
			// Appends the Vault callback as the last entry, e.g. two caller callbacks become an
			// array of three, so saving the server and user runs after the caller's callbacks.
			Array.Resize(ref callbacks, callbacks.Length + 1);
			callbacks[callbacks.Length - 1] = TestVaultConnection_Callback;
			base.TestConnectionAsync(callbacks);
		}

		/// <summary>
		/// Validates the input data.
		/// </summary>
		/// <param name="validationType">Type of validation action.</param>
		public override bool Validate(ValidationType validationType) {
			// Every check below sets its own error text even after an earlier one failed, so all
			// errors show at once.
			bool isAllInputVaild = this.NameViewModel.Validate(validationType);
			this.ServerUriErrorText = string.IsNullOrWhiteSpace(this.Server) ? SourceControlSR.ErrorNoValidUrlEntered : null;
			isAllInputVaild = isAllInputVaild && string.IsNullOrEmpty(this.ServerUriErrorText);
			this.RepositoryErrorText = string.IsNullOrWhiteSpace(this.Repository) ? SourceControlSR.ErrorNoVaultRepositoryEntered : null;
			this.GetSettingsModel().UserErrorText = string.IsNullOrWhiteSpace(this.GetSettingsModel().User) ? SourceControlSR.UserNameEmpty : null;
			// Whitespace-only repository or user text gets an error message and also fails this
			// check.
			isAllInputVaild = isAllInputVaild && !string.IsNullOrWhiteSpace(this.Repository) && !string.IsNullOrWhiteSpace(this.GetSettingsModel().User);
			// The remote folder is translated to its versioned form on every validation, whether
			// or not the input turns out valid.
			this.repositoryInfo.RemoteFolder = this._path.TranslatePath(this.repositoryInfo.RemoteFolder, RepositoryPathType.Versioned);

			if(isAllInputVaild) {
				Uri uri = null;
				isAllInputVaild = isAllInputVaild && Uri.TryCreate(CreateUriFromString(this.Server, this.UseSsl), UriKind.Absolute, out uri);
				if(!isAllInputVaild) {
					ServerUriErrorText = SourceControlSR.ErrorNoValidUrlEntered;
				} else {
					this.repositoryInfo.ServerUri = uri;
					// Re-parsing normalizes Server to the URI's authority and UseSsl to its
					// scheme.
					isAllInputVaild = this.ParseServerUriString(uri.ToString());
				}
			}

            if (isAllInputVaild) {
                Uri uri;
                // Re-checks the URI stored in repositoryInfo after parsing.
                this.ServerUriErrorText = !Uri.TryCreate(this.GetServerUriText(), UriKind.Absolute, out uri) ? SourceControlSR.ErrorNoValidUrlEntered : null;
                isAllInputVaild = isAllInputVaild && string.IsNullOrEmpty(this.ServerUriErrorText);
            }

            if (isAllInputVaild) {
                // Only create and edit remember the server and user; test and browse validations
                // do not.
                if(validationType == ValidationType.Create
				   || validationType == ValidationType.Edit) {
					this.vaultProvider.AddServerUriAndUsername(this.Server, this.GetSettingsModel().User, this.repositoryInfo);
				}
            }

            return isAllInputVaild;
		}

		/// <summary>
		/// Opens a database scripts folder selection form.
		/// </summary>
		public void BrowseFolder() {
            // Browsing needs a valid server, repository and user, because the folder form is given
            // this RepositoryInfo.
            if (!this.Validate(ValidationType.Browse)) {
                return;
			}
			using (var databaseScriptsFolderForm = new DatabaseScriptsFolderForm(this.GetIocContainer(), this.RepositoryInfo)) {
				if (databaseScriptsFolderForm.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
					this.DatabaseFolderViewModel.Folder = databaseScriptsFolderForm.SelectedFolder;
				}
			}
		}

		/// <summary>
		/// Parses the user provided server URI string.
		/// </summary>
		/// <param name="serverUri">Complete URL of vault server.</param>
		private bool ParseServerUriString(string serverUri) {
			serverUri = serverUri.TrimEnd(' ', '/');
			Uri uri = null;
			Uri.TryCreate(serverUri, UriKind.Absolute, out uri);
			if(uri != null) {
                if (uri.Equals(new Uri(CreateUriFromString(uri.Authority, uri.Scheme.ToLowerInvariant() == "https"), UriKind.Absolute)) == false) {
                    this.ServerUriErrorText = "Invalid vault server";
					return false;
				}
				repositoryInfo.ServerUri = uri;
				this.UseSsl = repositoryInfo.ServerUri.Scheme.ToLowerInvariant() == "https";
				// Text that does not parse as an absolute URI skips this block and leaves
				// ServerUri, UseSsl and Server unchanged.
				this.Server = repositoryInfo.ServerUri.Authority;
            }

			if(this.vaultProvider.LastServer != this.Server) {
				this.vaultProvider.LastServer = this.Server;
                // When the server changes to one already saved, the user field is prefilled with
                // the first saved username.
                if (this.vaultProvider.GetServerUris().Contains(this.Server)) {
					this.GetSettingsModel().User = this.vaultProvider.GetUsernames().FirstOrDefault();
				}
			}

			if(this.IsNameSynced) {
				this.NameViewModel.Name = this.GetRepositoryName();
			}

			this.ServerUriErrorText = null;
			return true;
		}

		/// <summary>
		/// Updates the vault connection settings.
		/// </summary>
		private void UpdateVaultConnectionSettings() {
			string serverUriString = repositoryInfo.ServerUri != null ? repositoryInfo.ServerUri.ToString() : null;
			if (serverUriString == null) {
				// Falls back to the last used server, then to a default host; the result is
				// wrapped as plain http unless it already parses as an http or https URI.
				serverUriString = this.vaultProvider.LastServer ?? "vaultserver.example";
			}
			this.ParseServerUriString(CreateUriFromString(serverUriString, false));
		}

		private string CreateUriFromString(string serverUri, bool useHttps) {
			Uri uri = null;
			Uri.TryCreate(serverUri, UriKind.Absolute, out uri);
			if (uri == null || !uri.Scheme.Equals("http", StringComparison.InvariantCultureIgnoreCase) &&
			    !uri.Scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase)) {
				serverUri = String.Format("http{0}://{1}/VaultService", useHttps ? "s" : "", serverUri);
			}
			return serverUri;
		}

		private string GetRepositoryName() {
			var name = this.Server;
			if(!string.IsNullOrEmpty(this.Repository)) {
				name += "/" + this.Repository;
			}
			// Leading '$' and '/' are stripped from the folder. For example, Server "h",
			// Repository "R" and Folder "$/db/scripts" give "h/R/db/scripts".
			var folder = (this.DatabaseFolderViewModel.Folder ?? "").TrimStart('$', '/').Trim();
			if(!string.IsNullOrEmpty(folder)) {
				name += "/" + folder;
			}
			return name;
		}

		#endregion

		#region Event handlers

		private void DatabaseFolderViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			if(e.PropertyName != BindingHelper.Name(() => this.DatabaseFolderViewModel.Folder)) {
				return;
            }
			if(this.IsNameSynced) {
				this.NameViewModel.Name = this.GetRepositoryName();
            }
		}

		private void NameViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			if(e.PropertyName != BindingHelper.Name(() => this.NameViewModel.Name)) {
				return;
			}
			// Clearing the name or matching the generated one resumes syncing; any other typed
			// name stops it. Names this class sets itself match, so syncing stays on.
			this.IsNameSynced = string.IsNullOrEmpty(this.NameViewModel.Name) || this.NameViewModel.Name == this.GetRepositoryName();
        }

		private void LoginViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			// Runs on every login property change. It clears the user error once a user name is
			// present and never sets one.
			this.GetSettingsModel().UserErrorText = string.IsNullOrWhiteSpace(this.GetSettingsModel().User) ? this.GetSettingsModel().UserErrorText : null;
        }

		private void TestVaultConnection_Callback(bool testResult) {
			if (!testResult) {
				return;
			}
			// Runs only after a successful test and saves the server with the current user.
			this.vaultProvider.AddServerUriAndUsername(this.Server, this.GetSettingsModel().User, this.repositoryInfo);
		}
		#endregion
    }
}
