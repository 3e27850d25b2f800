/*
 * Backs the Git connection editor by holding a GitRepositoryInfo and keeping it in step with child
 * view models for the repository name, SSH and HTTP authentication, and remembered connection
 * settings. Setting RepositoryInfo pushes the info into those children, picks local or remote mode
 * from whether a server URI is present, and rebuilds the GitClient. The client fills a separate
 * defaultInfo that serves as the fallback for user name, mail and branch. Switching between a
 * local folder and a server URI clears the other side, and the repository name follows the new
 * source while the user has not renamed it. Validation and successful connection tests record the
 * server and HTTP user as a known connection.
 */
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Shell.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using ConnectionTesting;
using Devart.SytaTor.VersionControl.ViewModels;
using AuthenticationOptions = Devart.SytaTor.VersionControl.SshInfoViewModel;
using ServerModels;
using HttpAuthenticationViewModel = P2c4.HttpAuthenticationViewModel;
using VersionControl.Git.Ui;

namespace GitConnection
{
    internal class GitConnectionViewModel : ConnectionViewModelBase
    {
        private RepositoryEditorGit editor;
        /// <summary>
        /// The info being edited; the RepositoryInfo setter replaces it and shares it with every
        /// child view model.
        /// </summary>
        private GitRepositoryInfo repositoryInfo;
        /// <summary>
        /// Filled by GitClient.GetAvailableInfo in UpdateClient; the UserName, Mail, Branch and
        /// ServerUri getters fall back to it.
        /// </summary>
        private GitRepositoryInfo defaultInfo;

        private GitClient client;

        /// <summary>
        /// Cached remote branch names; null means they must be reloaded on the next
        /// GetRemoteBranches call.
        /// </summary>
        private IList<string> availableHeads;
        /// <summary>
        /// Derived from ServerUri by GitClient.ExtractSecurityProtocol and drives SshVisible,
        /// SslVisible, IsInsecure and SecurityCaption.
        /// </summary>
        private GitSecurityType security;

        private bool isUsingLocalRepository;
        private string userNameErrorText;
        private string mailErrorText;

        private RepositoryNameViewModel nameViewModel;
        private AuthenticationOptions sshViewModel;
        private ConnectionSettings connectionSettings;

        public GitConnectionViewModel(IIocContainer container, RepositoryEditorGit editor)
            : base(container)
        {
            this.editor = editor;
            // The child view models and defaultInfo are created before RepositoryInfo is assigned,
            // because its setter writes into all of them and UpdateClient passes defaultInfo to
            // the client.
            SetSettings(new RepositoryNameViewModel());
            HttpViewModel = new HttpAuthenticationViewModel();
            SetSshViewModel(new AuthenticationOptions());
            SetConnectionSettings(new ConnectionSettings(container));
            SetRemoteBranches(new List<string>());
            defaultInfo = new GitRepositoryInfo();
            // The editor binds its controls before the dialog hands in the info: until then they show an empty one.
            RepositoryInfo = new GitRepositoryInfo();
        }

        public override IRepositoryInfo RepositoryInfo
        {
            get { return repositoryInfo; }
            set
            {
                // Any value that is not a GitRepositoryInfo makes this cast throw.
                repositoryInfo = (GitRepositoryInfo)value;
                GetSettings().RepositoryInfo = repositoryInfo;
                GetSshViewModel().SshInfo = repositoryInfo.SshInfo;
                HttpViewModel.SetAuthenticationInfo(repositoryInfo.HttpInfo);
                HttpViewModel.PropertyChanged += HttpViewModel_PropertyChanged;
                GetConnectionSettings().SetInfo(repositoryInfo);

                // A stored URI is routed through the ServerUri setter so the name, security and
                // branch follow it; an info with neither URI nor local folder gets the defaults.
                if (repositoryInfo.ServerUri != null)
                    ServerUri = repositoryInfo.ServerUri;
                else if (((RepositoryInfoBase)repositoryInfo).LocalFolder == null)
                    SetDefaultValue();

                // Remote mode is chosen only when the info has a non-empty server URI; otherwise
                // the editor starts in local-folder mode.
                IsUsingLocalRepository = string.IsNullOrEmpty(repositoryInfo.ServerUri);
                UpdateClient();
                
            }
        }

