/*
 * Backs the Perforce workspace editor. Workspace and Depot are bindable properties that read and
 * write straight through to the held PerforceRepositoryInfo, and editing either one clears its own
 * error text. BrowseFolder and ValidateAndCreateWorkspace both run the depot check in Validate
 * before they open a connection or a dialog. The folder picked by browsing goes to a
 * WorkspaceFolderViewModel, which shares the same repository info object. RepositoryInfo must be
 * set before the bound properties are read, because they use it without a null check.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Windows.Forms;
using AidQtRQVdBVB9XN9sui;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Shell.UI.Forms;
using yRu8hMNZP8p5nyg4Ws;

#endregion

namespace PerforceRepositoryViews
{
    internal class PerforceWorkspaceViewModel : IRepositoryEditorViewModel
    {
        private string workspaceNameErrorText;
        private string depotNameErrorText;
        private PerforceRepositoryInfo perforceRepositoryInfo;
        private WorkspaceFolderViewModel workspaceFolderViewModel;

        /// <summary>
        /// The folder view model is created here so that GetWorkspaceFolderViewModel returns an
        /// object before RepositoryInfo is ever assigned.
        /// </summary>
        public PerforceWorkspaceViewModel(IIocContainer iocContainer) : base(iocContainer)
        {
            SetWorkspaceFolderViewModel(new WorkspaceFolderViewModel());
        }

        public override IRepositoryInfo RepositoryInfo
        {
            get => GetRepositoryInfo();
            // The explicit cast throws InvalidCastException for any other IRepositoryInfo type.
            // The same instance is then handed to the folder view model, so both view models edit
            // one object.
            set
            {
                SetRepositoryInfo((PerforceRepositoryInfo)value);
                GetWorkspaceFolderViewModel().RepositoryInfo = value;
            }
        }

        public PerforceRepositoryInfo GetRepositoryInfo()
        {
            return perforceRepositoryInfo;
        }

        private void SetRepositoryInfo(PerforceRepositoryInfo value)
        {
            perforceRepositoryInfo = value;
        }

        public WorkspaceFolderViewModel GetWorkspaceFolderViewModel()
        {
            return workspaceFolderViewModel;
        }

        private void SetWorkspaceFolderViewModel(WorkspaceFolderViewModel value)
        {
            workspaceFolderViewModel = value;
        }

        [Bindable(true)]
        public string Workspace
        {
            get => GetRepositoryInfo().Workspace;
            set
            {
                // A change is raised only when the value really differs. Clearing
                // WorkspaceNameErrorText lets a stale message disappear as soon as the user types.
                if (GetRepositoryInfo().Workspace != value)
                {
                    GetRepositoryInfo().Workspace = value;
                    WorkspaceNameErrorText = null;
                    OnPropertyChanged(nameof(Workspace));
                }
            }
        }

        [Bindable(true)]
        public string WorkspaceNameErrorText
        {
            get => workspaceNameErrorText;
            set
            {
                if (workspaceNameErrorText != value)
                {
                    workspaceNameErrorText = value;
                    OnPropertyChanged(nameof(WorkspaceNameErrorText));
                }
            }
        }

        [Bindable(true)]
        public string Depot
        {
            get => GetRepositoryInfo().Depot;
            set
            {
                // This follows the same pattern as Workspace: write through, drop the depot error,
                // then notify.
                if (GetRepositoryInfo().Depot != value)
                {
                    GetRepositoryInfo().Depot = value;
                    DepotNameErrorText = null;
                    OnPropertyChanged(nameof(Depot));
                }
            }
        }

        [Bindable(true)]
        public string DepotNameErrorText
        {
            get => depotNameErrorText;
            set
            {
                if (depotNameErrorText != value)
                {
                    depotNameErrorText = value;
                    OnPropertyChanged(nameof(DepotNameErrorText));
                }
            }
        }

        /// <summary>
        /// Only Browse validation checks anything, and it checks only that the depot is not blank.
        /// Every other ValidationType returns true and leaves DepotNameErrorText as it was.
        /// </summary>
        public override bool Validate(ValidationType validationType)
        {
            var isValid = true;

            if (validationType == ValidationType.Browse)
            {
                if (string.IsNullOrWhiteSpace(Depot))
                {
                    DepotNameErrorText = SourceControlSR.DepotEmpty;
                    isValid = false;
                }
                else
                    DepotNameErrorText = null;
            }

            return isValid;
        }

        public void BrowseFolder(IWin32Window window)
        {
            if (!Validate(ValidationType.Browse))
                return;

            // The dialog gets the object returned by CloneForConnection, with Depot set to the
            // value entered here and Workspace emptied.
            var currentRepositoryInfo = PerforceWorkspaceHelper.CloneForConnection(GetRepositoryInfo());
            currentRepositoryInfo.Depot = GetRepositoryInfo().Depot;
            currentRepositoryInfo.Workspace = string.Empty;
            using (var repositoryFolderForm = new DatabaseScriptsFolderForm(GetSourceControlProvider(), currentRepositoryInfo))
            {
                // The folder is written only when the dialog returns OK. Cancelling leaves the
                // current folder unchanged.
                if (repositoryFolderForm.ShowDialog(window) == System.Windows.Forms.DialogResult.OK)
                    GetWorkspaceFolderViewModel().Folder = repositoryFolderForm.SelectedFolder;
            }
        }

        /// <summary>
        /// The checks run in order and stop at the first failure. A blank name returns before the
        /// depot is checked, so only the name error is shown then. An existing workspace named
        /// "dev" rejects an entry of "Dev", because the comparison ignores case.
        /// </summary>
        internal bool ValidateAndCreateWorkspace()
        {
            if (string.IsNullOrWhiteSpace(Workspace))
            {
                WorkspaceNameErrorText = SourceControlSR.WorkspaceEmptyName;
                return false;
            }

            WorkspaceNameErrorText = null;

            if (!Validate(ValidationType.Browse))
                return false;

            // The using block disposes the client on every return path, including the early return
            // for a duplicate name.
            using (var client = new PerforceClient(PerforceWorkspaceHelper.CloneForConnection(GetRepositoryInfo())))
            {
                client.Connect();

                foreach (var workspace in client.WorkspaceHelper.GetWorkspaces(true))
                {
                    if (string.Compare(workspace.Name, Workspace, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        WorkspaceNameErrorText = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                            SourceControlSR.WorkspaceAlreadyExists, Workspace);
                        return false;
                    }
                }

                WorkspaceNameErrorText = null;
                // The workspace is created in a fresh local folder from
                // GetNewRepositoryLocalFolder, after the duplicate scan has found no clash.
                var workspaceFolder = VersionControlUtils.GetNewRepositoryLocalFolder();
                client.WorkspaceHelper.CreateWorkspace(GetRepositoryInfo(), workspaceFolder);

                return true;
            }
        }
    }
}
