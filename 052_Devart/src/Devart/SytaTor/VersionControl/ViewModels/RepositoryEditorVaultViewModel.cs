using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart.ComponentModel;

namespace Devart.SytaTor.VersionControl.ViewModels
{
    public class RepositoryEditorVaultViewModel : RepositoryEditorViewModel
    {
        private readonly IVersionControlPath repositoryPath;
        /// <summary>
        /// Chooses https when an address is built from a bare host.
        /// </summary>
        private bool useSsl;
        /// <summary>
        /// Host and port as typed, without scheme or path; the full address lives in the repository
        /// info's ServerUri.
        /// </summary>
        private string server;
        private readonly AuthenticationInfoViewModel authenticationViewModel;
        private readonly RepositoryDatabaseFolderViewModel databaseFolderViewModel;
        private CacheProvider cache;
        private string serverURIErrorText;
        private string repositoryErrorText;

        #region Constructors

        public RepositoryEditorVaultViewModel(Shell.IIocContainer container, IRepositoryInfo repositoryInfo)
            : base(container, repositoryInfo)
        {
            authenticationViewModel = new AuthenticationInfoViewModel();
            // Lets the user error clear as soon as a user is entered.
            AuthenticationViewModel.PropertyChanged += OnAuthenticationViewModelPropertyChanged;
            databaseFolderViewModel = new RepositoryDatabaseFolderViewModel(repositoryInfo);
            Cache = new CacheProvider(container);
            DatabaseFolderViewModel.PropertyChanged += OnDatabaseFolderViewModelPropertyChanged;
            repositoryPath = VersionControlFactory.CreatePath(VaultRepositoryInfo);
            AuthenticationViewModel.AuthenticationInfo = VaultRepositoryInfo.AuthenticationInfo;
            Cache.AddRecentAuthentication(VaultRepositoryInfo);
            // Runs last, after the cache and the authentication view model exist, because it may
            // fill the user from the cache.
            InitializeVaultUriViewModel();
        }

        #endregion

        [Bindable(BindableSupport.Yes)]
        public bool UseSsl
        {
            get => useSsl;
            set
            {
                if (useSsl != value)
                {
                    useSsl = value;
                    OnPropertyChanged("UseSsl");
                }
            }
        }

        [Bindable(BindableSupport.Yes)]
        public string Server
        {
            get => server;
            set
            {
                // This change check also ends the mutual calls between this setter and
                // SetServerUri, which assigns Server in turn.
                if (server != value)
                {
                    server = value;
                    // Passes the host to SetServerUri, which updates the last-server cache and the
                    // generated name.
                    SetServerUri(value);
                    ServerUriErrorText = null;
                    OnPropertyChanged("Server");
                }
            }
        }

        public string ServerUri
        {
            // Returns an empty string rather than null when no URI is set.
            get => VaultRepositoryInfo.ServerUri?.ToString() ?? "";
            // Routes through SetServerUri; the bool result is dropped here, so a failure shows
            // only through ServerUriErrorText.
            set => SetServerUri(value);
        }

        [Bindable(BindableSupport.Yes)]
        public string ServerUriErrorText
        {
            get => serverURIErrorText;
            set
            {
                if (!string.Equals(serverURIErrorText, value))
                {
                    serverURIErrorText = value;
                    OnPropertyChanged("ServerUriErrorText");
                }
            }
        }

        [Bindable(BindableSupport.Yes)]
        public string RepositoryErrorText
        {
            get => repositoryErrorText;
            set
            {
                if (!string.Equals(repositoryErrorText, value))
                {
                    repositoryErrorText = value;
                    OnPropertyChanged("RepositoryErrorText");
                }
            }
        }

        public AuthenticationInfoViewModel AuthenticationViewModel => authenticationViewModel;

        public RepositoryDatabaseFolderViewModel DatabaseFolderViewModel => databaseFolderViewModel;