        [Bindable(true)]
        public string ServerUri
        {
            get
            {
                // In local mode the URI shown is the one the client reported into defaultInfo, not
                // the remembered connection settings.
                return isUsingLocalRepository ? defaultInfo.ServerUri : GetConnectionSettings().GetServerUri();

            }
            set
            {
                OnServerUriTextPropertyChanged(value);

            }
        }

        public string LocalFolder
        {
            get { return ((RepositoryInfoBase)repositoryInfo).LocalFolder; }
            set
            {
                // The name follows the folder while it is empty or still equal to the old folder,
                // read through the getter before the new value is stored.
                if (((RepositoryInfoBase)repositoryInfo).LocalFolder != value)
                {
                    if (string.IsNullOrEmpty(GetSettings().Name) || GetSettings().Name == LocalFolder)
                        GetSettings().Name = value;
                    ((RepositoryInfoBase)repositoryInfo).LocalFolder = value;
                    // Path.Combine throws on a null value, so a null folder is skipped. The client
                    // is reset only when the folder already holds a Git repository.
                    if (value != null && Directory.Exists(Path.Combine(value, ".git")))
                        client.Reset();
                    OnPropertyChanged(() => LocalFolder);
                    // The client is rebuilt after the folder change so defaultInfo and the
                    // security state match the new folder.
                    UpdateClient();

                }
            }
        }

        [Bindable(true)]
        public string UserName
        {
            // A null user name on the info falls back to the value the client found, so the field
            // can show an existing identity.
            get { return repositoryInfo.UserName ?? defaultInfo.UserName; }
            set
            {
                if (repositoryInfo.UserName != value)
                {
                    repositoryInfo.UserName = value;
                    // Any earlier validation error is cleared as soon as the user edits the name.
                    UserNameErrorText = null;
                    OnPropertyChanged(() => UserName);
                    if (!string.IsNullOrWhiteSpace(UserName))
                        UserNameErrorText = null;
                }
            }
        }

        [Bindable(true)]
        public string UserNameErrorText
        {
            get { return userNameErrorText; }
            set
            {
                if (userNameErrorText != value)
                {
                    userNameErrorText = value;
                    OnPropertyChanged(() => UserNameErrorText);
                }
            }
        }

        [Bindable(true)]
        public string Mail
        {
            // Like UserName, a null mail falls back to the client-provided value in defaultInfo.
            get { return repositoryInfo.Mail ?? defaultInfo.Mail; }
            set
            {
                if (repositoryInfo.Mail != value)
                {
                    repositoryInfo.Mail = value;
                    // Editing the mail clears the error set by Validate.
                    MailErrorText = null;
                    OnPropertyChanged(() => Mail);
                    if (!string.IsNullOrWhiteSpace(value))
                        MailErrorText = null;
                }
            }
        }

        [Bindable(true)]
        public string MailErrorText
        {
            get { return mailErrorText; }
            set
            {
                if (mailErrorText != value)
                {
                    mailErrorText = value;
                    OnPropertyChanged(() => MailErrorText);
                }
            }
        }

        public RepositoryNameViewModel GetSettings()
        {
            return nameViewModel;
        }

        private void SetSettings(RepositoryNameViewModel value)
        {
            nameViewModel = value;
        }

        public HttpAuthenticationViewModel HttpViewModel { get; private set; }

        public AuthenticationOptions GetSshViewModel()
        {
            return sshViewModel;
        }

        private void SetSshViewModel(AuthenticationOptions value)
        {
            sshViewModel = value;
        }

