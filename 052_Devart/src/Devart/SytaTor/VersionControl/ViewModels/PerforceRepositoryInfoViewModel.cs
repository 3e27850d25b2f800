/*
 * Edits the Perforce repository settings (workspace, depot and database scripts folder) by writing
 * directly into a PerforceRepositoryInfo. Editing a name clears its error text, and validation
 * sets those texts for the bound view to show. BrowseDatabaseFolder opens a folder picker on a
 * connection copy that carries only the depot. CreateOnServer checks both names, connects, rejects
 * a workspace name already on the server and then creates the workspace. Failures are reported
 * through the error texts or through ServiceManager, and the method returns false.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell.Common;
using Devart.Shell;

namespace Devart.SytaTor.VersionControl.ViewModels
{
    internal class PerforceRepositoryInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared with _databaseFolder, so workspace, depot and folder edits all land in this one
        /// object.
        /// </summary>
        readonly VersionControl.PerforceRepositoryInfo _repositoryInfo;
        private readonly IIocContainer _container;
        private string _workspaceNameErrorText;
        private string _depotNameErrorText;
        private readonly RepositoryDatabaseFolderViewModel _databaseFolder;
        
        public PerforceRepositoryInfoViewModel(IIocContainer container, VersionControl.PerforceRepositoryInfo repositoryInfo)
        {
            // The folder view model wraps the same info object, so a folder picked while browsing
            // is stored there.
            _databaseFolder = new RepositoryDatabaseFolderViewModel(repositoryInfo);
            _container = container;
            _repositoryInfo = repositoryInfo;            
        }

        public RepositoryDatabaseFolderViewModel DatabaseFolder
        {
            get { return _databaseFolder; }
        }

        [Bindable(true)]
        public string Workspace
        {
            get { return _repositoryInfo.Workspace; }
            set
            {
                if (_repositoryInfo.Workspace != value)
                {
                    _repositoryInfo.Workspace = value;
                    // A new workspace name invalidates the previous error, for example an earlier
                    // "already exists" message.
                    this.WorkspaceNameErrorText = null;
                    OnPropertyChanged("Workspace");
                }
            }
        }

        [Bindable(true)]
        public string WorkspaceNameErrorText
        {
            get
            {
                return _workspaceNameErrorText;
            }
            set
            {
                if (_workspaceNameErrorText != value)
                {
                    _workspaceNameErrorText = value;
                    OnPropertyChanged("WorkspaceNameErrorText");
                }
            }
        }

        [Bindable(true)]
        public string Depot
        {
            get { return _repositoryInfo.Depot; }
            set
            {
                if (_repositoryInfo.Depot != value)
                {
                    _repositoryInfo.Depot = value;
                    // Clearing the depot error on edit mirrors Workspace.
                    this.DepotNameErrorText = null;
                    OnPropertyChanged("Depot");
                }
            }
        }

        [Bindable(true)]
        public string DepotNameErrorText
        {
            get
            {
                return _depotNameErrorText;
            }
            set
            {
                if (_depotNameErrorText != value)
                {
                    _depotNameErrorText = value;
                    OnPropertyChanged("DepotNameErrorText");
                }
            }
        }        

        

        /// <summary>
        /// Requires a depot, then browses on a copy made for connecting. The copy gets this depot
        /// and an empty workspace, so the dialog lists depot content without the workspace typed
        /// here. The folder is stored only when the dialog returns OK.
        /// </summary>
        public void BrowseDatabaseFolder(IWin32Window owner)
        {
            if(!Validate(ValidationType.Browse))
                return;

            var repositoryInfo = PerforceWorkspaceHelper.CloneForConnection(_repositoryInfo);
            repositoryInfo.Depot = _repositoryInfo.Depot;
            repositoryInfo.Workspace = string.Empty;
            
            using (DatabaseScriptsFolderForm databaseScriptsFolderForm = new DatabaseScriptsFolderForm(_container, repositoryInfo))
            {
                if (databaseScriptsFolderForm.ShowDialog(owner) != DialogResult.OK)
                    return;
                this.DatabaseFolder.Folder = databaseScriptsFolderForm.SelectedFolder;
            }
        }

        /// <summary>
        /// The workspace check comes first and returns early, so with both names blank only the
        /// workspace error is set and the depot error keeps its earlier value.
        /// </summary>
        internal bool CreateOnServer()
        {
            if (string.IsNullOrWhiteSpace(Workspace))
            {
                WorkspaceNameErrorText = SourceControlSR.WorkspaceEmptyName;
                return false;
            }
            WorkspaceNameErrorText = null;
            if (!Validate(ValidationType.Browse))
                return false;
            // The using block disposes the client on every return path, including the early
            // "already exists" return and the catch.
            using (var client = new PerforceClient(PerforceWorkspaceHelper.CloneForConnection(_repositoryInfo)))
            {
                try
                {
                    client.Connect();

                    foreach (var workspace in client.WorkspaceHelper.GetWorkspaces(true))
                    {
                        // The comparison ignores case, so typing "Dev" is rejected when a
                        // workspace named "dev" already exists.
                        if(String.Compare(workspace.Name, Workspace, StringComparison.InvariantCultureIgnoreCase) == 0 )
                        {
                            WorkspaceNameErrorText = String.Format(System.Globalization.CultureInfo.CurrentCulture,
                                SourceControlSR.WorkspaceAlreadyExists, Workspace);
                            return false;
                        }
                    }

                    WorkspaceNameErrorText = null;
                    var localFolderCandidate = VersionControlUtils.GetNewRepositoryLocalFolder();
                
                    // The connection ran on a copy, but the workspace is created from
                    // _repositoryInfo itself, which holds the workspace name entered here.
                    client.WorkspaceHelper.CreateWorkspace(_repositoryInfo, localFolderCandidate);
                    return true;
                }
                catch (Exception ex)
                {
                    // Any failure while connecting, listing or creating goes to the shared
                    // exception handler, and the method returns false.
                    ServiceManager.HandleException(this, ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Only the Browse type checks anything (a non-blank depot); any other type returns true.
        /// </summary>
        private bool Validate(ValidationType validationType)
        {
            bool ok = true;
            if (validationType == ValidationType.Browse)
            {
                if (String.IsNullOrWhiteSpace(this.Depot))
                {
                    this.DepotNameErrorText = SourceControlSR.DepotEmpty;
                    ok = false;
                }
                else
                {
                    this.DepotNameErrorText = null;
                }
            }

            return ok;
        }
    }
}
