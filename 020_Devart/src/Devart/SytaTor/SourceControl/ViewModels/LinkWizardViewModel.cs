/*
 * Backs the wizard that links a database to version control by editing a
 * DatabaseToVersionControlLink. Connection and Database write into the link as soon as they
 * change. The chosen workflow and repository stay in the view model and reach the link only
 * through UpdateModel. The repository is picked through a RepositoryManagerViewModel; when its
 * RepositoryViewModel changes, the cached local folder is cleared so LocalFolder is worked out
 * again for the new repository.
 */
using System;
using System.ComponentModel;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.SourceControl.ViewModels
{
    internal class LinkWizardViewModel : ViewModelBase, IDisposable
    {
        private DatabaseToVersionControlLink link;
        /// <summary>
        /// Nullable, so neither workflow option is chosen until one is set; while it is null both
        /// bool views return false.
        /// </summary>
        private DatabaseDevelopmentModelType? workflow;
        private IDataConnectionService dataConnectionService;
        private RepositoryManagerViewModel repositoryManagerViewModel;
        private string sourceFolder;
        private IDataConnection connection;

        public LinkWizardViewModel(DatabaseToVersionControlLink link)
        {
            this.link = link;
            this.workflow = link.WorkflowType;
            this.repositoryManagerViewModel = new RepositoryManagerViewModel();
            this.repositoryManagerViewModel.PropertyChanged += new PropertyChangedEventHandler(OnRepositoryModelViewChanged);
            // Preselects, by name, the repository the link already refers to.
            if (link.RepositoryInfo != null)
            {
                this.RepositoryManagerViewModel.RepositoryName = link.RepositoryInfo.Name;
            }
            this.dataConnectionService = ServiceManager.GetService<IDataConnectionService>();
        }

        void OnRepositoryModelViewChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RepositoryViewModel")
            {
                // Drops the cached folder, so the next read of LocalFolder derives it from the
                // newly selected repository.
                sourceFolder = null;
            }
        }

        public void Dispose()
        {
            if (this.repositoryManagerViewModel != null)
            {
                // Unsubscribing before disposal stops the manager from calling back into this view
                // model.
                this.repositoryManagerViewModel.PropertyChanged -= new PropertyChangedEventHandler(OnRepositoryModelViewChanged);
                this.repositoryManagerViewModel.Dispose();
                this.repositoryManagerViewModel = null;
            }
        }


        public RepositoryManagerViewModel RepositoryManagerViewModel { get { return this.repositoryManagerViewModel; } }
        public RepositoryViewModel RepositoryViewModel { get { return this.RepositoryManagerViewModel.RepositoryViewModel; } set { this.RepositoryManagerViewModel.RepositoryViewModel = value; } }



        [Bindable(true)]
        public object Connection
        {
            get { return this.connection; }
            set
            {
                if (this.connection != value)
                {
                    // Binding can pass DBNull for an empty selection, which is treated like null.
                    // Any other value must be an IDataConnection.
                    this.connection = value == DBNull.Value ? null : (IDataConnection)value;
                    // Clearing the connection blanks the connection string and name but keeps the
                    // link's current provider.
                    if (this.connection == null) this.link.UpdateConnection(string.Empty, string.Empty, this.link.Provider);
                    else link.UpdateConnection(this.connection.ConnectionSupport.ConnectionString, this.connection.Name, this.connection.Provider);
                    OnPropertyChanged("Connection");
                }
            }
        }

        [Bindable(true)]
        public string Database
        {
            get { return this.link.Database; }

            set
            {
                if (this.link.Database == value) return;
                this.link.Database = value;
                this.OnPropertyChanged("Database");
            }
        }

        [Bindable(true)]
        public bool SharedWorkflow
        {
            get { return workflow.HasValue && workflow.Value == DatabaseDevelopmentModelType.Shared; }
            set
            {
                // The two bool properties are complementary views of one field. Setting
                // SharedWorkflow to false selects Dedicated rather than clearing the choice.
                workflow = value ? DatabaseDevelopmentModelType.Shared : DatabaseDevelopmentModelType.Dedicated;
                OnPropertyChanged(SharedWorkflowProperty);
            }
        }

        [Bindable(true)]
        public bool DedicatedWorkflow
        {
            get { return workflow.HasValue && workflow.Value == DatabaseDevelopmentModelType.Dedicated; }
            set
            {
                workflow = value ? DatabaseDevelopmentModelType.Dedicated : DatabaseDevelopmentModelType.Shared;
                OnPropertyChanged(DedicatedWorkflowProperty);
            }
        }

        public static readonly string SharedWorkflowProperty = "SharedWorkflow";
        public static readonly string DedicatedWorkflowProperty = "DedicatedWorkflow";


        public DatabaseDevelopmentModelType? Workflow
        {
            get { return workflow; }
            set
            {
                workflow = value;
                // Example: Workflow = Shared sets DedicatedWorkflow to false, which stores Shared,
                // and then SharedWorkflow to true, which stores Shared again. The field ends at
                // Shared and both flags raise notifications.
                if (workflow.HasValue)
                {
                    DedicatedWorkflow = workflow.Value == DatabaseDevelopmentModelType.Dedicated;
                    SharedWorkflow = workflow.Value == DatabaseDevelopmentModelType.Shared;
                }
                else
                {
                    // With no value, the flag setters cannot be used because each would store a
                    // workflow. Both notifications are raised directly instead, so both bound
                    // flags read false.
                    OnPropertyChanged(DedicatedWorkflowProperty);
                    OnPropertyChanged(SharedWorkflowProperty);
                }
            }
        }
        public string LocalFolder
        {
            get
            {
                // The first read caches a folder: the repository's own local folder if it has one,
                // otherwise a new one from VersionControlUtils. Later reads return the cache until
                // the repository changes.
                if (string.IsNullOrEmpty(sourceFolder)) // sets local folder if it is empty
                {
                    if (!string.IsNullOrEmpty(this.RepositoryViewModel.RepositoryInfo.LocalFolder))
                    {
                        sourceFolder = this.RepositoryViewModel.RepositoryInfo.LocalFolder;
                    }
                    else
                    {
                        sourceFolder = VersionControlUtils.GetNewRepositoryLocalFolder();
                    }
                }
                return sourceFolder;
            }
        }

        public string SourceFolderPath
        {
            get { return link.SourceFolderPath; }
        }

        public DatabaseToVersionControlLink UpdateModel()
        {
            if (workflow.HasValue)
                link.WorkflowType = workflow.Value;
            // Stores a clone, so later edits to the wizard's repository do not reach the link, and
            // then sets the folder on that clone. A null workflow leaves the link's earlier type
            // in place.
            link.RepositoryInfo = (IRepositoryInfo)((ICloneable)RepositoryViewModel.RepositoryInfo).Clone();
            link.RepositoryInfo.LocalFolder = LocalFolder;
            return link;
        }
    }
}