        [Bindable(true)]
        public bool IsUsingLocalRepository
        {
            get { return isUsingLocalRepository; }
            set
            {
                if (isUsingLocalRepository != value)
                {
                    // Evaluated before the flag flips, so the comparison uses the source of the
                    // mode being left; for example, leaving local mode with Name equal to
                    // LocalFolder allows the name to become the server URI.
                    bool canChangeName = string.IsNullOrEmpty(GetSettings().Name) ||
                        GetSettings().Name == (isUsingLocalRepository ? LocalFolder : ServerUri);
                    isUsingLocalRepository = value;
                    OnPropertyChanged(() => IsUsingLocalRepository);
                    OnPropertyChanged(() => IsNotUsingLocalRepository);
                    OnPropertyChanged(() => IsEdLocalEnabled);
                    // Notifications go out and the client is rebuilt before the info is cleared
                    // below.
                    UpdateClient();
                    if (isUsingLocalRepository == true)
                    {
                        // Local mode drops the server URI from the info and clears the branch.
                        repositoryInfo.ServerUri = null;
                        if (canChangeName)
                            GetSettings().Name = LocalFolder;

                        OnPropertyChanged(() => LocalFolder);
                        Branch = null;
                    }
                    else
                    {
                        // Remote mode re-applies the current URI so settings, name and security
                        // update, then drops the local folder.
                        OnServerUriTextPropertyChanged(ServerUri);
                        ((RepositoryInfoBase)repositoryInfo).LocalFolder = null;
                        if (canChangeName)
                            GetSettings().Name = ServerUri;
                    }

                }
            }
        }

        [Bindable(true)]
        public bool IsNotUsingLocalRepository
        {
            get { return !isUsingLocalRepository; }
        }

        [Bindable(true)]
        public bool IsEdLocalEnabled
        {
            get { return isUsingLocalRepository; }
        }

        [Bindable(true)]
        public string Branch
        {
            // In local mode the branch comes from the client-provided defaultInfo; the setter
            // still writes to the edited info.
            get { return isUsingLocalRepository ? defaultInfo.Branch : repositoryInfo.Branch; }
            set
            {
                if (repositoryInfo.Branch != value)
                {
                    repositoryInfo.Branch = value;
                    OnPropertyChanged(() => Branch);
                }
            }
        }

        [Bindable(true)]
        public bool SshVisible
        {
            get { return security == GitSecurityType.Ssh; }
        }

        [Bindable(true)]
        public bool SslVisible
        {
            get { return security == GitSecurityType.Https; }
        }

        [Bindable(true)]
        public bool IsInsecure
        {
            // True when the URI resolves to neither SSH nor HTTPS.
            get { return !SshVisible && !SslVisible; }
        }

        public string SecurityCaption
        {
            get
            {
                // The caption is the localized label plus the protocol, for example the label
                // followed by "SSH" for an SSH URI.
                string Label = VersionControlSR.SecuritySettingsLabel;
                switch (security)
                {
                    case GitSecurityType.Ssh:
                        return Label + "SSH";
                    case GitSecurityType.Https:
                        return Label + "HTTP";
                    default:
                        return Label + VersionControlSR.SecurityNone;
                }
            }
        }

        [Bindable(true)]
        public object ClientCertificate
        {
            // The HTTP view model stores only a thumbprint string; the getter resolves it back to
            // a certificate object, and an empty thumbprint gives null.
            get
            {
                if (!string.IsNullOrEmpty(HttpViewModel.ClientCertificate))
                {
                    return VersionControlUtils.RetrieveCertificate(HttpViewModel.ClientCertificate, null);
                }
                return null;
            }
            set
            {
                X509Certificate2 cert = value as X509Certificate2;
                // Comparing thumbprints skips a redundant write and change notification when the
                // same certificate is selected again.
                if (HttpViewModel.ClientCertificate == (cert != null ? cert.Thumbprint : null))
                    return;
                // Clearing the selection stores an empty string, which the getter maps to null.
                HttpViewModel.ClientCertificate = cert == null ? "" : cert.Thumbprint;
                OnPropertyChanged(() => ClientCertificate);
            }
        }

