using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Presentation;
using Vault.Credentials;
using Vault.Connection;
namespace Vault.Credentials
{
    /// <summary>
    /// Holds the credentials for one connection; the parent view model listens to its
    /// PropertyChanged to manage UserErrorText.
    /// </summary>
    class CredentialsViewModel : Devart.Shell.Common.ViewModelBase
    {
        // Fields
        private Devart.SytaTor.VersionControl.AuthenticationInfo authenticationInfo;
        /// <summary>
        /// Error text shown next to the user field; null means no error.
        /// </summary>
        private string userErrorText;



        // Methods

        public CredentialsViewModel()
        {

            // A default AuthenticationInfo lets the bindable properties work before
            // SetAuthenticationInfo supplies the repository's own object.
            this.authenticationInfo = new Devart.SytaTor.VersionControl.AuthenticationInfo();

        }

        public Devart.SytaTor.VersionControl.AuthenticationInfo GetAuthenticationInfo()
        {
            return authenticationInfo;
        }

        public void SetAuthenticationInfo(Devart.SytaTor.VersionControl.AuthenticationInfo value)
        {
            // After this call the User, Password and SavePassword setters write straight into the
            // given object, which is how edits reach the repository info assigned through
            // RepositoryInfo.
            authenticationInfo = value;
        }

        // Properties
        [System.ComponentModel.Bindable(true)]
        public string UserErrorText
        {
            get
            {
                return this.userErrorText;
            }
            set
            {
                // Raising PropertyChanged only on a real change also keeps the parent's handler,
                // which sets this property from inside its own PropertyChanged callback, from
                // looping.
                if (this.userErrorText != value)
                {
                    this.userErrorText = value;
                    base.OnPropertyChanged("UserErrorText");
                }
            }
        }
        [System.ComponentModel.Bindable(true)]
        public string User
        {
            get
            {
                return this.GetAuthenticationInfo().User;
            }
            set
            {
                if (string.Equals(this.GetAuthenticationInfo().User, value))
                {
                    return;
                }

                this.GetAuthenticationInfo().User = value;
                // Typing a user name clears an earlier "empty user" error; Validate sets it again
                // if the name is still blank.
                this.UserErrorText = null;
                base.OnPropertyChanged("User");
            }
        }
        [System.ComponentModel.Bindable(true)]
        public string Password
        {
            get
            {
                return this.GetAuthenticationInfo().Password;
            }
            set
            {
                // string.Equals treats two nulls as equal, so assigning null to a null password
                // raises no event.
                if (string.Equals(this.GetAuthenticationInfo().Password, value))
                {
                    return;
                }

                this.GetAuthenticationInfo().Password = value;
                base.OnPropertyChanged("Password");
            }
        }
        [System.ComponentModel.Bindable(true)]
        public bool SavePassword
        {
            get
            {
                return this.GetAuthenticationInfo().SavePassword;
            }
            set
            {
                if (this.GetAuthenticationInfo().SavePassword == value)
                {
                    return;
                }

                this.GetAuthenticationInfo().SavePassword = value;
                base.OnPropertyChanged("SavePassword");
            }
        }
    }
}
namespace Vault.Connection
{
    /// <summary>
    /// Edits one Vault repository connection; RepositoryInfo must be assigned before most members
    /// are used, since they read and write through the stored VaultRepositoryInfo.
    /// </summary>
    class VaultConnectionViewModel : ICommandLineViewModel
    {
        // Fields
        private bool useSsl;
        private string server;
        private string serverUriErrorText;
        private string repositoryErrorText;
        /// <summary>
        /// Created from the repository info in the RepositoryInfo setter; Validate uses it to
        /// translate RemoteFolder into its remote form.
        /// </summary>
        private IVersionControlPath versionControlPath;
        private VaultLocationViewModel generalViewModel;
        private CredentialsViewModel authenticationCredentialsViewModel;
        private FolderSelectionViewModel namespacesViewModel;
        private VaultRepositoryInfo repositoryInfo;
        /// <summary>
        /// Stored server and user names; its current server is switched when the server changes,
        /// and it is saved after successful validation or a successful connection test.
        /// </summary>
        private VaultServerSettings vaultService;

        public VaultConnectionViewModel(Devart.Shell.IIocContainer container)
      : base(container)
        {
            this.generalViewModel = new VaultLocationViewModel();
            this.authenticationCredentialsViewModel = new CredentialsViewModel();
      
            // The handler clears the user error once a non-blank user is entered.
            this.GetCredentials().PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.authenticationCredentialsViewModel_PropertyChanged);
            this.namespacesViewModel = new FolderSelectionViewModel();
      
            this.vaultService = new VaultServerSettings(container);
      
