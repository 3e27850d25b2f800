/*
 * Wraps an SvnRepositoryInfo for a wizard form and exposes bindable server URI, name, credential
 * and remote folder data that write into the wrapped info. RepositoryInfo must be assigned before
 * ServerUri, Validate or browsing are used, because those read _repositoryInfo and _path, which
 * are set there. The server URI text is kept in RecentServerData and parsed into a Uri on the
 * info. Remote folder changes drive a suggested repository name while IsNameSuggestionActive
 * holds. Editing the name turns that suggestion off unless the name is empty or still matches. A
 * successful Create/Edit validation or connection test records the server and user as recent
 * items.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl.Forms
{
	class NewSvnRepositoryInfo : RepositoryInfoWrapper
    {
		private readonly NewSvnWizardForm _owner;
		private SvnRepositoryInfo _repositoryInfo;
        private string _serverUriErrorText;
		private RecentServerData _userServerData;
		private UserCredentialsData _user;
        private RepositoryNameData _directlyUserVerificationData;
        private RemoteFolderData _properties;
		private IVersionControlPath _path;
		
		public NewSvnRepositoryInfo(IIocContainer container, NewSvnWizardForm owner) : base(container)
		{
			_owner = owner;
			
			DirectoryData = new RepositoryNameData();
			UserData = new UserCredentialsData();
			Properties = new RemoteFolderData();
			_userServerData = new RecentServerData(ServiceProvider);
			
			// Folder changes feed the name suggestion, and Name changes decide whether the
			// suggestion stays active.
			Properties.PropertyChanged += OnPropertyChanged;
			DirectoryData.PropertyChanged += OnUserParametersPropertyChanged;
		}

		public override IRepositoryInfo RepositoryInfo
		{
			get { return _repositoryInfo; }
			set
			{
				// The soft cast turns a non-SVN info into null, so it is rejected by the exception
				// below rather than failing later.
				_repositoryInfo = value as SvnRepositoryInfo;
				if (_repositoryInfo == null)
				{
					throw new ArgumentException("repositoryInfo should implement SvnRepositoryInfo type");
				}
				
				_path = VersionControlFactory.CreatePath(_repositoryInfo, null);
				// The name and remote folder editors share the same info object, so their edits
				// land directly on it.
				this.DirectoryData.RepositoryInfo = this.Properties.RepositoryInfo = _repositoryInfo;
				this.UserData.SetAuthenticationInfo(_repositoryInfo.AuthenticationInfo);
				
				_userServerData.SetRepositoryInfo(_repositoryInfo);
				
				// A stored URI goes through SetServerPath, which fills in the name and user. With
				// no stored URI, InitializeServerUri supplies the stored recent path or a
				// placeholder.
				if (_repositoryInfo.ServerUri != null)
				{
					ServerUri = _repositoryInfo.ServerUri.ToString();
				}
				else
					InitializeServerUri();
			}
		}

        [Bindable(true)]
		public string ServerUri
        {
            get { return _userServerData.GetRepositoryPath(); }
            set { SetServerPath(value); }
        }

        [Bindable(true)]
		public string ServerUriErrorText
        {
			get { return _serverUriErrorText; }
			set
			{
				if (_serverUriErrorText == value)
					return;
				
				_serverUriErrorText = value;
                this.OnPropertyChanged("ServerUriErrorText");
				
			}
		}

        public RepositoryNameData DirectoryData
        {
            get { return _directlyUserVerificationData; }
			private set { _directlyUserVerificationData = value; }
        }

        public UserCredentialsData UserData
        {
            get { return _user; }
			private set { _user = value; }
        }

        public RemoteFolderData Properties
        {
            get { return _properties; }
            private set { _properties = value; }
        }

        public System.Collections.Generic.ICollection<string> AvailableUsers
		{
			get { return _userServerData.GetRecentUsers(); }
		}

		public System.Collections.Generic.ICollection<string> AvailableServerUris
		{
            get { return _userServerData.GetRecentRepositories(); }
        }

		void SetServerPath(string value)
        {
			if (_userServerData.GetRepositoryPath() == value && _repositoryInfo.ServerUri != null && _repositoryInfo.ServerUri.ToString() == value)
				return;
			
			_userServerData.SetRepositoryPath(value);
			Uri info = null;
			// If TryCreate fails, info stays null, so text that is not an absolute URI clears
			// ServerUri on the wrapped info.
			Uri.TryCreate(value, UriKind.Absolute, out info);
			_repositoryInfo.ServerUri = info;
			
			if (IsNameSuggestionActive)
				DirectoryData.Name = _path.TranslatePath(Properties.Folder, RepositoryPathType.Url);
			
			// A server already in the recent list prefills the user with the first recent user.
			if (_userServerData.GetRecentRepositories().Contains(value))
				UserData.User = _userServerData.GetRecentUsers().FirstOrDefault();
			
			ServerUriErrorText = null;
			OnPropertyChanged("ServerUri");
		}
		
		void InitializeServerUri()
        {
			if (string.IsNullOrEmpty(ServerUri))
				ServerUri = "https://svn.server.com/svn/MyRepository";
			else
				SetServerPath(ServerUri);
		}

		public override void TestConnectionAsync(params Action<bool>[] callbacks)
		{
			// Grows the array by one slot and puts the recent-items recorder last, after the
			// caller's callbacks.
			Array.Resize(ref callbacks, callbacks.Length + 1);
			callbacks[callbacks.Length - 1] = a => {
				if (a) 
					_userServerData.AddRecentItems(ServerUri, UserData.User, _repositoryInfo);
			};
			
			base.TestConnectionAsync(callbacks);
		}
		
		public override bool Validate(ValidationType validationType)
		{
			// Name validation runs first and the URL check always runs too, so both error texts
			// are refreshed in a single pass.
			var isValid = DirectoryData.Validate(validationType);
            Uri folder;
            if (!Uri.TryCreate(ServerUri, UriKind.Absolute, out folder))
            {
                ServerUriErrorText = SourceControlSR.ErrorNoValidUrlEntered;
            }
            else
			{
                ServerUriErrorText = null;
            }
            isValid &= string.IsNullOrEmpty(ServerUriErrorText);
            
			if (isValid)
			{
				if (validationType == ValidationType.Create || validationType == ValidationType.Edit)
				{
					_userServerData.AddRecentItems(ServerUri, UserData.User, _repositoryInfo);
				}
			}
			
			return isValid;
		}
		
		void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Folder" && IsNameSuggestionActive)
				DirectoryData.Name = _path.TranslatePath(Properties.Folder, RepositoryPathType.Url);
		}
		
		void OnUserParametersPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The suggestion stays on when the name is cleared or still equals the URL form of the
			// current folder. Any other typed name stops automatic renaming.
			if (e.PropertyName == "Name")
				IsNameSuggestionActive = string.IsNullOrEmpty(this.DirectoryData.Name) || this.DirectoryData.Name == this._path.TranslatePath(this.Properties.Folder, Devart.SytaTor.VersionControl.RepositoryPathType.Url);
		}
		
		public void BrowseRepositoryServerFolder()
		{
			// Browsing needs a valid URL to connect. Browse is not Create/Edit, so it does not
			// touch the recent items.
			if (!Validate(ValidationType.Browse))
				return;
			
			using (var browser = new DatabaseScriptsFolderForm(ServiceProvider, RepositoryInfo))
			{
	            if (browser.ShowDialog(_owner) != DialogResult.OK)
	                return;

				// The picked folder is translated with LocalOrUrl before it is stored. Through the
				// Folder change handler, this can update the suggested name.
				Properties.Folder = _path.TranslatePath(browser.SelectedFolder, Devart.SytaTor.VersionControl.RepositoryPathType.LocalOrUrl);
			}
		}
	}
}