        [Bindable(BindableSupport.Yes)]
        public string Repository
        {
            get => VaultRepositoryInfo.Repository;
            set
            {
                if (VaultRepositoryInfo.Repository != value)
                {
                    VaultRepositoryInfo.Repository = value;
                    if (needGenerateName)
                    {
                        NameViewModel.Name = GenerateName();
                    }
                    // A blank value keeps any existing error, which Validate is what sets.
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        RepositoryErrorText = null;
                    }
                    OnPropertyChanged("Repository");
                }
            }
        }

        public ICollection<string> Users => Cache.GetUsers();

        public ICollection<string> Urls => Cache.GetUrls();

        protected override string DefaultRepositoryName => GenerateName();

        private VaultRepositoryInfo VaultRepositoryInfo => (VaultRepositoryInfo)RepositoryInfo;

        private CacheProvider Cache
        {
            get => cache;
            set => cache = value;
        }

        public override async Task<bool> TestConnectionAsync()
        {
            var result = await base.TestConnectionAsync();
            if (result)
            {
                // Records Server, the host, in the recent lists rather than the full URI.
                Cache.AddRecentAuthentication(Server, AuthenticationViewModel.User, VaultRepositoryInfo);
            }

            return result;
        }

        /// <summary>
        /// First checks that host, repository and user are present, setting each error text. Only
        /// then does it build the full address from host and SSL flag, apply it through
        /// SetServerUri, validate the name and recheck the stored URI. Create and Edit also record
        /// the host and user in the cache.
        /// </summary>
        public override bool Validate(ValidationType validationType)
        {
            ServerUriErrorText = string.IsNullOrWhiteSpace(Server) ? SourceControlSR.ErrorNoValidUrlEntered : null;
            var valid = string.IsNullOrEmpty(ServerUriErrorText);

            RepositoryErrorText = string.IsNullOrWhiteSpace(Repository) ? SourceControlSR.ErrorNoVaultRepositoryEntered : null;

            AuthenticationViewModel.UserErrorText = string.IsNullOrWhiteSpace(AuthenticationViewModel.User) ? SourceControlSR.UserNameEmpty : null;

            // Whitespace-only values fail this check, matching the error text set above.
            valid &= !string.IsNullOrWhiteSpace(Repository) && !string.IsNullOrWhiteSpace(AuthenticationViewModel.User);

            // Runs regardless of validity, normalizing RemoteFolder to the WS path form.
            VaultRepositoryInfo.RemoteFolder = repositoryPath.TranslatePath(VaultRepositoryInfo.RemoteFolder, RepositoryPathType.WSPath);
            if (valid)
            {
                valid &= Uri.TryCreate(FormatServerAddress(Server, UseSsl), UriKind.Absolute, out var uri);
                if (!valid)
                {
                    ServerUriErrorText = SourceControlSR.ErrorNoValidUrlEntered;
                }
                else
                {
                    VaultRepositoryInfo.ServerUri = uri;
                    // SetServerUri rejects an address that does not match its canonical
                    // VaultService form, and sets its own error text when it does.
                    valid &= SetServerUri(uri.ToString());
                }
            }
            // Name validation runs even when earlier checks failed, so its error text is shown
            // too.
            valid &= NameViewModel.Validate(validationType);
            if (valid)
            {
                // Rechecks the URI now stored in the repository info.
                ServerUriErrorText = !Uri.TryCreate(ServerUri, UriKind.Absolute, out var uri) ? SourceControlSR.ErrorNoValidUrlEntered : null;
                valid &= string.IsNullOrEmpty(ServerUriErrorText);
            }
            if (valid)
            {
                if (validationType == ValidationType.Create ||
                    validationType == ValidationType.Edit)
                {
                    Cache.AddRecentAuthentication(Server, AuthenticationViewModel.User, VaultRepositoryInfo);
                }
            }

            return valid;
        }

        /// <summary>
        /// The dialog opens only when the Browse validation passes; a cancelled dialog leaves the
        /// folder unchanged.
        /// </summary>
        public void BrowseDatabaseFolder(Form owner)
        {
            if (!Validate(ValidationType.Browse))
            {
                return;
            }
            // Unlike the team-server editor, the remote folder is not reset before browsing.
            using (var form = new DatabaseScriptsFolderForm(Container, RepositoryInfo))
            {
                if (form.ShowDialog(owner) == DialogResult.OK)
                {
                    DatabaseFolderViewModel.Folder = form.SelectedFolder;
                }
            }
        }

