/*
 * Backs a dialog for editing a TFS repository entry. It exposes bindable properties for the server
 * URL, the authentication choice and the error texts, and keeps them in sync with a
 * TfsRepositoryInfo and an EditApplyModel that holds the typed URL and the server and user
 * history. RepositoryInfo must be assigned first, because its setter creates the path translator
 * and wires the sub-models that the setters and handlers use. Handlers on the name, folder and
 * authentication sub-models refresh the visibility flags and keep the repository name derived from
 * the folder until the user types a different one. Validate checks the name, the URL, the
 * authentication type against the host and the team project, and records history on success.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraEditors;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.Resources;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using System.ComponentModel;
using Devart.SytaTor.VersionControl.Validation;
using Devart.SytaTor.VersionControl.Controls;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Devart.SytaTor.VersionControl
{
    /// <summary>
    /// Provides functionality for TFS repository modification.
    /// </summary>
    internal class TfsRepositoryInfoForm : RepositoryInfoFormBase
    {
        /// <summary>
        /// True if TFS client dlls are installed; otherwise - false
        /// </summary>
        private bool? _isTfsInstalled = null;
        /// <summary>
        /// Null or empty means no URL error; Validate treats any other value as a failure.
        /// </summary>
        private string _serverUriErrorText;
        private string _authenticationTypeErrorText;
        /// <summary>
        /// Path translator for the current repository, created in the RepositoryInfo setter;
        /// SetServerUri and the folder and name handlers call it to derive the repository name.
        /// </summary>
        private IVersionControlPath _contollerPath;

        public TfsRepositoryInfoForm(IIocContainer container)
            : base(container)
        {
            NameProperties = new NameProperties();

            FolderProperties = new FolderProperties();
            FolderProperties.PropertyChanged += new PropertyChangedEventHandler(FolderProperties_PropertyChanged);

            TfsAuthenticationInfoProperties = new TfsAuthenticationInfoProperties();
            TfsAuthenticationInfoProperties.PropertyChanged += new PropertyChangedEventHandler(TfsAuthenticationInfoProperties_PropertyChanged);

            ApplyModel = new EditApplyModel(container);
            NameProperties.PropertyChanged += new PropertyChangedEventHandler(NameProperties_PropertyChanged);
        }

        /// <summary>
        /// Gets or sets repository information (source control type, url, folder, name, authentication information) selected by user in client application
        /// </summary>
        public override IRepositoryInfo RepositoryInfo
        {
            get
            {
                return TfsRepositoryInfo;
            }
            set
            {
                // The cast throws InvalidCastException for any other IRepositoryInfo type, so only
                // TFS entries can be assigned.
                TfsRepositoryInfo = (TfsRepositoryInfo)value;
                // Created before the URL is pushed below, because SetServerUri may translate the
                // folder with it.
                _contollerPath = VersionControlFactory.CreatePath(TfsRepositoryInfo);

                NameProperties.RepositoryInfo =
                FolderProperties.RepositoryInfo = TfsRepositoryInfo;
                TfsAuthenticationInfoProperties.TfsAuthenticationInfo = TfsRepositoryInfo.TfsAuthenticationInfo;

                ApplyModel.SetPropertiesFromInfo(TfsRepositoryInfo);
                // A stored URL goes through the ServerUri setter; without one, InitializeServerUri
                // falls back to the model's stored URL or a default.
                if (TfsRepositoryInfo.ServerUri != null)
                {
                    ServerUri = TfsRepositoryInfo.ServerUri.ToString();
                }
                else
                {
                    InitializeServerUri();
                }
            }
        }
        /// <summary>
        /// Server location with path where the source control database is located.
        /// </summary>
        [Bindable(true)]
        public string ServerUri
        {
            get
            {
                // The model, not TfsRepositoryInfo, holds the text as typed, so an unparsable URL
                // is still shown back to the user.
                return ApplyModel.GetServerUri();
            }
            set
            {
                SetServerUri(value);
                // ClearWebCacheEnabled is computed from ServerUri, so bound controls are told to
                // re-read it.
                OnPropertyChanged("ClearWebCacheEnabled");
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
                // Equal values return early, so no redundant change notification fires.
                if (string.Equals(_serverUriErrorText, value))
                    return;
                _serverUriErrorText = value;
                OnPropertyChanged("ServerUriErrorText");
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
        /// Error icon with text in case authentication type does not match server uri type.
        /// </summary>
        [Bindable(true)]
        public string AuthenticationTypeErrorText
        {
            get
            {
                return _authenticationTypeErrorText;
            }

            set
            {
                if (string.Equals(AuthenticationTypeErrorText, value))
                    return;
                _authenticationTypeErrorText = value;
                OnPropertyChanged("AuthenticationTypeErrorText");
            }
        }

        /// <summary>
        /// TFS authentication properties.
        /// </summary>
        public TfsAuthenticationInfoProperties TfsAuthenticationInfoProperties { get; private set; }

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

        /// <summary>
        /// Shows whether TFS client dlls are installed.
        /// </summary>
        [Bindable(true)]
        public bool IsTfsInstalled
        {
            get
            {
                // Checked once per form instance; later reads reuse the cached result.
                if (_isTfsInstalled == null)
                {
                    _isTfsInstalled = TfsClient.CheckAssemblies();
                }

                return (bool)_isTfsInstalled;
            }
        }

        /// <summary>
        /// Shows whether TFS client dlls are not installed.
        /// </summary>
        [Bindable(true)]
        public bool IsTfsNotInstalled
        {
            get
            {
                return !IsTfsInstalled;
            }
        }

        /// <summary>
        /// Indicates when to view Windows authentication-related information.
        /// </summary>
        [Bindable(true)]
        public bool WindowsUserVisible
        {
            get
            {
                return IsTfsInstalled && TfsAuthenticationInfoProperties.AuthenticationType == TfsAuthenticationType.Windows;
            }
        }

        /// <summary>
        /// Indicates when to view user name-related input controls.
        /// </summary>
        [Bindable(true)]
        public bool UserVisible
        {
            get
            {
                // The user and password fields share one rule: shown only for Basic and
                // Credentials.
                return IsTfsInstalled && (TfsAuthenticationInfoProperties.AuthenticationType == TfsAuthenticationType.Basic || TfsAuthenticationInfoProperties.AuthenticationType == TfsAuthenticationType.Credentials);
            }
        }

        /// <summary>
        /// Indicates when to view password-related input controls.
        /// </summary>
        [Bindable(true)]
        public bool PasswordVisible
        {
            get
            {
                return IsTfsInstalled && (TfsAuthenticationInfoProperties.AuthenticationType == TfsAuthenticationType.Basic || TfsAuthenticationInfoProperties.AuthenticationType == TfsAuthenticationType.Credentials);
            }
        }

        /// <summary>
        /// Indicates when to view encrypte password-to-config option.
        /// </summary>
        [Bindable(true)]
        public bool SavePasswordVisible
        {
            get
            {
                // Constant false, so the save-password option stays hidden for every
                // authentication type.
                return false;
            }
        }

        /// <summary>
        /// Indicates when to view personal access token.
        /// </summary>
        [Bindable(true)]
        public bool TokenVisible
        {
            get
            {
                // The token field appears for Interactive as well as Token.
                return IsTfsInstalled && ((TfsAuthenticationInfoProperties.AuthenticationType == TfsAuthenticationType.Token) || (TfsAuthenticationInfoProperties.AuthenticationType == TfsAuthenticationType.Interactive));
            }
        }

        /// <summary>
        /// Indicates when to ClearWebCache.
        /// </summary>
        [Bindable(true)]
        public bool ClearWebCacheVisible
        {
            // Only CloudWeb shows the cache-clearing control, and only when the client assemblies
            // are present.
            get { return IsTfsInstalled && TfsAuthenticationInfoProperties.AuthenticationType == TfsAuthenticationType.CloudWeb; }
        }

        /// <summary>
        /// Indicates if 'Clear Web Cache' is available.
        /// </summary>
        [Bindable(true)]
        public bool ClearWebCacheEnabled
        {
            // Only blankness is checked: any non-blank text, parsable or not, enables the action.
            get { return !string.IsNullOrWhiteSpace(ServerUri); }
        }

        private TfsRepositoryInfo TfsRepositoryInfo { get; set; }

        private EditApplyModel ApplyModel { get; set; }

        /// <summary>
        /// Test connection for currently specified server uri and authentication info.
        /// </summary>
        /// <param name="callbacks">Actions to perform after testing connection.</param>
        public override void TestConnectionAsync(params Action<bool>[] callbacks)
        {
            // Array.Resize allocates a new array, so an array passed by the caller is not
            // modified; the extra last slot gets the history callback.
            Array.Resize(ref callbacks, callbacks.Length + 1);
            callbacks[callbacks.Length - 1] = (result) =>
            {
                if (result)
                {
                    // History is recorded only when the connection test reports success.
                    ApplyModel.SetServerUserHistory(ServerUri, TfsAuthenticationInfoProperties.User, TfsRepositoryInfo);
                }
            };

            base.TestConnectionAsync(callbacks);
        }

        /// <summary>
        /// Runs the checks in sequence and ANDs them into result. The authentication-type and
        /// team-project checks, which need a parsed URL, run only while result is still true.
        /// </summary>
        public override bool Validate(ValidationType validationType)
        {
            bool result =
            NameProperties.Validate(validationType);

            Uri uri;
            // The URL error is set or cleared on every call, so a corrected URL removes a stale
            // message.
            if (Uri.TryCreate(ServerUri, UriKind.Absolute, out uri))
            {
                ServerUriErrorText = null;
            }
            else
            {
                ServerUriErrorText = SourceControlSR.ErrorNoValidUrlEntered;
            }

            result &= string.IsNullOrEmpty(ServerUriErrorText);

            //authentication type
            if (result)
            {
                AuthenticationTypeErrorText = (uri.AbsoluteUri.Contains(".visualstudio.com/") || uri.AbsoluteUri.Contains("dev.azure.com/"))
                                              ^ (TfsAuthenticationInfoProperties.AuthenticationType == TfsAuthenticationType.Basic
                                                 || TfsAuthenticationInfoProperties.AuthenticationType == TfsAuthenticationType.Windows
                                                 || TfsAuthenticationInfoProperties.AuthenticationType == TfsAuthenticationType.Interactive)
                                              ? null
                                              : VersionControlSR.InvalidTfsAuthenticationType;
                result &= string.IsNullOrEmpty(AuthenticationTypeErrorText);
            }
            // Runs whatever the result, converting RemoteFolder to the client path form before
            // history is stored or the folder is checked.
            TfsRepositoryInfo.RemoteFolder = _contollerPath.TranslatePath(TfsRepositoryInfo.RemoteFolder, RepositoryPathType.Client);

            if (result && (validationType == ValidationType.Create || validationType == ValidationType.Edit))
            {
                // Only Create and Edit record the server and user in history; Browse and the other
                // types leave it unchanged.
                ApplyModel.SetServerUserHistory(ServerUri, TfsAuthenticationInfoProperties.User, TfsRepositoryInfo);
            }

            if (result && validationType != ValidationType.Browse)
            {
                // A separate path helper is built from fresh TFS info that carries only the server
                // URL and credentials, with an empty folder, and is used to split the chosen
                // folder.
                var ctrlPath = VersionControlFactory.CreatePath(
                    VersionControlFactory.CreateRepositoryInfo(VersionControlType.Tfs, Convert.ToString(TfsRepositoryInfo.ServerUri),
                        string.Empty, TfsRepositoryInfo.TfsAuthenticationInfo.User, TfsRepositoryInfo.TfsAuthenticationInfo.Password));

                var dirs = ctrlPath.SplitPath(FolderProperties.Folder);
                // The first path segment is taken as the team project; with no segments an empty
                // string is translated, and the result fills the error message.
                var teamProject = ctrlPath.TranslatePath(dirs.Count == 0 ? string.Empty : dirs[0], RepositoryPathType.Client);

                // An empty split sets the team-project error; any non-empty split clears it.
                FolderProperties.FolderErrorText = dirs.Count == 0 
                    ? string.Format(CultureInfo.CurrentCulture, VersionControlSR.TeamProjectDoesNotExists, teamProject)
                    : null;
                result &= string.IsNullOrEmpty(this.FolderProperties.FolderErrorText);
            }
            return result;
        }

        /// <summary>
        /// Browses TFS database.
        /// </summary>
        public void Browse()
        {
            // Browse validation skips history recording and the team-project check, so no folder
            // has to be chosen yet.
            if (!Validate(ValidationType.Browse))
            {
                return;
            }

            // The current folder is kept so it can be restored on cancel or when the dialog
            // throws.
            var oldFolder = FolderProperties.Folder;
            RepositoryInfo.RemoteFolder = string.Empty;

            try
            {
                using (var browseSourceControlInDatabase = new DatabaseScriptsFolderForm(container, RepositoryInfo))
                {
                    // OK takes the folder chosen in the dialog; any other result restores the old
                    // one.
                    FolderProperties.Folder = browseSourceControlInDatabase.ShowDialog() == DialogResult.OK ? browseSourceControlInDatabase.SelectedFolder : oldFolder;
                }
            }
            catch
            {
                FolderProperties.Folder = oldFolder;
                // Restores the folder first, then rethrows the original exception.
                throw;
            }   
        }

        public void ClearWebCacheAsync()
        {
            // The client is disposed after the call; the cast throws InvalidCastException if the
            // factory returns a client that is not an ITfsCloudClient.
            using (var client = VersionControlFactory.CreateClient(this.RepositoryInfo))
            {
                ((ITfsCloudClient)client).ClearWebAuthCache();
            }
        }

        /// <summary>
        /// Accepts value of ServerUri, sets it to TFS info and stores it.
        /// </summary>
        /// <param name="newValue">Server Uri as string.</param>
        private void SetServerUri(string newValue)
        {
            // The raw text is stored in the model even when it does not parse, so the field keeps
            // what the user typed.
            if (ApplyModel.GetServerUri() != newValue)
            {
                ApplyModel.SetServerUri(newValue);
            }
            // Returning here when the parsed URL already matches leaves the user, password and
            // error texts untouched, so re-assigning the same URL has no further effect.
            if (TfsRepositoryInfo.ServerUri != null && TfsRepositoryInfo.ServerUri.ToString() == newValue)
            {
                return;
            }
            Uri uri = null;
            // TryCreate yields null for text that is not an absolute URL, so an invalid entry
            // clears ServerUri on the info.
            Uri.TryCreate(newValue, UriKind.Absolute, out uri);
            TfsRepositoryInfo.ServerUri = uri;
            // The name is re-derived from the folder only while the user has not typed a custom
            // name.
            if (_isNameNotCustomized)
            {
                NameProperties.Name = _contollerPath.TranslatePath(FolderProperties.Folder, RepositoryPathType.WebAccess);
            }

            //Display user existing for specified server.
            if (ApplyModel.GetServerUriHistory().Contains(newValue))
            {
                // For a server already in history, the user field takes the first stored user name
                // and the password is cleared; an empty user history leaves the user null.
                TfsAuthenticationInfoProperties.User = ApplyModel.GetUsersHistory().FirstOrDefault();
                TfsAuthenticationInfoProperties.Password = null;
            }
            // Both error texts are cleared, so messages about the previous URL do not remain until
            // the next Validate.
            ServerUriErrorText = null;
            AuthenticationTypeErrorText = null;
            OnPropertyChanged("ServerUri");
        }
        /// <summary>
        /// Initializes ServerUri with a default server url if there is no stored one.
        /// </summary>
        private void InitializeServerUri()
        {
            // Empty means neither the info nor the model had a URL; the default goes through the
            // ServerUri setter, which runs SetServerUri.
            if (string.IsNullOrEmpty(ServerUri))
            {
                ServerUri = "http://tfs:8080/defaultcollection";
                return;
            }

            // Pushes the model's stored URL into the info, setting its ServerUri and applying the
            // name and user updates.
            SetServerUri(ServerUri);
        }

        /// <summary>
        /// Handles changed properties on TfsAuthenticationInfoProperties.
        /// </summary>
        /// <param name="sender">Object that has been changed.</param>
        /// <param name="e">Info about property changed.</param>
        private void TfsAuthenticationInfoProperties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new authentication type clears the mismatch error and refreshes all the visibility
            // flags that depend on the type.
            if (e.PropertyName == "AuthenticationType")
            {
                AuthenticationTypeErrorText = null;
                OnPropertyChanged("WindowsUserVisible");
                OnPropertyChanged("UserVisible");
                OnPropertyChanged("PasswordVisible");
                OnPropertyChanged("SavePasswordVisible");
                OnPropertyChanged("TokenVisible");
                OnPropertyChanged("ClearWebCacheVisible");
            }
        }

        private void FolderProperties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Keeps the name equal to the folder in web-access form until the user customizes it.
            if (e.PropertyName == "Folder" && _isNameNotCustomized)
            {
                NameProperties.Name = _contollerPath.TranslatePath(this.FolderProperties.Folder, RepositoryPathType.WebAccess);
            }
        }

        private void NameProperties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                // The flag turns false once the name differs from the derived one, and true again
                // when the name is cleared or typed to match it. SetServerUri and the folder
                // handler check it before overwriting the name.
                _isNameNotCustomized = string.IsNullOrEmpty(NameProperties.Name) || NameProperties.Name == _contollerPath.TranslatePath(this.FolderProperties.Folder, RepositoryPathType.WebAccess);
            }
        }
    }
}