        /// <summary>
        /// Builds the combo items for ClientCertificate; each item's value is the X509Certificate2
        /// itself, which is what the setter expects.
        /// </summary>
        public IList<ImageComboBoxItem> GetCertificateItems()
        {
            List<ImageComboBoxItem> list = new List<ImageComboBoxItem>();
            // The first, empty item lets the user choose no certificate.
            list.Add(new ImageComboBoxItem("", ""));
            foreach (StoreLocation storeLocation in new StoreLocation[2] { StoreLocation.CurrentUser, StoreLocation.LocalMachine })
            {
                X509Store certStore = new X509Store(StoreName.My, storeLocation);
                certStore.Open(OpenFlags.OpenExistingOnly);
                // Only certificates from the personal store that match the given application
                // policy and are valid (last argument true) are listed.
                foreach (var certificate in certStore.Certificates.Find(X509FindType.FindByApplicationPolicy, (object)"1.3.6.1.5.5.7.3.2", true))
                    list.Add(new ImageComboBoxItem(VersionControlUtils.GetCertificateString(certificate), certificate));
                certStore.Close();
            }
            return list;
        }

        /// <summary>
        /// Loads lazily: a null cache triggers a reload, and if there is still no list, for example
        /// when ServerUri is empty, a single "master" entry is returned.
        /// </summary>
        public IList<string> GetRemoteBranches()
        {
            if (availableHeads == null)
                LoadRemoteBranches();
            // The constructor stores an empty list, so until the URI changes an empty list is
            // returned and no load happens.
            return availableHeads ?? new string[] { "master" };
        }

        public void SetRemoteBranches(IList<string> value)
        {
            availableHeads = value;
        }

        public ICollection<string> GetKnownUsers()
        {
            return GetConnectionSettings().GetKnownUsers();
        }

        public ICollection<string> GetKnownServers()
        {
            return GetConnectionSettings().GetKnownServers();
        }

        private ConnectionSettings GetConnectionSettings()
        {
            return connectionSettings;
        }

        private void SetConnectionSettings(ConnectionSettings value)
        {
            connectionSettings = value;
        }



        public override void TestConnectionAsync(params Action<bool>[] callbacks)
        {
            // Array.Resize assigns a new, longer array to the parameter, so the caller's array is
            // left unchanged while OnConnectingFinished runs last.
            Array.Resize(ref callbacks, callbacks.Length + 1);
            callbacks[callbacks.Length - 1] = OnConnectingFinished;
            base.TestConnectionAsync(callbacks);
        }

        public override bool Validate(ValidationType action)
        {
            // Name validation runs for every action; the identity and target checks below run only
            // for Create and TestConnection.
            bool result = GetSettings().ValidateConnection(action);
            if ((action == ValidationType.Create || action == ValidationType.TestConnection))
            {
                UserNameErrorText = string.IsNullOrWhiteSpace(UserName) ? SourceControlSR.UserNameEmpty : null;
                MailErrorText = string.IsNullOrWhiteSpace(Mail) ? SourceControlSR.MailMustNotBeEmpty : null;

                // Both error texts are set before the result is combined, so the two errors show
                // together.
                result &= UserNameErrorText == null && MailErrorText == null;
                if (result)
                {
                    // The target is checked only when name and identity passed; a missing folder
                    // or URI is reported through ServiceManager.
                    if (IsUsingLocalRepository)
                        result &= !string.IsNullOrWhiteSpace(LocalFolder);
                    else
                        result &= !string.IsNullOrWhiteSpace(ServerUri);
                    if (!result)
                        ServiceManager.HandleException(this, new MessageException(SourceControlSR.GitNothingToConnectTo));

                }
            };
            if (result)
            {
                // A successful Create or Edit with a URI remembers it with the HTTP user; in local
                // mode ServerUri comes from defaultInfo.
                if (action == ValidationType.Create || action == ValidationType.Edit)
                {
                    if (!string.IsNullOrEmpty(ServerUri))
                        GetConnectionSettings().AddToKnownConnections(ServerUri, repositoryInfo.HttpInfo.User, repositoryInfo);
                }

            }
            return result;
        }

