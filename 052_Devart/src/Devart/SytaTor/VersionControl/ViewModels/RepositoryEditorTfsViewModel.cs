/*
 * Backs the editor for a team-server repository link. It keeps the server address, the
 * authentication view model and the database-folder view model in step with the shared repository
 * info, and checks them in Validate. The server string is held in a cache provider, which also
 * supplies recent URLs and users. Setting ServerUri parses the text into the repository info's
 * ServerUri and may fill in a cached user. The name is generated from the folder, translated to an
 * OS path, for as long as the base class still allows generation. The cache must exist before
 * ServerUri is touched, because its getter reads from the cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart.ComponentModel;

namespace Devart.SytaTor.VersionControl.ViewModels
{
    public class RepositoryEditorTfsViewModel : RepositoryEditorViewModel
    {
        /// <summary>
        /// Path helper built for this repository; it converts folders between OS and WS path forms,
        /// both for naming and for RemoteFolder.
        /// </summary>
        private readonly IVersionControlPath repositoryPath;

        private readonly RepositoryDatabaseFolderViewModel databaseFolderViewModel;
        private readonly TfsAuthenticationInfoViewModel authenticationViewModel;
        private CacheProvider cache;
        private string serverURIErrorText;
        private string authenticationTypeErrorText;

        #region Constructors

        public RepositoryEditorTfsViewModel(Shell.IIocContainer container, IRepositoryInfo repositoryInfo)
            : base(container, repositoryInfo)
        {
            authenticationViewModel = new TfsAuthenticationInfoViewModel();
            databaseFolderViewModel = new RepositoryDatabaseFolderViewModel(repositoryInfo);
            // Created before the ServerUri assignment below, because both its getter and its
            // setter go through the cache.
            Cache = new CacheProvider(container);
            DatabaseFolderViewModel.PropertyChanged += OnDatabaseFolderViewModelPropertyChanged;
            repositoryPath = VersionControlFactory.CreatePath(RepositoryInfo);
            AuthenticationViewModel.AuthenticationInfo = TfsRepositoryInfo.TfsAuthenticationInfo;
            // Registers the repository's saved authentication with the cache before a server is
            // chosen.
            Cache.AddRecentAuthentication(TfsRepositoryInfo);
            // An existing link keeps its saved URI; otherwise SetDefaultServer picks the cached
            // last server or a fixed default address.
            if (TfsRepositoryInfo.ServerUri != null)
                ServerUri = TfsRepositoryInfo.ServerUri.ToString();
            else
                SetDefaultServer();
        }

        #endregion

        [Bindable(BindableSupport.Yes)]
        public string ServerUri
        {
            // Reads the cache's last server rather than the repository info, so the box shows the
            // text as typed even when it is not a valid URI.
            get => Cache.GetLastServer();
            set
            {
                SetServerUri(value);
                // The clear-cache command depends on whether this string is blank, so its state is
                // refreshed on every assignment.
                OnPropertyChanged("ClearWebCacheEnabled");
            }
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

        public RepositoryDatabaseFolderViewModel DatabaseFolderViewModel => databaseFolderViewModel;

        public TfsAuthenticationInfoViewModel AuthenticationViewModel => authenticationViewModel;

        [Bindable(BindableSupport.Yes)]
        public string AuthenticationTypeErrorText
        {
            get => authenticationTypeErrorText;
            set
            {
                if (string.Equals(AuthenticationTypeErrorText, value))
                    return;
                authenticationTypeErrorText = value;
                OnPropertyChanged("AuthenticationTypeErrorText");
            }
        }

        public ICollection<string> Users => Cache.GetUsers();

        public ICollection<string> Urls => Cache.GetUrls();

        [Bindable(BindableSupport.Yes)]
        public bool ClearWebCacheEnabled => !string.IsNullOrWhiteSpace(ServerUri);

        protected override string DefaultRepositoryName => repositoryPath.TranslatePath(DatabaseFolderViewModel.Folder, RepositoryPathType.OSPath);

        private TfsRepositoryInfo TfsRepositoryInfo => (TfsRepositoryInfo)RepositoryInfo;

        private CacheProvider Cache
        {
            get => cache;
            set => cache = value;
        }

        /// <summary>
        /// Only a successful test adds the server and user to the recent lists.
        /// </summary>
        public override async Task<bool> TestConnectionAsync()
        {
            var result = await base.TestConnectionAsync();
            if (result)
                Cache.AddRecentAuthentication(ServerUri, AuthenticationViewModel.User, TfsRepositoryInfo);
            return result;
        }

        /// <summary>
        /// Checks the name and the server URL first. The authentication-type check runs only while
        /// everything before it passed, and the team-project check runs only after that. Each
        /// failed step sets its own error text, so the user sees every failure found so far.
        /// </summary>
        public override bool Validate(ValidationType validationType)
        {
            var valid = NameViewModel.Validate(validationType);
            if (!Uri.TryCreate(ServerUri, UriKind.Absolute, out var uri))
                ServerUriErrorText = SourceControlSR.ErrorNoValidUrlEntered;
            else
                ServerUriErrorText = null;
            valid &= string.IsNullOrEmpty(ServerUriErrorText);
            if (valid)
            {
                var isVSTS = uri.AbsoluteUri.Contains(".visualstudio.com/") || uri.AbsoluteUri.Contains("dev.azure.com/");
                if (isVSTS == (AuthenticationViewModel.AuthenticationType == TfsAuthenticationType.Live ||
                               AuthenticationViewModel.AuthenticationType == TfsAuthenticationType.OAuth ||
                               AuthenticationViewModel.AuthenticationType == TfsAuthenticationType.Negotiation))
                    AuthenticationTypeErrorText = null;
                else
                    AuthenticationTypeErrorText = VersionControlSR.InvalidTfsAuthenticationType;
                valid &= string.IsNullOrEmpty(AuthenticationTypeErrorText);
            }

            // Runs whether or not validation passed, normalizing the stored remote folder to the
            // WS path form.
            TfsRepositoryInfo.RemoteFolder = repositoryPath.TranslatePath(TfsRepositoryInfo.RemoteFolder, RepositoryPathType.WSPath);
            if (valid)
            {
                // Only saving a link, not testing or browsing, updates the recent-authentication
                // cache.
                if (validationType == ValidationType.Create ||
                    validationType == ValidationType.Edit)
                {
                    Cache.AddRecentAuthentication(ServerUri, AuthenticationViewModel.User, TfsRepositoryInfo);
                }
            }

            if (valid && validationType != ValidationType.Browse)
            {
                // A separate repository info holding just the server URI and credentials yields a
                // path helper that splits the folder. The first component of the split is taken as
                // the team project.
                var serverRepositoryInfo =
                    VersionControlFactory.CreateRepositoryInfo(VersionControlType.Tfs, Convert.ToString(TfsRepositoryInfo.ServerUri), string.Empty,
                        TfsRepositoryInfo.TfsAuthenticationInfo.User, TfsRepositoryInfo.TfsAuthenticationInfo.Password);
                var serverPath = VersionControlFactory.CreatePath(serverRepositoryInfo);
                var components = serverPath.SplitPath(DatabaseFolderViewModel.Folder);
                var teamProject = serverPath.TranslatePath(components.Count == 0 ? string.Empty : components[0], RepositoryPathType.WSPath);
                // An empty split means no team project was given, which is reported as a folder
                // error.
                DatabaseFolderViewModel.FolderErrorText = components.Count == 0 ? string.Format(CultureInfo.CurrentCulture, VersionControlSR.TeamProjectDoesNotExists, teamProject) : null;
                valid &= string.IsNullOrEmpty(DatabaseFolderViewModel.FolderErrorText);
            }

            return valid;
        }

        /// <summary>
        /// The dialog opens only after the Browse validation passes, which skips the team-project
        /// check.
        /// </summary>
        public void BrowseDatabaseFolder(Form owner)
        {
            if (!Validate(ValidationType.Browse))
            {
                return;
            }

            var folder = DatabaseFolderViewModel.Folder;
            // Points RemoteFolder at the root so the dialog lists from the top. The prior folder
            // is kept in a local so it can be restored on cancel or on failure.
            RepositoryInfo.RemoteFolder = repositoryPath.TranslatePath(string.Empty, RepositoryPathType.WSPath);
            try
            {
                using (var form = new DatabaseScriptsFolderForm(Container, RepositoryInfo))
                    DatabaseFolderViewModel.Folder = form.ShowDialog(owner) == DialogResult.OK
                        ? form.SelectedFolder
                        : folder;
            }
            catch
            {
                // Restores the previous folder before rethrowing, so the view model does not keep
                // a half-changed value.
                DatabaseFolderViewModel.Folder = folder;
                throw;
            }
        }

        /// <summary>
        /// Assumes the client built for this repository implements ITfsCloudClient; the cast throws
        /// otherwise. The client is disposed after the message is shown.
        /// </summary>
        public void ClearWebAuthCache(Form owner)
        {
            using (var vcClient = VersionControlFactory.CreateClient(RepositoryInfo))
            {
                ((ITfsCloudClient)vcClient).ClearWebAuthCache();
                Shell.ServiceManager.Messages.ShowInformation(owner, VersionControlSR.TfsWebAuthCacheClearedMessage);
            }
        }

        private void SetServerUri(string newValue)
        {
            // Stores the raw text as the last server even when it does not parse.
            if (Cache.GetLastServer() != newValue)
            {
                Cache.SetLastServer(newValue);
            }

            // When the info already holds this URI the method stops here. The error texts are then
            // not cleared and no ServerUri change is raised.
            if (TfsRepositoryInfo.ServerUri != null && TfsRepositoryInfo.ServerUri.ToString() == newValue)
                return;
            // A failed parse leaves uri null, so an invalid string clears the stored ServerUri.
            Uri.TryCreate(newValue, UriKind.Absolute, out var uri);
            TfsRepositoryInfo.ServerUri = uri;
            if (needGenerateName)
            {
                NameViewModel.Name = repositoryPath.TranslatePath(DatabaseFolderViewModel.Folder, RepositoryPathType.OSPath);
            }

            // For a URL seen before, the first cached user is filled in and the password is
            // cleared.
            if (Cache.GetUrls().Contains(newValue))
            {
                AuthenticationViewModel.User = Cache.GetUsers().FirstOrDefault();
                AuthenticationViewModel.Password = null;
            }
            ServerUriErrorText = null;
            AuthenticationTypeErrorText = null;
            OnPropertyChanged("ServerUri");
        }

        private void SetDefaultServer()
        {
            // Reuses the cached last server if there is one, running it through SetServerUri so it
            // reaches the repository info. Otherwise it falls back to the built-in default
            // address.
            if (string.IsNullOrEmpty(ServerUri))
                ServerUri = "http://tfs:8080/defaultcollection";
            else
                SetServerUri(ServerUri);
        }

        private void OnDatabaseFolderViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Folder" && needGenerateName)
            {
                NameViewModel.Name = repositoryPath.TranslatePath(DatabaseFolderViewModel.Folder, RepositoryPathType.OSPath);
            }
        }
    }
}
