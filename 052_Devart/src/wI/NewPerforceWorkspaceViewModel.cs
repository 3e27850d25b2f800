/*
 * Backs the dialog that creates a Perforce workspace: edits go straight into the shared
 * PerforceRepositoryInfo, and each name edit clears its own error text. Browsing for the database
 * scripts folder and creating the workspace both first check that a depot is set. Creating also
 * rejects an empty or already used workspace name by connecting to the server and listing
 * workspaces. It then creates the workspace in a new local folder. Problems are shown through the
 * two error text properties rather than thrown.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Devart.Shell.Common;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;

namespace wI
{
	internal class NewPerforceWorkspaceViewModel : ViewModelBase
	{
		private readonly PerforceRepositoryInfo repositoryInfo;

		private readonly IIocContainer container;

		/// <summary>
		/// Null means no error is shown; set by validation and cleared when the matching name
		/// changes.
		/// </summary>
		private string workspaceNameErrorText;

		private string depotNameErrorText;

		private readonly RepositoryDatabaseFolderViewModel databaseFolderViewModel;

		[Bindable(true)]
		public string Workspace
		{
			get
			{
				return repositoryInfo.Workspace;
			}
			// Clearing the error on edit lets the user retry after a rejected name without a stale
			// message.
			set
			{
				if (repositoryInfo.Workspace != value)
				{
					repositoryInfo.Workspace = value;
					WorkspaceNameErrorText = null;
					OnPropertyChanged("Workspace");
				}
			}
		}

		[Bindable(true)]
		public string WorkspaceNameErrorText
		{
			get
			{
				return workspaceNameErrorText;
			}
			set
			{
				if (workspaceNameErrorText != value)
				{
					workspaceNameErrorText = value;
					OnPropertyChanged("WorkspaceNameErrorText");
				}
			}
		}

		[Bindable(true)]
		public string Depot
		{
			get
			{
				return repositoryInfo.Depot;
			}
			set
			{
				if (repositoryInfo.Depot != value)
				{
					repositoryInfo.Depot = value;
					DepotNameErrorText = null;
					OnPropertyChanged("Depot");
				}
			}
		}

		[Bindable(true)]
		public string DepotNameErrorText
		{
			get
			{
				return depotNameErrorText;
			}
			set
			{
				if (depotNameErrorText != value)
				{
					depotNameErrorText = value;
					OnPropertyChanged("DepotNameErrorText");
				}
			}
		}

		public NewPerforceWorkspaceViewModel(IIocContainer container, PerforceRepositoryInfo info)
		{
			databaseFolderViewModel = new RepositoryDatabaseFolderViewModel(info);
			this.container = container;
			repositoryInfo = info;
		}

		/// <summary>
		/// Does nothing if the depot is empty; that case only sets DepotNameErrorText. The dialog
		/// gets a connection copy with the depot kept and the workspace blanked, so browsing is not
		/// tied to a workspace name that may not exist yet.
		/// </summary>
		public void BrowseDatabaseFolder(IWin32Window owner)
		{
			if (Validate(ValidationType.Browse))
			{
				PerforceRepositoryInfo perforceRepositoryInfo = PerforceWorkspaceHelper.CloneForConnection(repositoryInfo);
				perforceRepositoryInfo.Depot = repositoryInfo.Depot;
				perforceRepositoryInfo.Workspace = string.Empty;
				using (DatabaseScriptsFolderForm databaseScriptsFolderForm = new DatabaseScriptsFolderForm(container, perforceRepositoryInfo))
				{
					if (((global::DevExpress.XtraEditors.XtraForm)databaseScriptsFolderForm).ShowDialog(owner) == DialogResult.OK)
					{
						// The chosen folder is stored only when the dialog returns OK.
						DatabaseFolderViewModel.Folder = databaseScriptsFolderForm.SelectedFolder;
					}
				}
			}
		}

		/// <summary>
		/// Returns true only after the workspace is created. Checks run cheapest first: empty name,
		/// then empty depot, then a server round trip.
		/// </summary>
		internal bool CreateWorkspace()
		{
			if (string.IsNullOrWhiteSpace(Workspace))
			{
				WorkspaceNameErrorText = SourceControlSR.WorkspaceEmptyName;
				return false;
			}
			WorkspaceNameErrorText = null;
			if (!Validate(ValidationType.Browse))
			{
				return false;
			}
			using (PerforceClient perforceClient = new PerforceClient(PerforceWorkspaceHelper.CloneForConnection(repositoryInfo)))
			{
				try
				{
					perforceClient.Connect();
					PerforceWorkspace[] workspaces = System.Linq.Enumerable.ToArray(perforceClient.WorkspaceHelper.GetWorkspaces(true));
					foreach (PerforceWorkspace perforceWorkspace in workspaces)
					{
						// Names are compared ignoring case, so "Dev" is rejected when "dev"
						// already exists.
						if (string.Compare(perforceWorkspace.Name, Workspace, StringComparison.InvariantCultureIgnoreCase) == 0)
						{
							WorkspaceNameErrorText = string.Format(CultureInfo.CurrentCulture, SourceControlSR.WorkspaceAlreadyExists, Workspace);
							return false;
						}
					}
					WorkspaceNameErrorText = null;
					string newRepositoryLocalFolder = VersionControlUtils.GetNewRepositoryLocalFolder();
					// The original info, not the connection copy, is passed, so the new workspace
					// uses the name and depot the user entered.
					perforceClient.WorkspaceHelper.CreateWorkspace(repositoryInfo, newRepositoryLocalFolder);
					return true;
				}
				catch (Exception exception)
				{
					ServiceManager.HandleException(this, exception);
					return false;
				}
			}
		}

		public RepositoryDatabaseFolderViewModel DatabaseFolderViewModel
		{
			get
			{
				return databaseFolderViewModel;
			}
		}

		/// <summary>
		/// Only the Browse validation checks anything; any other type passes as valid.
		/// </summary>
		private bool Validate(ValidationType validationType)
		{
			bool result = true;
			if (validationType == ValidationType.Browse)
			{
				if (string.IsNullOrWhiteSpace(Depot))
				{
					DepotNameErrorText = SourceControlSR.DepotEmpty;
					result = false;
				}
				else
				{
					DepotNameErrorText = null;
				}
			}
			return result;
		}
	}
}
