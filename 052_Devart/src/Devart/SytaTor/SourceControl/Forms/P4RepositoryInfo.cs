/*
 * Wraps a PerforceRepositoryInfo for a settings form and exposes bindable server, user, workspace
 * and view-mapping properties that write straight into the wrapped info. RepositoryInfo must be
 * set first, since nearly every member reads _repositoryInfo or _path. Choosing a workspace
 * connects to the server through FindWorkspace, fills AvailableMappings and copies the workspace's
 * folders. Choosing a mapping connects again under that mapping to refresh LocalFolder, Depot and
 * RemoteFolder. Validate checks the name, server and user, and for Create, Edit and TestConnection
 * also the workspace. It sets the matching error texts and records the recent server and user on a
 * successful Create or Edit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl.Forms
{
	class P4RepositoryInfo : RepositoryInfoWrapper
	{
        private string _availableServerErrorText;
        private string _wpSetErrorText;
		private PerforceRepositoryInfo _repositoryInfo;
        private IVersionControlPath _path;
        private bool _isMappingSet;
		
		/// <summary>
		/// A BindingList, so bound controls see the Clear and AddRange done by FindWorkspace and
		/// the single stored mapping added by the RepositoryInfo setter.
		/// </summary>
		private readonly BindingList<PerforceViewMapping> _availableMappings = new BindingList<PerforceViewMapping>();
		private RepositoryNameData _name;
		private RecentServerData _userServerData;
		private UserCredentialsData _user;
		
		public P4RepositoryInfo(IIocContainer container) : base(container)
		{
			Name = new RepositoryNameData();
			UserData = new UserCredentialsData();
			UserServerData = new RecentServerData(ServiceProvider);
			
			Name.PropertyChanged += OnUserParametersPropertyChanged;
		}

		public override IRepositoryInfo RepositoryInfo
		{
			get { return _repositoryInfo; }
			set
			{
				// A hard cast, so an info of another type throws InvalidCastException here.
				_repositoryInfo = (PerforceRepositoryInfo)value;
				_path = VersionControlFactory.CreatePath(_repositoryInfo, null);

				Name.RepositoryInfo = RepositoryInfo;

				UserData.SetAuthenticationInfo(_repositoryInfo.AuthenticationInfo);

				UserServerData.SetRepositoryInfo(_repositoryInfo);
				// While this is false, SelectedMapping reports 0 if a stored mapping exists and -1
				// otherwise, without searching the list.
				IsMappingSet = false;

				if (!string.IsNullOrEmpty(_repositoryInfo.Mapping))
					AvailableMappings.Add(PerforceWorkspaceHelper.RestoreMapping(_repositoryInfo.Mapping));

				if (!string.IsNullOrEmpty(_repositoryInfo.ServerUri))
					ServerUri = _repositoryInfo.ServerUri;
				else
					InitializeServerUri();
			}
		}

        /// <summary>
        /// True only after FindWorkspace has loaded the workspace's mappings from the server.
        /// </summary>
        public bool IsMappingSet
        {
            get { return _isMappingSet; }
            private set { _isMappingSet = value; }
        }

        [Bindable(true)]
        public string ServerUri
        {
            get { return UserServerData.GetRepositoryPath(); }
            set { SetServerPath(value); }
        }

        [Bindable(true)]
		public string ServerUriErrorText
        {
			get { return _availableServerErrorText; }
			set
			{
				if (string.Equals(_availableServerErrorText, value))
					return;
				
				_availableServerErrorText = value;
                this.OnPropertyChanged("ServerUriErrorText");
			}
		}

		public RepositoryNameData Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        public UserCredentialsData UserData
        {
            get { return _user; }
            private set { _user = value; }
        }

        [Bindable(true)]
        public string Workspace
        {
            get { return _repositoryInfo.Workspace; }
            set
            {
                // Returning on an unchanged value also avoids a server round trip below.
                if (_repositoryInfo.Workspace == value)
					return;
                
                _repositoryInfo.Workspace = value;

                if (IsNameSuggestionActive && IsNameSuggested())
                    Name.Name = _path.TranslatePath(value, RepositoryPathType.Url);

                // Reset before reloading, so SelectedMapping uses its fallback until FindWorkspace
                // succeeds.
                IsMappingSet = false;

				// The Connect validation does not require a workspace. Connection errors thrown by
				// FindWorkspace propagate out of this setter.
				if (Validate(ValidationType.Connect))
				{
					var selected = FindWorkspace();
					_repositoryInfo.LocalFolder = selected.LocalFolder;
					_repositoryInfo.Depot = selected.Depot;
					_repositoryInfo.RemoteFolder = selected.RemoteFolder;
				    // Picks the first mapping of the newly loaded list, if any; the setter returns early
				    // if that index already matches.
				    if (AvailableMappings.Count > 0)
				        SelectedMapping = 0;
				}

				WorkspaceSetErrorText = null;
                OnPropertyChanged("Workspace");
			}
		}


        [Bindable(true)]
		public string WorkspaceSetErrorText
		{
			get { return _wpSetErrorText; }
			set
			{
				if (_wpSetErrorText == value)
					return;
				
				_wpSetErrorText = value;
                this.OnPropertyChanged("WorkspaceSetErrorText");
			}
		}

        [Bindable(true)]
		public object EditValue
		{
			get
			{
				var index = SelectedMapping;
				// With no selection, bound editors get an empty string instead of a mapping
				// object.
				return index >= 0 ? _availableMappings[index] : (object) string.Empty;
			}
			set
			{
				// Matches by Equals. A value that is not in the list leaves the selection
				// unchanged.
				for (var i = 0; i < _availableMappings.Count; ++i)
				{
					if (!_availableMappings[i].Equals(value))
						continue;
					
					SelectedMapping = i;
					return;
				}
			}
		}
		
		[Bindable(true)]
		public int SelectedMapping
		{
			get
			{
				// Example: an info loaded with a stored mapping gives 0, the entry added by the
				// RepositoryInfo setter. An info without one gives -1.
				if (!IsMappingSet)
				{
					return !string.IsNullOrEmpty(_repositoryInfo.Mapping) ? 0 : -1;	
				}
				
				for (var i = 0; i < _availableMappings.Count; ++i)
				{
					// Compares each PerforceViewMapping against the stored mapping string through
					// its Equals.
					if (!_availableMappings[i].Equals(_repositoryInfo.Mapping))
						continue;

					return i;
				}
				return -1;
			}
			set
			{
				// Compares through the getter, so the current index is resolved the same way reads
				// resolve it.
				if (SelectedMapping == value)
					return;

                // Index -1 clears the mapping and all three folder fields together.
                if (value == -1)
                {
                    _repositoryInfo.Mapping = string.Empty;
                    _repositoryInfo.LocalFolder = string.Empty;
                    _repositoryInfo.Depot = string.Empty;
                    _repositoryInfo.RemoteFolder = string.Empty;
                }
                else if (Validate(ValidationType.Connect))
                {
					_repositoryInfo.Mapping = _availableMappings[value].ToString();
					using (var client = new PerforceClient(PerforceWorkspaceHelper.CloneForConnection(_repositoryInfo)))
					{
						client.Connect();
						var selected = client.WorkspaceHelper.GetWorkspace(Workspace, true, _repositoryInfo.Mapping);
						_repositoryInfo.LocalFolder = selected.LocalFolder;
						_repositoryInfo.Depot = selected.Depot;
						_repositoryInfo.RemoteFolder = selected.RemoteFolder;
					}
				}

				if (IsNameSuggestionActive && IsNameSuggested())
					Name.Name = _path.TranslatePath(Workspace, RepositoryPathType.Url);
				
				OnPropertyChanged("SelectedMapping");
			}
		}

        [Bindable(true)]
		public bool MappingEnabled
		{
			// Mapping controls become usable only once the workspace holds non-whitespace text.
			get { return !string.IsNullOrWhiteSpace(Workspace); }
		}

		public ICollection<string> AvailableUsers
		{
            get { return _userServerData.GetRecentUsers(); }
        }

        public ICollection<string> AvailableServerUris
		{
            get { return _userServerData.GetRecentRepositories(); }
        }

        [Bindable(true)]
        public BindingList<PerforceViewMapping> AvailableMappings
        {
            get { return _availableMappings; }
        }

        RecentServerData UserServerData
        {
            get { return _userServerData; }
            set { _userServerData = value; }
        }
		
        bool IsNameSuggested()
        {
            // A name is suggested only once a depot or mapping is known.
            return !string.IsNullOrEmpty(_repositoryInfo.Depot) || !string.IsNullOrEmpty(_repositoryInfo.Mapping);
        }
		
		public ICollection GetAvailableWorkspaces()
		{
            // Returns an empty list instead of connecting with invalid settings.
            if (!Validate(ValidationType.Connect))
                return new List<PerforceWorkspace>();

            using (var client = new PerforceClient(RepositoryInfo))
			{
				client.Connect();
				// The as cast yields null if the returned object does not implement ICollection.
				return client.WorkspaceHelper.GetWorkspaces(true) as ICollection;
			}
		}
		
		public override void TestConnectionAsync(params Action<bool>[] callbacks)
		{
			// Appends a final callback that records the server and user as recent items after a
			// successful test.
			Array.Resize(ref callbacks, callbacks.Length + 1);
			callbacks[callbacks.Length - 1] = a => {
				if (a) 
					UserServerData.AddRecentItems(ServerUri, UserData.User, _repositoryInfo);
			};
			
			base.TestConnectionAsync(callbacks);
		}
		
		public override bool Validate(ValidationType validationType)
		{
            var isValid = true;
            if (!Name.Validate(validationType))
                isValid = false;

            Uri uri;
            string error1;
            // RelativeOrAbsolute, unlike the SVN form's Absolute check, allows host:port text such
            // as perforce:1666. Blank or whitespace text fails.
            if (string.IsNullOrWhiteSpace(ServerUri) || !Uri.TryCreate(ServerUri, UriKind.RelativeOrAbsolute, out uri))
                error1 = SourceControlSR.ErrorNoValidUrlEntered;
            else
                error1 = null;
            ServerUriErrorText = error1;
            isValid &= string.IsNullOrEmpty(ServerUriErrorText);

            if (IsNameSuggested())
            {
                _path.TranslatePath(_repositoryInfo.RemoteFolder, RepositoryPathType.LocalOrUrl);
            }

            if (string.IsNullOrWhiteSpace(UserData.User))
            {
                UserData.UserErrorText = SourceControlSR.UserNameEmpty;
                isValid = false;
            }
            else
            {
                UserData.UserErrorText = null;
            }
			
			// Cleared up front, so a workspace error is shown only for the three validation types
			// below.
			WorkspaceSetErrorText = null;
			if (validationType == ValidationType.Create || validationType == ValidationType.Edit || validationType == ValidationType.TestConnection)
			{
				if (string.IsNullOrWhiteSpace(Workspace))
				{
					WorkspaceSetErrorText = SourceControlSR.WorkspaceNotSet;
					isValid = false;
				}
			}


            if (isValid)
            {
                if (validationType == ValidationType.Create || validationType == ValidationType.Edit)
                {
                    UserServerData.AddRecentItems(ServerUri, UserData.User, _repositoryInfo);
                }
            }

            return isValid;
		}

        public bool ConfigureMapping(IWin32Window owner)
        {
            if (!Validate(ValidationType.Connect))
                return false;

            // The wizard edits the clone. The wrapped info changes only on OK, through the
            // Workspace setter.
            var cloned = PerforceWorkspaceHelper.CloneForConnection(_repositoryInfo);
			using (var client = new PerforceClient(cloned))
			{
				// Connection failures are reported through ServiceManager and stop before the
				// wizard opens.
				try
				{
					client.Connect();
				}
				catch (Exception ex)
				{
					ServiceManager.HandleException(this, ex);
					return false;
				}
			}

            using (var wizard = new PerforceMappingWizard())
            {
                var viewModel = new ConfigurePerforceWorkspaceViewModel(ServiceProvider);
                viewModel.RepositoryInfo = cloned;
                wizard.DataContext = viewModel;
                if (wizard.ShowDialog(owner) == DialogResult.OK)
                {
                    // Assigning Workspace runs its setter, which reloads the mappings and folders
                    // from the server.
                    Workspace = cloned.Workspace;
                    return true;
                }
            }
            return false;
        }
		
		void SetServerPath(string value)
        {
			// ServerUri is a plain string here, so both checks compare text.
			if (string.Equals(UserServerData.GetRepositoryPath(), value) && _repositoryInfo.ServerUri == value)
				return;
			
			UserServerData.SetRepositoryPath(value);
			_repositoryInfo.ServerUri = value;
			
			if (IsNameSuggestionActive && IsNameSuggested())
				Name.Name = _path.TranslatePath(Workspace, RepositoryPathType.Url);
			
			if (UserServerData.GetRecentRepositories().Contains(value))
				UserData.User = UserServerData.GetRecentUsers().FirstOrDefault();
			
			ServerUriErrorText = null;
			OnPropertyChanged("ServerUri");
		}
		
		void InitializeServerUri()
        {
			if (string.IsNullOrEmpty(ServerUri))
			{
                // Default host:port used when no recent server path exists.
                ServerUri = "perforce:1666";
            }
            else
            {
                SetServerPath(ServerUri);
            }
		}


        internal PerforceWorkspace FindWorkspace()
		{
			if (!Validate(ValidationType.Connect))
			{
				return null;
			}
			// The list is cleared before connecting. If Connect throws, the list stays empty and
			// IsMappingSet stays false.
			var repoInfo = PerforceWorkspaceHelper.CloneForConnection(_repositoryInfo);
			AvailableMappings.Clear();
			PerforceWorkspace selected;
			using (var client = new PerforceClient(repoInfo))
			{
				client.Connect();
				
				// A null mapping requests the workspace with all of its mappings, which fill
				// AvailableMappings.
				selected = client.WorkspaceHelper.GetWorkspace(Workspace, true, null);
				AvailableMappings.AddRange(selected.Mappings.ToArray());
			}
			
			// Set only after a successful load, so SelectedMapping then searches the list.
			IsMappingSet = true;
			return selected;
		}
		
		void OnUserParametersPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Name")
				IsNameSuggestionActive = string.IsNullOrEmpty(Name.Name) || (IsNameSuggested() && Name.Name == _path.TranslatePath(Workspace, RepositoryPathType.Url));
		}
	}
}
