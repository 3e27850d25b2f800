/*
 * Backs a dialog for editing a Vault repository entry. The user enters a server host and an SSL
 * choice, and the code builds the service URL from them. SetServerUri(string) parses typed text,
 * rejects URLs whose path is not the service endpoint, and splits an accepted URL back into Server
 * and UseSsl. The Server setter and SetServerUri call each other, and the nesting stops once the
 * text is a plain host. RepositoryInfo must be assigned first, because the other members read the
 * info it stores. The name follows the server, repository and folder until the user customizes it,
 * and Validate checks the fields, rebuilds the URL and records history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor.Resources;
using Devart.SytaTor.VersionControl.Validation;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using System.ComponentModel;

namespace Devart.SytaTor.VersionControl
{
    /// <summary>
    /// Provides functionality for Vault repository modification.
    /// </summary>
    internal class VaultRepositoryInfoForm : RepositoryInfoFormBase
    {
        private string _serverUriErrorText;
        private string _repositoryErrorText;
        /// <summary>
        /// The host text and SSL flag the user edits; GetFullUrl joins them into the service URL.
        /// </summary>
        private bool _useSsl;
        private string _server;
        /// <summary>
        /// Created when RepositoryInfo is set; Validate uses it to translate the remote folder.
        /// </summary>
        private IVersionControlPath _contollerPath;
        /// <summary>
        /// Null until RepositoryInfo is assigned; Repository, ServerUri and Validate read it
        /// directly.
        /// </summary>
        private VaultRepositoryInfo _repositoryInfo;

        public VaultRepositoryInfoForm(IIocContainer container)
            : base(container)
        {
            NameProperties = new NameProperties();
            NameProperties.PropertyChanged += new PropertyChangedEventHandler(NameProperties_PropertyChanged);

            FolderProperties = new FolderProperties();
            FolderProperties.PropertyChanged += new PropertyChangedEventHandler(FolderProperties_PropertyChanged);

            AuthenticationInfoProperties = new AuthenticationInfoProperties();
            AuthenticationInfoProperties.PropertyChanged += new PropertyChangedEventHandler(AuthenticationInfoProperties_PropertyChanged);

            ApplyModel = new EditApplyModel(container);
        }

        /// <summary>
        /// Gets or sets repository information (source control type, url, folder, name, authentication information) selected by user in client application
        /// </summary>
        public override IRepositoryInfo RepositoryInfo
        {
            get
            {
                return _repositoryInfo;
            }
            set
            {
                // The cast throws for any other info type, so only Vault entries are accepted.
                _repositoryInfo = (VaultRepositoryInfo)value;
                _contollerPath = VersionControlFactory.CreatePath(_repositoryInfo);

                NameProperties.RepositoryInfo =
                FolderProperties.RepositoryInfo = _repositoryInfo;
                AuthenticationInfoProperties.AuthenticationInfo = _repositoryInfo.AuthenticationInfo;

                ApplyModel.SetPropertiesFromInfo(_repositoryInfo);

                // Seeds the URL from the info, the model or a fallback host, which in turn sets
                // Server and UseSsl.
                SetServerUri();
            }
        }

        [Bindable(true)]
        public bool UseSsl
        {
            get { return _useSsl; }
            set
            {
                // Changing UseSsl does not rebuild the URL; Validate combines it with Server
                // later.
                if (_useSsl != value)
                {
                    _useSsl = value;
                    OnPropertyChanged("UseSsl");
                }
            }
        }

        [Bindable(true)]
        public string Server
        {
            get { return _server; }
            set
            {
                if (_server != value)
                {
                    _server = value;
                    SetServerUri(value);
                    // Any URL error is cleared here, including one SetServerUri just set for a
                    // rejected URL; Validate sets it again.
                    ServerUriErrorText = null;
                    OnPropertyChanged("Server");
                }
            }
        }

        public string ServerUri
        {
            get
            {
                // An unset URL reads as an empty string, never null.
                return _repositoryInfo.ServerUri == null ? "" : _repositoryInfo.ServerUri.ToString();
            }
            set
            {
                // The return value of SetServerUri is dropped; a rejected URL shows only through
                // ServerUriErrorText.
                SetServerUri(value);
            }
        }

        /// <summary>
        /// Error icon with text in case server uri is not valid.
        /// </summary>
        [Bindable(true)]
        public string ServerUriErrorText
        {
            get
            {
                return _serverUriErrorText;
            }

            set
            {
                if (string.Equals(_serverUriErrorText, value))
                    return;
                _serverUriErrorText = value;
                OnPropertyChanged("ServerUriErrorText");
            }
        }

        /// <summary>
        /// Error icon with text in case repository is not specified.
        /// </summary>
        [Bindable(true)]
        public string RepositoryErrorText
        {
            get
            {
                return _repositoryErrorText;
            }

            set
            {
                if (string.Equals(_repositoryErrorText, value))
                    return;
                _repositoryErrorText = value;
                OnPropertyChanged("RepositoryErrorText");
            }
        }

        /// <summary>
        /// Repository name settings.
        /// </summary>
        public NameProperties NameProperties { get; private set; }

        /// <summary>
        /// Additional source control settings.
        /// </summary>
        public FolderProperties FolderProperties { get; private set; }

        /// <summary>
        /// User authentication information.
        /// </summary>
        public AuthenticationInfoProperties AuthenticationInfoProperties { get; private set; }

        [Bindable(true)]
        public string Repository
        {
            get { return _repositoryInfo.Repository; }
            set
            {
                if (_repositoryInfo.Repository != value)
                {
                    _repositoryInfo.Repository = value;

                    // Re-derives the name from the server, repository and folder unless the user
                    // has customized it.
                    if (_isNameNotCustomized)
                    {
                        NameProperties.Name = CalculateRepositoryName();
                    }

                    // A non-blank value clears the missing-repository error; a blank one leaves
                    // the error for Validate to set.
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        RepositoryErrorText = null;
                    }
                    OnPropertyChanged("Repository");
                }
            }
        }

        /// <summary>
        /// List of previously used server urls. The user can specify
        /// one of these urls to connect to particular source control database.
        /// </summary>
        public ICollection<string> ServerUriPossibleValues
        {
            get
            {
                return ApplyModel.GetServerUriHistory();
            }
        }

        /// <summary>
        /// List of previously used user names.
        /// </summary>
        public ICollection<string> UserPossibleValues
        {
            get
            {
                return ApplyModel.GetUsersHistory();
            }
        }

        private EditApplyModel ApplyModel { get; set; }

        /// <summary>
        /// Test connection for currently specified server uri and authentication info.
        /// </summary>
        /// <param name="callbacks">Actions to perform after testing connection.</param>
        public override void TestConnectionAsync(params Action<bool>[] callbacks)
        {
            // Array.Resize copies into a new array; the added last callback records the host and
            // user in history only on success.
            Array.Resize(ref callbacks, callbacks.Length + 1);
            callbacks[callbacks.Length - 1] = (result) =>
            {
                if (result)
                {
                    ApplyModel.SetServerUserHistory(Server, AuthenticationInfoProperties.User, _repositoryInfo);
                }
            };

            base.TestConnectionAsync(callbacks);
        }

        public override bool Validate(ValidationType validationType)
        {
            // Each blank check sets or clears its own message, so every empty field is flagged at
            // once instead of stopping at the first.
            ServerUriErrorText = string.IsNullOrWhiteSpace(Server) ? SourceControlSR.ErrorNoValidUrlEntered : null;

            bool result = string.IsNullOrEmpty(ServerUriErrorText);

            RepositoryErrorText =
                string.IsNullOrWhiteSpace(Repository) ?
                SourceControlSR.ErrorNoVaultRepositoryEntered : null;

            AuthenticationInfoProperties.UserErrorText =
                string.IsNullOrWhiteSpace(AuthenticationInfoProperties.User) ?
                SourceControlSR.UserNameEmpty : null;

            // Blank checks use IsNullOrWhiteSpace for both the messages and the result. So
            // whitespace-only values show an error and fail this step.
            result &= !string.IsNullOrWhiteSpace(Repository) && !string.IsNullOrWhiteSpace(AuthenticationInfoProperties.User);

            // Runs whatever the results so far, converting RemoteFolder to the client path form.
            _repositoryInfo.RemoteFolder = _contollerPath.TranslatePath(_repositoryInfo.RemoteFolder, RepositoryPathType.Client);

            if (result)
            {
                Uri url;
                // Builds the service URL from the host and SSL flag; a Server that is already an
                // http or https URL is kept and only gets the service segment appended.
                result = Uri.TryCreate(GetFullUrl(Server, _useSsl), UriKind.Absolute, out url);

                if (!result)
                {
                    ServerUriErrorText = SourceControlSR.ErrorNoValidUrlEntered;
                }
                else
                {
                    // The parsed URL is stored before SetServerUri. SetServerUri rejects it when
                    // its path is not the service endpoint, and then sets its own error text.
                    _repositoryInfo.ServerUri = url;
                    result &= SetServerUri(url.ToString());
                }
            }

            // Name validation runs even after earlier failures; its result is ANDed in.
            result &= NameProperties.Validate(validationType);

            if (result)
            {
                // Final check that the stored URL, read back through ServerUri, is absolute.
                ServerUriErrorText = Uri.TryCreate(ServerUri, UriKind.Absolute, out var uri) ? null : SourceControlSR.ErrorNoValidUrlEntered;
                result &= string.IsNullOrEmpty(ServerUriErrorText);
            }

            if (result && (validationType == ValidationType.Create || validationType == ValidationType.Edit))
            {
                // Only Create and Edit record history, using the host text in Server.
                ApplyModel.SetServerUserHistory(Server, AuthenticationInfoProperties.User, _repositoryInfo);
            }

            return result;
        }

        /// <summary>
        /// Browses Vault database.
        /// </summary>
        public void Browse()
        {
            // Browse validation skips history recording; cancelling the dialog leaves the folder
            // unchanged.
            if (Validate(ValidationType.Browse))
            {
                using (var frmSourceControlBrowse = new DatabaseScriptsFolderForm(container, RepositoryInfo))
                {
                    if (frmSourceControlBrowse.ShowDialog() == DialogResult.OK)
                    {
                        FolderProperties.Folder = frmSourceControlBrowse.SelectedFolder;
                    }
                }
            }
        }

        /// <summary>
        /// Expects a non-null string. Returns false only when the text has an authority but differs
        /// from the URL GetFullUrl rebuilds from that authority. Text without an authority skips
        /// straight to the model and name updates.
        /// </summary>
        private bool SetServerUri(string newValue)
        {
            newValue = newValue.TrimEnd(' ', '/');
            Uri uri = null;
            Uri.TryCreate(newValue, UriKind.Absolute, out uri);

            if (!string.IsNullOrEmpty(uri?.Authority))
            {
                var originalUri = new Uri(GetFullUrl(uri.Authority, uri.Scheme.ToLowerInvariant() == "https"), UriKind.Absolute);
                if (!uri.Equals(originalUri))
                {
                    ServerUriErrorText = "Invalid vault server";
                    return false;
                }
                _repositoryInfo.ServerUri = uri;
                UseSsl = _repositoryInfo.ServerUri.Scheme.ToLowerInvariant() == "https";
                // Assigning Server re-enters the Server setter and this method with the host
                // alone; for a plain host that text has no authority, so the nested call skips
                // this block.
                Server = _repositoryInfo.ServerUri.Authority;
            }

            // The model is updated only on change; a server found in history then fills the user
            // field with the first stored user name.
            if (ApplyModel.GetServerUri() != Server)
            {
                ApplyModel.SetServerUri(Server);

                //Display user existing for specified server.
                if (ApplyModel.GetServerUriHistory().Contains(Server))
                {
                    AuthenticationInfoProperties.User = ApplyModel.GetUsersHistory().FirstOrDefault();
                }
            }

            if (_isNameNotCustomized)
            {
                NameProperties.Name = CalculateRepositoryName();
            }

            // Success clears the URL error text.
            ServerUriErrorText = null;

            return true;
        }

        /// <summary>
        /// Takes the start value from the info's URL, else the model's stored URL, else a fixed
        /// fallback host. It routes that value through the ServerUri setter so that Server and
        /// UseSsl follow.
        /// </summary>
        private void SetServerUri()
        {
            var oldValue = _repositoryInfo.ServerUri?.ToString();

            if (oldValue == null)
            {
                oldValue = ApplyModel.GetServerUri() ?? "sctest";
            }

            var server = oldValue;

            // An existing http or https URL is kept, gaining the service segment only if it is
            // missing; a bare host becomes a plain http URL.
            ServerUri = GetFullUrl(server, false);

            // A match in history fills the first stored user and clears the password.
            if (ApplyModel.GetServerUriHistory().Contains(server))
            {
                AuthenticationInfoProperties.User = ApplyModel.GetUsersHistory().FirstOrDefault();
                AuthenticationInfoProperties.Password = null;
            }
        }

        private string GetFullUrl(string serverUri, bool secure)
        {
            Uri uri = null;
            Uri.TryCreate(serverUri, UriKind.Absolute, out uri);
            var value = serverUri.TrimEnd('/', '\\');

            if (uri != null && (uri.Scheme.Equals("http", StringComparison.InvariantCultureIgnoreCase) || uri.Scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase)))
            {
                return value.ToLowerInvariant().EndsWith("vaultservice") ? value : value + "/VaultService";
            }

            return string.Format("http{0}://{1}/VaultService", secure ? "s" : "", value);
        }

        private void AuthenticationInfoProperties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Clears the user error once the user is non-blank; while it is blank, keeps any
            // message Validate set without adding one.
            AuthenticationInfoProperties.UserErrorText = string.IsNullOrWhiteSpace(AuthenticationInfoProperties.User) ? AuthenticationInfoProperties.UserErrorText : null;
        }

        private void FolderProperties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Keeps the derived name in step with the folder until the user customizes it.
            if (e.PropertyName == "Folder" && _isNameNotCustomized)
            {
                NameProperties.Name = CalculateRepositoryName();
            }
        }

        private void NameProperties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                // The flag turns false once the name differs from the derived one, and true again
                // when the name is cleared or matches it.
                _isNameNotCustomized = string.IsNullOrEmpty(NameProperties.Name) || NameProperties.Name == CalculateRepositoryName();
            }
        }

        /// <summary>
        /// Example: Server host, Repository Main and Folder $/db/scripts give host/Main/db/scripts.
        /// Blank parts are skipped, and leading $ and / are stripped from the folder.
        /// </summary>
        private string CalculateRepositoryName()
        {
            var repository = this.Server;
            if (!string.IsNullOrEmpty(this.Repository))
            {
                repository += "/" + this.Repository;
            }

            var folder = (this.FolderProperties.Folder ?? "").TrimStart('$', '/').Trim();
            if (!string.IsNullOrEmpty(folder))
            {
                repository += "/" + folder;
            }

            return repository;
        }
    }
}