            // These two subscriptions drive the automatic location name: folder changes rebuild
            // it, and name edits decide whether auto-generation stays on.
            this.GetFolderSelection().PropertyChanged += new PropertyChangedEventHandler(this.namespacesViewModel_PropertyChanged);
            this.GetRepositoryLocation().PropertyChanged += new PropertyChangedEventHandler(this.generalViewModel_PropertyChanged);
        }

        public override IRepositoryInfo RepositoryInfo
        {
            get
            {
                return this.GetVaultRepositoryInfo();
            }
            set
            { 
                this.SetVaultRepositoryInfo((VaultRepositoryInfo)value);
      
                this.versionControlPath = VersionControlFactory.CreatePath((IRepositoryInfo)this.GetVaultRepositoryInfo(), (string)null);
                // One VaultRepositoryInfo object is shared with the location and folder-selection
                // models, so edits made in any of them land in the same place.
                this.GetRepositoryLocation().RepositoryInfo = this.GetFolderSelection().RepositoryInfo = this.GetVaultRepositoryInfo();
                this.GetCredentials().SetAuthenticationInfo(this.GetVaultRepositoryInfo().AuthenticationInfo);
                // Settings are loaded before UpdateServerUri because that method falls back to the
                // current stored server and checks the stored server names.
                this.GetServerSettings().Load(this.GetVaultRepositoryInfo());
                this.UpdateServerUri();
            }
        }
        [System.ComponentModel.Bindable(true)]
        public bool UseSsl
        {
            get
            {
                return this.useSsl;
            }
            set
            {
                if (this.useSsl != value)
                {
                    this.useSsl = value;
                    base.OnPropertyChanged("UseSsl");
                }
            }
        }
        [System.ComponentModel.Bindable(true)]
        public string Server
        {
            get
            {
                return this.server;
            }
            set
            {
                if (this.server != value)
                {
                    this.server = value; 
                    // TrySetServerUri may set Server again to the parsed URI's authority; the
                    // inequality check above ends that re-entry once the value no longer changes.
                    this.TrySetServerUri(value);
                    this.ServerUriErrorText = null;
                    base.OnPropertyChanged("Server");
                }
            }
        }
        public string ServerUri
        {
            get
            {
                // Returns an empty string rather than null when no URI is set yet.
                if (this.GetVaultRepositoryInfo().ServerUri != null)
                {
                    return this.GetVaultRepositoryInfo().ServerUri.ToString();
                }

                return "";
            }
            set
            {
                // The parse result is not returned here; a rejected address shows up only through
                // ServerUriErrorText.
                this.TrySetServerUri(value);
            }
        }
        [System.ComponentModel.Bindable(true)]
        public string ServerUriErrorText
        {
            get
            {
                return this.serverUriErrorText;
            }
            set
            {
                if (string.Equals(this.serverUriErrorText, value))
                {
                    return;
                }

                this.serverUriErrorText = value;
                base.OnPropertyChanged("ServerUriErrorText");
            }
        }
        [System.ComponentModel.Bindable(true)]
        public string RepositoryErrorText
        {
            get
            {
                return this.repositoryErrorText;
            }
            set
            {
                if (string.Equals(this.repositoryErrorText, value))
                {
                    return;
                }

                this.repositoryErrorText = value;
                this.OnPropertyChanged("RepositoryErrorText");
            }
        }
        public VaultLocationViewModel GetRepositoryLocation()
        {
            return this.generalViewModel;
        }

        public CredentialsViewModel GetCredentials()
        {
            return this.authenticationCredentialsViewModel;
        }
      
        public FolderSelectionViewModel GetFolderSelection()
        {
            return this.namespacesViewModel;
        }
      