        private void UpdateClient()
        {
            // A client bound to a different info is dropped, and is disconnected first only when
            // its state is Unknown.
            if (client != null && client.RepositoryInfo != repositoryInfo)
            {
                if (client.State == ClientState.Unknown)
                    client.Disconnect();
                client = null;
            }
            if (client == null)
                client = new GitClient(repositoryInfo);

            // Refreshes defaultInfo, which is why the notifications below re-read UserName, Mail
            // and Branch.
            client.GetAvailableInfo(defaultInfo);

            security = GitClient.ExtractSecurityProtocol(ServerUri); OnPropertyChanged(() => UserName);
            OnPropertyChanged(() => Mail);
            OnPropertyChanged(() => Branch);
            OnPropertyChanged(() => SshVisible);
            OnPropertyChanged(() => SslVisible);

        }

        public void LoadRemoteBranches()
        {
            // Without a URI the cache stays as it was, and GetRemoteBranches falls back to
            // "master" if it is null.
            if (!string.IsNullOrEmpty(ServerUri))
                SetRemoteBranches(client.GetRemoteHeads());
        }

        private void SetDefaultValue()
        {
            // Applied only when the info has neither URI nor folder: an empty URI gets a
            // placeholder path, otherwise the current one is re-applied.
            if (string.IsNullOrEmpty(ServerUri))
                ServerUri = "\\\\gitserver.example\\\\Git\\REPO";
            else
                OnServerUriTextPropertyChanged(ServerUri);
            if (string.IsNullOrEmpty(Branch))
                Branch = "master";
        }

        private void OnServerUriTextPropertyChanged(string value)
        {
            // Nothing changes when both the remembered settings and the info already hold this
            // URI.
            if (GetConnectionSettings().GetServerUri() == value && repositoryInfo.ServerUri == value)
                return;
            // The name follows the URI while it is empty or still equal to the previous URI; for
            // example, editing the URI from one address to another renames an untouched name to
            // the new address.
            bool canChangeName = string.IsNullOrEmpty(GetSettings().Name) ||
                GetSettings().Name == GetConnectionSettings().GetServerUri();
            if (canChangeName)
                GetSettings().Name = value;
            GetConnectionSettings().SetServerUri(repositoryInfo.ServerUri = value);
            // For a known server the HTTP user is pre-filled with the first remembered user.
            if (GetConnectionSettings().GetKnownServers().Contains(value))
                HttpViewModel.User = GetConnectionSettings().GetKnownUsers().FirstOrDefault();
            OnPropertyChanged(() => ServerUri);
            // The new URI invalidates the cached branches, and the branch resets to "master".
            availableHeads = null;
            security = GitClient.ExtractSecurityProtocol(ServerUri);
            Branch = "master";

            OnPropertyChanged(() => SshVisible);
            OnPropertyChanged(() => SslVisible);
            OnPropertyChanged(() => IsInsecure);
            OnPropertyChanged(() => SecurityCaption);
        }

        private void HttpViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Relays a thumbprint change from the HTTP view model as a change of ClientCertificate
            // so bound editors refresh.
            if (e.PropertyName == BindingHelper.Name<string>(() => HttpViewModel.ClientCertificate))
                OnPropertyChanged(() => ClientCertificate);
        }

        private void OnConnectingFinished(bool finished)
        {
            // Only a successful test with both an HTTP user and a server URI is remembered as a
            // known connection.
            if (finished && !string.IsNullOrEmpty(repositoryInfo.HttpInfo.User) && !string.IsNullOrEmpty(repositoryInfo.ServerUri))
                 GetConnectionSettings().AddToKnownConnections(ServerUri, repositoryInfo.HttpInfo.User, repositoryInfo);
        }


    }
}