        private bool SetServerUri(string uri)
        {
            uri = uri.TrimEnd(' ', '/');
            Uri.TryCreate(uri, UriKind.Absolute, out var newAddress);
            if (!string.IsNullOrEmpty(newAddress?.Authority))
            {
                if (!newAddress.Equals(new Uri(FormatServerAddress(newAddress.Authority, newAddress.Scheme.ToLowerInvariant() == "https"), UriKind.Absolute)))
                {
                    ServerUriErrorText = "Invalid vault server";
                    return false;
                }
                VaultRepositoryInfo.ServerUri = newAddress;
                // Feeds the parsed scheme and host back to the bound fields; the Server setter
                // re-enters this method with the host.
                UseSsl = VaultRepositoryInfo.ServerUri.Scheme.ToLowerInvariant() == "https";
                Server = VaultRepositoryInfo.ServerUri.Authority;
            }

            // Only a host change updates the cache's last server. For a known host it also fills
            // in the first cached user.
            if (Cache.GetLastServer() != Server)
            {
                Cache.SetLastServer(Server);
                if (Cache.GetUrls().Contains(Server))
                {
                    AuthenticationViewModel.User = Cache.GetUsers().FirstOrDefault();
                }
            }

            if (needGenerateName)
            {
                NameViewModel.Name = GenerateName();
            }

            // Success clears any server error, including one set by an earlier call.
            ServerUriErrorText = null;
            return true;
        }

        private void InitializeVaultUriViewModel()
        {
            // Takes the saved URI, then the cache's last server, then a fixed fallback host. The
            // chosen value is normalized into a VaultService address without SSL before it is
            // applied.
            var uri = VaultRepositoryInfo.ServerUri?.ToString() ?? Cache.GetLastServer() ?? "sctest";
            var newAddress = FormatServerAddress(uri, false);

            ServerUri = newAddress;
            // Fills in a cached user only when none is set and the unnormalized value is a known
            // URL.
            if (string.IsNullOrEmpty(AuthenticationViewModel.User) && Cache.GetUrls().Contains(uri))
            {
                AuthenticationViewModel.User = Cache.GetUsers().FirstOrDefault();
                AuthenticationViewModel.Password = null;
            }
        }

        private string FormatServerAddress(string uri, bool useSsl)
        {
            Uri.TryCreate(uri, UriKind.Absolute, out var parsedUri);
            uri = uri.TrimEnd('/', '\\');

            if (parsedUri != null && (parsedUri.Scheme.Equals("http", StringComparison.InvariantCultureIgnoreCase) || parsedUri.Scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase)))
            {
                if (!uri.ToLowerInvariant().EndsWith("vaultservice"))
                {
                    return uri + "/VaultService";
                }

                return uri;
            }
            return $"http{(useSsl ? "s" : "")}://{uri}/VaultService";
        }

        /// <summary>
        /// Joins host, repository and folder with slashes, skipping empty parts and stripping
        /// leading $ and / from the folder. Example: host srv, repository Main and folder
        /// $/db/scripts give srv/Main/db/scripts.
        /// </summary>
        private string GenerateName()
        {
            var repository = Server;
            if (!string.IsNullOrEmpty(Repository))
            {
                repository = repository + "/" + Repository;
            }
            var dbFolder = (DatabaseFolderViewModel.Folder??"").TrimStart('$', '/').Trim();
            if (!string.IsNullOrEmpty(dbFolder))
            {
                repository = repository + "/" + dbFolder;
            }
            return repository;
        }

        private void OnDatabaseFolderViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Folder" && needGenerateName)
            {
                NameViewModel.Name = GenerateName();
            }
        }

        private void OnAuthenticationViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This handler only clears the error; a blank user keeps whatever text is there, since
            // Validate is what sets it.
            AuthenticationViewModel.UserErrorText = string.IsNullOrWhiteSpace(AuthenticationViewModel.User) ? AuthenticationViewModel.UserErrorText : null;
        }
    }
}
