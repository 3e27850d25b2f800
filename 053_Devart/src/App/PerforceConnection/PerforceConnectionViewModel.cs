/*
 * Backs a dialog for editing a Perforce connection: the server URI, the user, the workspace, the
 * view mapping and the repository name. Setting RepositoryInfo comes first, since it builds _path
 * and hands the info to the name, authentication and server-settings models. Changing the
 * workspace or the mapping validates, then connects through PerforceClient on a cloned info and
 * copies LocalFolder, Depot and RemoteFolder back into Info. While IsNameSynced holds, the
 * repository name follows the workspace; NameViewModel_PropertyChanged turns syncing off when the
 * user types another name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using AuthenticationViewModel = P2c4.AuthenticationViewModel;
using ConnectionTesting;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.VersionControl.ViewModels;
using WorkspaceSelectionViewModel = wI.NewPerforceWorkspaceViewModel;
using ServerModels;
using WorkspaceDialogs;

namespace App.PerforceConnection
{
	internal class PerforceConnectionViewModel : ConnectionViewModelBase
	{
		private string _serverUriErrorText;
		private string _workspaceSetErrorText;
		private IVersionControlPath _path;
		/// <summary>
		/// True only after LoadWorkspace has filled _maps from the server; until then
		/// SelectedMapping answers from Info.Mapping alone.
		/// </summary>
		private bool _mappingsLoaded;
		private RepositoryNameViewModel _nameViewModel;
		private AuthenticationViewModel _connectionViewModel;
		private PerforceRepositoryInfo _info;
		private ConnectionSettings _serverSettingsViewModel;
		/// <summary>
		/// Holds the mapping restored from the saved info, or the mappings LoadWorkspace fetched
		/// from the server; the UI binds to it through ViewMappings.
		/// </summary>
		private BindingList<PerforceViewMapping> _maps = new BindingList<PerforceViewMapping>();

		public PerforceConnectionViewModel(IIocContainer c) : base(c)
		{
			NameViewModel = new RepositoryNameViewModel();
			SetUserModel(new AuthenticationViewModel());
			ServerSettingsViewModel = new ConnectionSettings(GetIocContainer());

			NameViewModel.PropertyChanged += NameViewModel_PropertyChanged;
			// The editor binds its fields before the dialog hands in the info: until then they show an empty one.
			Info = new PerforceRepositoryInfo();
		}

		public override IRepositoryInfo RepositoryInfo
		{
			get
			{
				return Info;
			}
			set
			{
				Info = (PerforceRepositoryInfo)value;
				// Every later TranslatePath call in the Workspace, SelectedMapping and server URI
				// setters uses this path, so those setters need the info set first.
				_path = VersionControlFactory.CreatePath(Info, null);
				NameViewModel.RepositoryInfo = value;
				GetUserModel().SetAuthenticationInfo(Info.AuthenticationInfo);
				ServerSettingsViewModel.SetRepositoryInfo(value);
				// With the flag cleared, SelectedMapping reports index 0 for a restored mapping
				// instead of searching the list.
				SetMappingsLoaded(false);

				if (!string.IsNullOrEmpty(Info.Mapping))
				{
					_maps.Add(PerforceWorkspaceHelper.RestoreMapping(Info.Mapping));
				}

				// An empty saved URI falls back to the selected settings entry or the default
				// server.
				if (!string.IsNullOrEmpty(Info.ServerUri))
				{
					ServerUri = Info.ServerUri;
				}
				else
				{
					SetServerUri();
				}
				OnPropertyChanged(() => Workspace);
			}
		}

		public bool IsMappingsLoaded()
		{
			return _mappingsLoaded;
		}

		private void SetMappingsLoaded(bool value)
		{
			_mappingsLoaded = value;
		}

		[Bindable(true)]
		public string ServerUri
		{
			get
			{
				return ServerSettingsViewModel.GetSelectedServerUri();
			}
			set
			{
				SetServerUri(value);
			}
		}

		[Bindable(true)]
		public string ServerUriErrorText
		{
			get
			{
				return _serverUriErrorText;
			}
			set
			{
				// Raises no change event when the text is unchanged.
				if (string.Equals(_serverUriErrorText, value))
				{
					return;
				}

				_serverUriErrorText = value;
				OnPropertyChanged(() => ServerUriErrorText);
			}
		}

		public RepositoryNameViewModel NameViewModel
		{
			get
			{
				return _nameViewModel;
			}

			private set
			{
				_nameViewModel = value;
			}
		}

		public AuthenticationViewModel GetUserModel()
		{
			return _connectionViewModel;
		}

		private void SetUserModel(AuthenticationViewModel value)
		{
			_connectionViewModel = value;
		}

		[Bindable(true)]
		public string Workspace
		{
			get
			{
				return Info.Workspace;
			}

			set
			{
				if (Info.Workspace != value)
				{
					Info.Workspace = value;
					// The name is regenerated only while the user has not overridden it and a
					// depot or mapping is known.
					if (IsNameSynced && IsExtendsSet())
					{
						NameViewModel.Name = _path.TranslatePath(value, RepositoryPathType.Name);
					}

					SetMappingsLoaded(false);

					// On failure the new workspace is kept, but the folders and mappings stay as
					// they were; Validate has already set the error texts.
					if (Validate(ValidationType.Connect))
					{
						PerforceWorkspace workspace = LoadWorkspace();
						Info.LocalFolder = workspace.LocalFolder;
						Info.Depot = workspace.Depot;
						Info.RemoteFolder = workspace.RemoteFolder;

						// Selects the first mapping loaded from the server for the new workspace, if any.
						if (ViewMappings.Count > 0)
						{
							SelectedMapping = 0;
						}
					}

					WorkspaceSetErrorText = null;
					OnPropertyChanged(() => Workspace);
				}
			}
		}

		[Bindable(true)]
		public string WorkspaceSetErrorText
		{
			get
			{
				return _workspaceSetErrorText;
			}

			set
			{
				if (_workspaceSetErrorText != value)
				{
					_workspaceSetErrorText = value;
					OnPropertyChanged(() => WorkspaceSetErrorText);
				}
			}
		}

		[Bindable(true)]
		public object EditValue
		{
			get
			{
				// Returns an empty string, not null, when nothing is selected.
				int index = SelectedMapping;
				if (index < 0)
				{
					return string.Empty;
				}

				return ViewMappings[index];
			}

			set
			{
				// Matches through PerforceViewMapping.Equals; a value found nowhere leaves the
				// selection as it is.
				for (int i = 0; i < ViewMappings.Count; i++)
				{
					if (ViewMappings[i].Equals(value))
					{
						SelectedMapping = i;
						break;
					}
				}
			}
		}

		[Bindable(true)]
		public int SelectedMapping
		{
			get
			{
				// Before loading, a restored mapping is the entry the RepositoryInfo setter added,
				// so it reports index 0.
				if (!IsMappingsLoaded())
				{
					if (!string.IsNullOrEmpty(Info.Mapping))
					{
						return 0;
					}

					return -1;
				}

				for (int i = 0; i < ViewMappings.Count; i++)
				{
					// Compares each entry with the stored mapping string; if none matches, the
					// result is -1.
					if (ViewMappings[i].Equals((object)Info.Mapping))
					{
						return i;
					}
				}

				return -1;
			}

			set
			{
				if (SelectedMapping != value)
				{
					// Minus one clears the mapping and all three folder fields together.
					if (value == -1)
					{
						Info.Mapping = string.Empty;
						Info.LocalFolder = string.Empty;
						Info.Depot = string.Empty;
						Info.RemoteFolder = string.Empty;
					}
					else
					{
						if (Validate(ValidationType.Connect))
						{
							Info.Mapping = ViewMappings[value].ToString();
							// The server is queried for the workspace limited to the chosen
							// mapping, so the folders reflect that mapping.
							using (var client = new PerforceClient(PerforceWorkspaceHelper.CloneForConnection(Info)))
							{
								client.Connect();
								PerforceWorkspace workspace = client.WorkspaceHelper.GetWorkspace(Workspace, true, Info.Mapping);
								Info.LocalFolder = workspace.LocalFolder;
								Info.Depot = workspace.Depot;
								Info.RemoteFolder = workspace.RemoteFolder;
							}
						}
					}

					if (IsNameSynced && IsExtendsSet())
					{
						NameViewModel.Name = _path.TranslatePath(Workspace, RepositoryPathType.Name);
					}

					OnPropertyChanged(() => SelectedMapping);
				}
			}
		}

		[Bindable(true)]
		public bool MappingEnabled
		{
			get
			{
				// Mappings can be edited only once a non-blank workspace is set.
				return !string.IsNullOrWhiteSpace(Workspace);
			}
		}

		public ICollection<string> GetUserNames()
		{
			return ServerSettingsViewModel.GetUserNames();
		}

		public ICollection<string> GetServerUris()
		{
			return ServerSettingsViewModel.GetServerUris();
		}

		[Bindable(true)]
		public BindingList<PerforceViewMapping> ViewMappings
		{
			get
			{
				return _maps;
			}
		}

		private PerforceRepositoryInfo Info
		{
			get
			{
				return _info;
			}

			set
			{
				_info = value;
			}
		}

		private ConnectionSettings ServerSettingsViewModel
		{
			get
			{
				return _serverSettingsViewModel;
			}

			set
			{
				_serverSettingsViewModel = value;
			}
		}

		/// <summary>
		/// True when a depot or a mapping is known; this gates every rename from the workspace.
		/// </summary>
		private bool IsExtendsSet()
		{
			return !string.IsNullOrEmpty(Info.Depot) || !string.IsNullOrEmpty(Info.Mapping);
		}

		public ICollection GetWorkspaces()
		{
			// Returns an empty list without connecting when the connection fields are invalid.
			if (!Validate(ValidationType.Connect))
			{
				return new List<PerforceWorkspace>();
			}

			using (var client = new PerforceClient(RepositoryInfo))
			{
				client.Connect();
				return client.WorkspaceHelper.GetWorkspaces(true) as ICollection;
			}
		}

		public override void TestConnectionAsync(params Action<bool>[] callbacks)
		{
			// Appends one callback after the caller's: two callbacks grow to three, and the last
			// one saves the server, the user and the info to the settings when the test succeeds.
			Array.Resize(ref callbacks, callbacks.Length + 1);
			callbacks[callbacks.Length - 1] = connected =>
			{
				if (connected)
				{
					ServerSettingsViewModel.AddSettings(ServerUri, GetUserModel().User, Info);
				}
			};
			base.TestConnectionAsync(callbacks);
		}

		public override bool Validate(ValidationType validationType)
		{
			// Every check runs even after one fails, so each error text is refreshed in one pass.
			bool isValid = true;
			if (!NameViewModel.Validate(validationType))
			{
				isValid = false;
			}

			Uri serverUri;
			// Only an empty or blank value, or one Uri.TryCreate rejects as both absolute and
			// relative, gets the error.
			ServerUriErrorText = string.IsNullOrWhiteSpace(ServerUri) || !Uri.TryCreate(ServerUri, UriKind.RelativeOrAbsolute, out serverUri) ?
				SourceControlSR.ErrorNoValidUrlEntered : null;
			isValid &= string.IsNullOrEmpty(ServerUriErrorText);

			if (IsExtendsSet())
			{
				_path.TranslatePath(Info.RemoteFolder, RepositoryPathType.DepotRemote);
			}

			if (string.IsNullOrWhiteSpace(GetUserModel().User))
			{
				GetUserModel().UserErrorText = SourceControlSR.UserNameEmpty;
				isValid = false;
			}
			else
			{
				GetUserModel().UserErrorText = null;
			}

			WorkspaceSetErrorText = null;
			// Connect does not need a workspace, since it is used to list workspaces; saving or
			// testing does.
			if (validationType == ValidationType.Create || validationType == ValidationType.Edit ||
				validationType == ValidationType.TestConnection)
			{
				if (string.IsNullOrWhiteSpace(Workspace))
				{
					WorkspaceSetErrorText = SourceControlSR.WorkspaceNotSet;
					isValid = false;
				}
			}

			// Server settings are recorded only when a Create or Edit validation passes.
			if (isValid && (validationType == ValidationType.Create || validationType == ValidationType.Edit))
			{
				ServerSettingsViewModel.AddSettings(ServerUri, GetUserModel().User, Info);
			}

			return isValid;
		}

		public bool ShowSelectWorkspaceDialog(IWin32Window owner)
		{
			if (!Validate(ValidationType.Connect))
			{
				return false;
			}

			// The form's view model works on this clone, so Info is untouched unless the dialog
			// returns OK.
			PerforceRepositoryInfo repositoryInfo = PerforceWorkspaceHelper.CloneForConnection(Info);

			using (var client = new PerforceClient(repositoryInfo))
			{
				client.Connect();
			}

			using (CreatePerforceWorkspaceForm form = new CreatePerforceWorkspaceForm())
			{
				WorkspaceSelectionViewModel viewModel = new WorkspaceSelectionViewModel(GetIocContainer(), repositoryInfo);
				form.SetViewModel(viewModel);

				if (form.ShowDialog(owner) == DialogResult.OK)
				{
					// Going through the Workspace setter loads the mappings and folders for the
					// chosen workspace.
					Workspace = repositoryInfo.Workspace;
					return true;
				}
			}
			return false;
		}

		private void SetServerUri(string serverUriItem)
		{
			// Returns early only when both the selected settings URI and Info.ServerUri already
			// equal the new value.
			if (string.Equals(ServerSettingsViewModel.GetSelectedServerUri(), serverUriItem) &&
				Info.ServerUri == serverUriItem)
			{
				return;
			}

			ServerSettingsViewModel.SetSelectedServerUri(serverUriItem);
			Info.ServerUri = serverUriItem;
			if (IsNameSynced && IsExtendsSet())
			{
				NameViewModel.Name = _path.TranslatePath(Workspace, RepositoryPathType.Name);
			}

			// For a URI already in the saved settings, the user field takes the first saved user
			// name.
			if (ServerSettingsViewModel.GetServerUris().Contains(serverUriItem))
			{
				GetUserModel().User = ServerSettingsViewModel.GetUserNames().FirstOrDefault();
			}

			ServerUriErrorText = null;
			OnPropertyChanged(() => ServerUri);
		}

		private void SetServerUri()
		{
			if (string.IsNullOrEmpty(ServerUri))
			{
				// With no URI selected, this default server and port is applied through the
				// property.
				ServerUri = "perforce:1666";
			}
			else
			{
				// Otherwise the selected URI is pushed into Info and the name is synced again.
				SetServerUri(ServerUri);
			}
		}

		internal PerforceWorkspace LoadWorkspace()
		{
			if (!Validate(ValidationType.Connect))
			{
				return null;
			}

			var repositoryInfo = PerforceWorkspaceHelper.CloneForConnection(Info);
			// The list is cleared before connecting; if the connection throws, the mappings stay
			// empty and the loaded flag stays false.
			_maps.Clear();
			PerforceWorkspace workspace;
			using (var client = new PerforceClient(repositoryInfo))
			{
				client.Connect();
				workspace = client.WorkspaceHelper.GetWorkspace(Workspace, true, null);
				foreach (var mapping in workspace.Mappings) _maps.Add(mapping);
			}

			// Set only after a successful fetch, so SelectedMapping then searches the server's
			// list.
			SetMappingsLoaded(true);
			return workspace;
		}

		private void NameViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == BindingHelper.Name(() => NameViewModel.Name))
			{
				// An empty name, or one equal to the name translated from the workspace, keeps
				// syncing on; any other typed name turns it off.
				IsNameSynced = string.IsNullOrEmpty(NameViewModel.Name) ||
					 (IsExtendsSet() && NameViewModel.Name == _path.TranslatePath(Workspace, RepositoryPathType.Name));
			}
		}
	}
}
