/*
 * Backs the repository editor for a Perforce connection: bound properties read and write the
 * Perforce repository info held by the base class, while the server URL text and recent users come
 * from a RepositoryUrlProvider. Workspaces and mappings are fetched from the server on background
 * tasks that are cached in fields and tied to one shared CancellationTokenSource. Changing the
 * server or the workspace cancels that source and drops the cached tasks, so the next request
 * reloads. The workspace and mapping lists are shared between those tasks and the UI, and every
 * access to them locks on the list itself. Selecting a mapping connects on the calling thread to
 * fill in the depot and folders, and several changes regenerate the repository name while
 * needGenerateName is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart.SytaTor.Forms;
using Devart.Shell;
using DevExpress.Utils.Win;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace Devart.SytaTor.VersionControl.ViewModels
{
	public class RepositoryEditorPerforceViewModel : RepositoryEditorViewModel
	{
		#region Private fields

		/// <summary>
		/// Typed view of the base RepositoryInfo; the cast throws if the editor was built with info
		/// of another type.
		/// </summary>
		private PerforceRepositoryInfo PerforceRepositoryInfo
		{
			get { return (PerforceRepositoryInfo)RepositoryInfo; }
		}

		/// <summary>
		/// Suggested name built from the workspace; NameViewModel_PropertyChanged compares against
		/// it to tell whether the user kept the generated name.
		/// </summary>
		protected override string DefaultRepositoryName
		{
			get { return path.TranslatePath(Workspace, RepositoryPathType.DisplayName); }
		}

		private string serverUriErrorText;
		private string workspaceSetErrorText;
		private string mappingsErrorText;

		private readonly IVersionControlPath path;
		/// <summary>
		/// While non-null, GetWorkspacesProvider and GetMappingsProvider return these tasks instead
		/// of starting a new load; setting them to null forces a reload.
		/// </summary>
		private Task<ICollection> gettingWorkspaces;
		private Task<ICollection> gettingMappings;
		private readonly AuthenticationInfoViewModel authenticationViewModel;
		private RepositoryUrlProvider urlProvider;
		/// <summary>
		/// Accumulates workspaces across loads and is filled from background tasks, so it is locked
		/// on every read and write.
		/// </summary>
		private readonly List<PerforceWorkspace> workspaceList = new List<PerforceWorkspace>();
		private readonly List<PerforceViewMapping> mappingList = new List<PerforceViewMapping>();
		/// <summary>
		/// Cancelling this marks every running load as stale; it is replaced with a fresh source
		/// after each cancel so later loads are not born cancelled.
		/// </summary>
		private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

		#endregion

		public RepositoryEditorPerforceViewModel(IIocContainer container, IRepositoryInfo repositoryInfo) : base(container, repositoryInfo)
		{
			authenticationViewModel = new AuthenticationInfoViewModel();
			urlProvider = new RepositoryUrlProvider(container);
			NameViewModel.PropertyChanged += NameViewModel_PropertyChanged;
			path = VersionControlFactory.CreatePath(repositoryInfo);
			AuthenticationViewModel.AuthenticationInfo = PerforceRepositoryInfo.AuthenticationInfo;
			urlProvider.AddRecentlyUsed(repositoryInfo);
			// A saved mapping string is put into the list so SelectedMapping can match it before
			// any mappings are loaded from the server.
			if (!string.IsNullOrEmpty(PerforceRepositoryInfo.Mapping))
			{
				mappingList.Add(PerforceWorkspaceHelper.RestoreMapping(PerforceRepositoryInfo.Mapping));
			}
			// Without a saved server, SetServerUri falls back to the provider's current URL or a
			// fixed default.
			if (!string.IsNullOrEmpty(PerforceRepositoryInfo.ServerUri))
			{
				ServerUri = PerforceRepositoryInfo.ServerUri;
			}
			else
			{
				SetServerUri();
			}
		}

		#region Public properties

		[Bindable(true)]
		public string ServerUri
		{
			get { return urlProvider.Url; }
			// Goes through SetUrl, which also clears the workspace and all loaded lists.
			set { SetUrl(value); }
		}

		[Bindable(true)]
		public string ServerUriErrorText
		{
			get { return serverUriErrorText; }
			set
			{
				// Equal text, including both null, raises no change notification.
				if (string.Equals(serverUriErrorText, value))
				{
					return;
				}
				serverUriErrorText = value;
				OnPropertyChanged("ServerUriErrorText");
			}
		}

		public AuthenticationInfoViewModel AuthenticationViewModel
		{
			get { return authenticationViewModel; }
		}

		[Bindable(true)]
		public string Workspace
		{
			get { return PerforceRepositoryInfo.Workspace; }
			set
			{
				if (PerforceRepositoryInfo.Workspace != value)
				{
					PerforceRepositoryInfo.Workspace = value;
					// A new workspace makes the old mapping meaningless. Cancelling running loads and
					// dropping the cached tasks makes the next calls load data for the new workspace.
					cancellationTokenSource.Cancel();
					cancellationTokenSource = new CancellationTokenSource();
					gettingWorkspaces = null;
					PerforceRepositoryInfo.Mapping = null;
					gettingMappings = null;
					// Mapping was cleared just above, so here only a non-empty Depot allows the
					// name to be regenerated.
					if (needGenerateName && HasServerAndLocalFolderOrMappings())
					{
						NameViewModel.Name = path.TranslatePath(value, RepositoryPathType.DisplayName);
					}
					// MappingEnabled depends on Workspace and EditValue on the now-cleared
					// mapping, so both are announced with it.
					OnPropertyChanged("Workspace", "MappingEnabled", "EditValue");
				}
			}
		}

		[Bindable(true)]
		public string WorkspaceSetErrorText
		{
			get { return workspaceSetErrorText; }
			set
			{
				if (workspaceSetErrorText != value)
				{
					workspaceSetErrorText = value;
					OnPropertyChanged("WorkspaceSetErrorText");
				}
			}
		}

		[Bindable(true)]
		public string MappingsErrorText
		{
			get { return mappingsErrorText; }
			set
			{
				if (mappingsErrorText != value)
				{
					mappingsErrorText = value;
					OnPropertyChanged("MappingsErrorText");
				}
			}
		}

		/// <summary>
		/// Editor-facing form of SelectedMapping: the selected mapping object, or an empty string
		/// when none matches; setting it selects the list entry equal to the value, or -1 if none
		/// is.
		/// </summary>
		[Bindable(true)]
		public object EditValue
		{
			get
			{
				// SelectedMapping is read under the same lock, so the list cannot change in between.
				lock (mappingList)
				{
					int index = SelectedMapping;
					return index < 0 ? string.Empty : (object)mappingList[index];
				}
			}
			set
			{
				lock (mappingList)
				{
					SelectedMapping = mappingList.IndexOf(pvm => pvm.Equals(value));
				}
			}
		}

		/// <summary>
		/// Index of the first list entry whose Equals accepts the stored Mapping string; -1 when
		/// nothing matches, for example when Mapping is null or empty.
		/// </summary>
		[Bindable(true)]
		public int SelectedMapping
		{
			get
			{
				lock (mappingList)
				{
					return mappingList.IndexOf(a => a.Equals(PerforceRepositoryInfo.Mapping));
				}
			}
			set
			{
				if (SelectedMapping != value)
				{
					// Setting -1 clears the mapping and the three folder fields together, so no
					// folder is left from an earlier mapping.
					if (value == -1)
					{
						PerforceRepositoryInfo.Mapping = string.Empty;
						PerforceRepositoryInfo.LocalFolder = string.Empty;
						PerforceRepositoryInfo.Depot = string.Empty;
						PerforceRepositoryInfo.RemoteFolder = string.Empty;
					}
					else
					{
						lock (mappingList)
						{
							PerforceRepositoryInfo.Mapping = mappingList[value].ToString();
						}
						// Mapping is stored before validating because the Connect check rejects a
						// negative SelectedMapping, which is computed from Mapping; a connection
						// failure below is not caught and reaches the caller.
						if (Validate(ValidationType.Connect))
						{
							// Connects through a clone from CloneForConnection rather than the
							// edited info itself, then copies back only the depot and folders.
							PerforceRepositoryInfo clone = PerforceWorkspaceHelper.CloneForConnection(PerforceRepositoryInfo);
							using (PerforceClient client = new PerforceClient(clone))
							{
								client.Connect();
								PerforceWorkspace workspace = client.WorkspaceHelper.GetWorkspace(Workspace, true, PerforceRepositoryInfo.Mapping);
								PerforceRepositoryInfo.LocalFolder = workspace.LocalFolder;
								PerforceRepositoryInfo.Depot = workspace.Depot;
								PerforceRepositoryInfo.RemoteFolder = workspace.RemoteFolder;
							}
						}
					}
					if (needGenerateName && HasServerAndLocalFolderOrMappings())
					{
						NameViewModel.Name = path.TranslatePath(Workspace, RepositoryPathType.DisplayName);
					}
					OnPropertyChanged("SelectedMapping");
				}
			}
		}

		[Bindable(true)]
		public bool MappingEnabled
		{
			get
			{
				// Mappings can be chosen only once a non-blank workspace is set; Validate uses
				// this to decide whether a missing mapping is an error.
				return !string.IsNullOrWhiteSpace(Workspace);
			}
		}

		public ICollection<string> Users
		{
			get { return urlProvider.Users; }
		}

		public ICollection<string> Urls
		{
			get { return urlProvider.Urls; }
		}

		#endregion

		#region Private methods

		/// <summary>
		/// True when a depot or a mapping is stored; gates name regeneration and the default-name
		/// comparison.
		/// </summary>
		private bool HasServerAndLocalFolderOrMappings()
		{
			return !string.IsNullOrEmpty(PerforceRepositoryInfo.Depot) || !string.IsNullOrEmpty(PerforceRepositoryInfo.Mapping);
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Returns the cached load if there is one; otherwise starts a thread-pool task with the
		/// info and token as they are now. The task merges server workspaces into workspaceList by
		/// name and returns the shared list, or null after an error.
		/// </summary>
		public Task<ICollection> GetWorkspacesProvider()
		{
			if (gettingWorkspaces != null)
			{
				return gettingWorkspaces;
			}
			IRepositoryInfo info = RepositoryInfo;
			CancellationToken token = cancellationTokenSource.Token;
			return gettingWorkspaces = Task.Run(() =>
			{
				try
				{
					using (PerforceClient client = new PerforceClient(info))
					{
						client.Connect();
						lock (workspaceList)
						{
							// The token is checked under the list lock, so a ResetData that
							// cancels and clears cannot interleave with the merge; a cancelled
							// load returns the list without adding to it.
							if (!token.IsCancellationRequested)
							{
								// Example: if the list holds A and B and the server returns B and
								// C, only C is added.
								HashSet<string> existedWorkspaces = new HashSet<string>(workspaceList.ConvertAll(w => w.Name));
								foreach (PerforceWorkspace workspace in client.WorkspaceHelper.GetWorkspaces(true))
								{
									if (!existedWorkspaces.Contains(workspace.Name))
									{
										workspaceList.Add(workspace);
									}
								}
							}
							return workspaceList;
						}
					}
				}
				catch (Exception ex)
				{
					lock (workspaceList)
					{
						// do not clear gettingWorkspaces if cancellation requested by another task
						if (!token.IsCancellationRequested)
						{
							// Dropping the cached task lets the next call retry, and the error is
							// reported through ServiceManager.
							gettingWorkspaces = null;
							ServiceManager.HandleException(this, ex);
						}
					}
				}
				return null;
			}, token);
		}

		/// <summary>
		/// Discards all loaded data, then starts a fresh workspace load only if Browse validation
		/// passes; the task is not awaited, so callers pick up results through later
		/// GetWorkspacesProvider calls.
		/// </summary>
		public void RefreshWorkspaces()
		{
			ResetData();
			if (Validate(ValidationType.Browse))
			{
				GetWorkspacesProvider();
			}
		}

		/// <summary>
		/// Only a successful test records the URL and user as recently used.
		/// </summary>
		public override async Task<bool> TestConnectionAsync()
		{
			bool succeeded = await base.TestConnectionAsync();
			if (succeeded)
			{
				urlProvider.AddRecentlyUsed(ServerUri, AuthenticationViewModel.User, PerforceRepositoryInfo);
			}
			return succeeded;
		}
		
		/// <summary>
		/// Runs every check instead of stopping at the first failure, so all error texts are
		/// refreshed in one call. Browse accepts an empty workspace; every other type needs one,
		/// and Create, Edit and Connect also need a selected mapping once a workspace is set.
		/// </summary>
		public override bool Validate(ValidationType validationType)
		{
			bool isValid = true;
			if (!NameViewModel.Validate(validationType))
			{
				isValid = false;
			}
			// Accepts relative or absolute URIs, so any non-blank text that parses passes.
			ServerUriErrorText = string.IsNullOrWhiteSpace(ServerUri) || !Uri.TryCreate(ServerUri, UriKind.RelativeOrAbsolute, out Uri uri)
									? SourceControlSR.ErrorNoValidUrlEntered : null;
			isValid &= string.IsNullOrEmpty(ServerUriErrorText);
			if (HasServerAndLocalFolderOrMappings())
			{
				path.TranslatePath(PerforceRepositoryInfo.RemoteFolder, RepositoryPathType.RepositoryRoot);
			}
			if (string.IsNullOrWhiteSpace(AuthenticationViewModel.User))
			{
				AuthenticationViewModel.UserErrorText = SourceControlSR.UserNameEmpty;
				isValid = false;
			}
			else
			{
				AuthenticationViewModel.UserErrorText = null;
			}
			WorkspaceSetErrorText = null;
			if (validationType != ValidationType.Browse && string.IsNullOrWhiteSpace(Workspace))
			{
				WorkspaceSetErrorText = SourceControlSR.WorkspaceNotSet;
				isValid = false;
			}
			MappingsErrorText = null;
			if (MappingEnabled && (validationType == ValidationType.Create || validationType == ValidationType.Edit || validationType == ValidationType.Connect) && SelectedMapping < 0)
			{
				MappingsErrorText = SourceControlSR.MappingNotSelected;
				isValid = false;
			}
			if (isValid)
			{
				// Recent-URL bookkeeping happens only when Create or Edit validation passes.
				if (validationType == ValidationType.Create || validationType == ValidationType.Edit)
				{
					urlProvider.AddRecentlyUsed(ServerUri, AuthenticationViewModel.User, PerforceRepositoryInfo);
				}
			}
			return isValid;
		}

		/// <summary>
		/// Validates, then connects once with a cloned info just to confirm the server answers; on
		/// failure the error is reported and no dialog opens. The dialog edits the clone, so on OK
		/// the new workspace's name and depot are read from it, added if the name is new, and
		/// selected through the Workspace setter, which resets mappings.
		/// </summary>
		public void NewWorkspace(IWin32Window window)
		{
			if (!Validate(ValidationType.Connect))
			{
				return;
			}
			PerforceRepositoryInfo clone = PerforceWorkspaceHelper.CloneForConnection(PerforceRepositoryInfo);
			using (PerforceClient client = new PerforceClient(clone))
			{
				try
				{
					client.Connect();
				}
				catch (Exception ex)
				{
					ServiceManager.HandleException(this, ex);
					return;
				}
			}
			using (NewWorkspaceForm form = new NewWorkspaceForm())
			{
				PerforceWorkspaceViewModel viewModel = new PerforceWorkspaceViewModel(Container, clone);
				form.SetViewModel(viewModel);
				if (form.ShowDialog(window) == DialogResult.OK)
				{
					lock (workspaceList)
					{
						if (workspaceList.Find(val => val.Name == clone.Workspace) == null)
						{
							workspaceList.Add(new PerforceWorkspace{Name = clone.Workspace, Depot = clone.Depot});
						}
					}
					Workspace = clone.Workspace;
				}
			}
		}

		#endregion

		/// <summary>
		/// Cancels running loads and clears both lists and cached tasks under their locks; loads
		/// that reach their locked step afterwards see the cancelled token and leave the cleared
		/// lists untouched.
		/// </summary>
		private void ResetData()
		{
			cancellationTokenSource.Cancel();
			lock (workspaceList)
			{
				gettingWorkspaces = null;
				workspaceList.Clear();
			}
			lock (mappingList)
			{
				gettingMappings = null;
				mappingList.Clear();
			}
			cancellationTokenSource.Dispose();
			cancellationTokenSource = new CancellationTokenSource();
		}

		/// <summary>
		/// Does nothing when both the provider and the info already hold this URL. Otherwise it
		/// stores the URL, clears the URI error and the workspace, and resets all loaded data,
		/// since those belong to the previous server.
		/// </summary>
		private void SetUrl(string url)
		{
			if (string.Equals(urlProvider.Url, url) && PerforceRepositoryInfo.ServerUri == url)
			{
				return;
			}
			urlProvider.SetUrl(url);
			PerforceRepositoryInfo.ServerUri = url;	
			if (needGenerateName && HasServerAndLocalFolderOrMappings())
			{
				NameViewModel.Name = path.TranslatePath(Workspace, RepositoryPathType.DisplayName);
			}
			// A URL known to the provider fills the user with the first recent user it reports.
			if (urlProvider.Urls.Contains(url))
			{
				AuthenticationViewModel.User = urlProvider.Users.FirstOrDefault();
			}
			ServerUriErrorText = null;
			Workspace = null;
			ResetData();
			OnPropertyChanged("ServerUri");
		}

		/// <summary>
		/// An empty provider URL is replaced by a fixed default; otherwise the provider's URL is
		/// pushed through SetUrl so the info receives it.
		/// </summary>
		private void SetServerUri()
		{
			if (string.IsNullOrEmpty(ServerUri))
			{
				ServerUri = "perforce:1666";
			}
			else
			{
				SetUrl(ServerUri);
			}
		}

		/// <summary>
		/// Returns the cached load if present; otherwise loads the mappings of the workspace
		/// captured now. Unless cancelled, a successful load replaces the list and makes its first
		/// entry, plus the workspace's depot and folders, the selection; an empty result stores an
		/// empty Mapping.
		/// </summary>
		internal Task<ICollection> GetMappingsProvider()
		{
			if (gettingMappings != null)
			{
				return gettingMappings;
			}
			WorkspaceSetErrorText = null;
			string workspace = Workspace;
			CancellationToken token = cancellationTokenSource.Token;
			return gettingMappings = Task.Run(() =>
			{
				PerforceWorkspace workspaceResult = null;
				try
				{
					using (PerforceClient client = new PerforceClient(PerforceWorkspaceHelper.CloneForConnection(PerforceRepositoryInfo)))
					{
						client.Connect();
						workspaceResult = client.WorkspaceHelper.GetWorkspace(workspace, true, null);
						lock (mappingList)
						{
							if (!token.IsCancellationRequested)
							{
								mappingList.Clear();
								mappingList.AddRange(workspaceResult.Mappings.ToArray());
							}
						}
					}
				}
				catch (VersionControlException ex)
				{
					WorkspaceSetErrorText = ex.Message;
					gettingMappings = null;
				}
				if (workspaceResult != null && !token.IsCancellationRequested)
				{
					lock (mappingList)
					{
						PerforceRepositoryInfo.Mapping = mappingList.Count > 0 ? mappingList[0].ToString() : string.Empty;
					}
					PerforceRepositoryInfo.Depot = workspaceResult.Depot;
					PerforceRepositoryInfo.RemoteFolder = workspaceResult.RemoteFolder;
					PerforceRepositoryInfo.LocalFolder = workspaceResult.LocalFolder;
				}
				// The shared list is returned even after an error or cancellation, so callers may
				// see old or empty contents.
				return mappingList;
			}, token);
		}

		#region Base class members

		protected override void NameViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.NameViewModel_PropertyChanged(sender, e);
			if (e.PropertyName == "Name")
			{
				// Generation stays on while the name is empty, or while it equals the generated
				// default and a depot or mapping exists; any other typed name turns it off.
				needGenerateName = string.IsNullOrEmpty(NameViewModel.Name) ||
								   (HasServerAndLocalFolderOrMappings() && NameViewModel.Name == DefaultRepositoryName);
			}
		}

		#endregion
	}
}