        [System.ComponentModel.Bindable(true)]
        public string Repository
        {
            get
            {
                return this.GetVaultRepositoryInfo().Repository;
            }
            set
            {
                if (this.GetVaultRepositoryInfo().Repository != value)
                {
                    this.GetVaultRepositoryInfo().Repository = value;
                    // Repository is part of the generated location name, so the name is rebuilt
                    // while auto-generation is on.
                    if (this.AutoGenerateName)
                    {
                        this.GetRepositoryLocation().Name = this.BuildLocationName();
                    }

                    // Only a non-blank value clears the error; clearing the field leaves any
                    // existing error in place.
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        this.RepositoryErrorText = null;
                    }

                    base.OnPropertyChanged("Repository");
                }
            }
        }



        public ICollection<string> GetRepositoryNames()
        {
            return this.GetServerSettings().GetUserNames();
        }
      
        public ICollection<string> GetServerNames()
        {
            return this.GetServerSettings().GetServerNames();
        }

        /// <summary>
        /// Null until RepositoryInfo is assigned.
        /// </summary>
        private VaultRepositoryInfo GetVaultRepositoryInfo()
        {
            return this.repositoryInfo;
        }
        private void SetVaultRepositoryInfo(VaultRepositoryInfo value)
        {
            this.repositoryInfo = value;
        }
        private VaultServerSettings GetServerSettings()
        {
            return this.vaultService;
        }
        private void SetServerSettings(VaultServerSettings value)
        {
            this.vaultService = value;
        }

        public override void TestConnectionAsync(params Action<bool>[] callbacks)
        {
            // The caller's callbacks are copied into an array one slot longer with
            // OnConnectionChecked at the end, so a successful test also saves the settings.
            Array.Resize<Action<bool>>(ref callbacks, callbacks.Length + 1);
            callbacks[callbacks.Length - 1] = new Action<bool>(this.OnConnectionChecked);
            base.TestConnectionAsync(callbacks);
        }
        public override bool Validate(ValidationType validationType)
        {
            // Error texts for server, repository and user are all set before the result is
            // combined, so one call shows each missing field at once.
            this.ServerUriErrorText = (string.IsNullOrWhiteSpace(this.Server) ? SourceControlSR.ErrorNoValidUrlEntered : null);
            bool result = string.IsNullOrEmpty(this.ServerUriErrorText);
            this.RepositoryErrorText = (string.IsNullOrWhiteSpace(this.Repository) ? SourceControlSR.ErrorNoVaultRepositoryEntered : null);
            this.GetCredentials().UserErrorText = (string.IsNullOrWhiteSpace(this.GetCredentials().User) ? SourceControlSR.UserNameEmpty : null);
            // The same whitespace checks as the error texts above decide the result, so a
            // whitespace-only repository or user both shows an error and clears result.
            result &= (!string.IsNullOrWhiteSpace(this.Repository) && !string.IsNullOrWhiteSpace(this.GetCredentials().User));
            // Depends on versionControlPath, which is created only by the RepositoryInfo setter.
            this.GetVaultRepositoryInfo().RemoteFolder = this.versionControlPath.TranslatePath(this.GetVaultRepositoryInfo().RemoteFolder, RepositoryPathType.Remote);

            if (result)
            {
                Uri uri = null;
                result &= Uri.TryCreate(this.BuildServiceUrl(this.Server, this.useSsl), UriKind.Absolute, out uri);
                if (!result)
                {
                    this.ServerUriErrorText = SourceControlSR.ErrorNoValidUrlEntered;
                }
                else
                {
                    this.GetVaultRepositoryInfo().ServerUri = uri;
                    result &= this.TrySetServerUri(uri.ToString());
                }
            }

            // &= on a bool evaluates the right side even when result is already false, so the
            // location model is validated and shows its own errors regardless of the earlier
            // checks.
            result &= this.GetRepositoryLocation().Validate(validationType);
            if (result)
            {
                Uri uri2;
                // A final parse of the stored ServerUri text; it runs only when the earlier checks
                // all passed.
                this.ServerUriErrorText = (Uri.TryCreate(this.ServerUri, UriKind.Absolute, out uri2) ? null : SourceControlSR.ErrorNoValidUrlEntered);
                result &= string.IsNullOrEmpty(this.ServerUriErrorText);
            }

            // Browse validation, as used by BrowseFolder, checks the fields without saving
            // settings.
            if (result && (validationType == ValidationType.Create || validationType == ValidationType.Edit))
            {
                this.GetServerSettings().Save(this.Server, this.GetCredentials().User, this.GetVaultRepositoryInfo());
            }

            return result;
        }
        public void BrowseFolder()
        {
            // Validation first fills in and checks ServerUri, which the folder dialog then
            // receives through RepositoryInfo.
            if (this.Validate(ValidationType.Browse))
            {
                using (DatabaseScriptsFolderForm databaseScriptsFolderForm = new DatabaseScriptsFolderForm(this.GetContainer(), this.RepositoryInfo))
                {
                    // Cancelling the dialog leaves the current folder unchanged.
                    if (databaseScriptsFolderForm.ShowDialog() == DialogResult.OK)
                    {
                        this.GetFolderSelection().Folder = databaseScriptsFolderForm.SelectedFolder;
                    }
                }
            }
        }

        private bool TrySetServerUri(string address)
        {
            string text = address.TrimEnd(new char[]
            {
                '/',
                ' '
            });
            Uri uri = null;
            Uri.TryCreate(text, UriKind.Absolute, out uri);
            // Text that is not an absolute URI, such as a bare host name, skips this block and
            // keeps the current Server and UseSsl.
            if (uri != null)
            {
                if (!uri.Equals(new Uri(this.BuildServiceUrl(uri.Authority, string.Equals(uri.Scheme.ToLowerInvariant(), "https")), UriKind.Absolute)))
                {
                    this.ServerUriErrorText = "Invalid vault server";
                    return false;
                }

                this.GetVaultRepositoryInfo().ServerUri = uri;
                this.UseSsl = (this.GetVaultRepositoryInfo().ServerUri.Scheme.ToLowerInvariant() == "https");
                this.Server = this.GetVaultRepositoryInfo().ServerUri.Authority;
            }

            // When the server changes, the settings store switches to it, and for a server already
            // in the store the first stored user name is filled in.
            if (this.GetServerSettings().GetCurrentServer() != this.Server)
            {
                this.GetServerSettings().SetCurrentServer(this.Server);
                if (this.GetServerSettings().GetServerNames().Contains(this.Server))
                {
                    this.GetCredentials().User = this.GetServerSettings().GetUserNames().FirstOrDefault<string>();
                }
            }

            if (this.AutoGenerateName)
            {
                this.GetRepositoryLocation().Name = this.BuildLocationName();
            }

            // Success clears any earlier URI error.
            this.ServerUriErrorText = null;
            return true;
        }
        private void UpdateServerUri()
        {
            // Uses the stored URI first, then the settings' current server, then a fixed default
            // host.
            string text = (this.GetVaultRepositoryInfo().ServerUri != null) ? this.GetVaultRepositoryInfo().ServerUri.ToString() : null;
            if (text == null)
            {
                text = (this.GetServerSettings().GetCurrentServer() ?? "vaultserver.example");
            }

            string serverName = text;
            // Goes through the ServerUri setter, so TrySetServerUri checks the built URL and
            // updates Server and UseSsl; passing false makes a bare host an http URL, while an
            // existing https URL keeps its scheme.
            this.ServerUri = this.BuildServiceUrl(serverName, false);
            // For a known server, preselect its first stored user and clear the password field.
            if (this.GetServerSettings().GetServerNames().Contains(serverName))
            {
                this.GetCredentials().User = this.GetServerSettings().GetUserNames().FirstOrDefault<string>();
                this.GetCredentials().Password = null;
            }
        }
        private string BuildServiceUrl(string address, bool secure)
        {
            Uri uri = null;
            // Parsing happens before trimming, so only the scheme test sees the untrimmed text.
            Uri.TryCreate(address, UriKind.Absolute, out uri);
            address = address.TrimEnd(new char[]
            {
                '/',
                '\\'
            });
            if (uri != null)
            {
                if (uri.Scheme.Equals("http", StringComparison.InvariantCultureIgnoreCase) || uri.Scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (!address.ToLowerInvariant().EndsWith("vaultservice"))
                    {
                        return address + "/VaultService";
                    }

                    return address;
                }
            }

            return string.Format("http{0}://{1}/VaultService", secure ? "s" : "", address);
        }
        private string BuildLocationName()
        {
            // Example: Server "h", Repository "Repo" and Folder "$/db " give "h/Repo/db"; an empty
            // repository or folder part is skipped.
            string text = this.Server;
            if (!string.IsNullOrEmpty(this.Repository))
            {
                text = text + "/" + this.Repository;
            }

            // Leading "$" and "/" characters of a folder path are removed so the name carries no
            // "$/" prefix.
            string folder = (this.GetFolderSelection().Folder ?? "").TrimStart(new char[]
            {
                '$',
                '/'
            }).Trim();
            if (!string.IsNullOrEmpty(folder))
            {
                text = text + "/" + folder;
            }

            return text;
        }
        private void namespacesViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Folder" && this.AutoGenerateName)
            {
                this.GetRepositoryLocation().Name = this.BuildLocationName();
            }
        }
        private void generalViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                // Auto-generation stays on while the name is empty or equals the generated one,
                // which names set by this class always do; any other name typed in turns it off.
                this.AutoGenerateName = (string.IsNullOrEmpty(this.GetRepositoryLocation().Name) || this.GetRepositoryLocation().Name == this.BuildLocationName());
            }
        }
        private void authenticationCredentialsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs on every credentials property change; a non-blank user clears the error, while
            // a blank one keeps whatever error Validate set.
            this.GetCredentials().UserErrorText = (string.IsNullOrWhiteSpace(this.GetCredentials().User) ? this.GetCredentials().UserErrorText : null);
        }
        private void OnConnectionChecked(bool succeeded)
        {
            // A failed test saves nothing.
            if (succeeded)
            {
                this.GetServerSettings().Save(this.Server, this.GetCredentials().User, this.GetVaultRepositoryInfo());
            }
        }
    }
}
