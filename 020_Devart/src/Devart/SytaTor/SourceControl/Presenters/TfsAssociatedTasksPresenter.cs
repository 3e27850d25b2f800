/*
 * Builds an editable list of TFS work-item associations for a source-control model and writes the
 * chosen ones back into the model's property bag. The outer view model asks the server for
 * projects, stored queries and work items to offer as choices, and it holds a BindingList of row
 * view models. Each row turns its selected task text into a numeric id and its association type
 * string into an enum value. AcceptChanges refills the dictionary kept under the
 * "TfsAssociatedTasks" key in model.Properties with one entry per chosen work item.
 */
using Devart.SytaTor.SourceControl.Presenters;
using Devart.SytaTor.VersionControl;
using Devart.Shell;
using Devart.Shell.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Devart.SytaTor.SourceControl.Presenters
{
    internal class TfsAssociatedTasksViewModel: Devart.Shell.Common.ViewModelBase
    {
        public TfsAssociatedTasksViewModel(SourceControlModel model)
        {
            this.model = model;
            // Reading through the Dictionary property creates the entry if it is missing. After
            // construction the key therefore always exists and holds an empty dictionary, and any
            // associations stored earlier for this model are dropped.
            Dictionary.Clear();
        }

        private Devart.SytaTor.VersionControl.IVersionControlClientManager versionControlClientManager;

        public BindingList<TfsAssociatedTaskViewModel> Tasks
        {
            get
            {
                if (tasks == null)
                {
                    tasks = new BindingList<TfsAssociatedTaskViewModel>();
                    // Forwarding ListChanged as a "Tasks" property change means bindings to this
                    // property are notified on adds, removals and other list changes.
                    tasks.ListChanged += delegate { OnPropertyChanged("Tasks"); };
                }
                return tasks;
            }
        }

        private Dictionary<int, WorkItemAssociation> Dictionary
        {
            get
            {
                // Later reads cast the stored object. If something else put a different type under
                // this key, the cast throws InvalidCastException.
                if (!model.Properties.ContainsKey("TfsAssociatedTasks"))
                {
                    model.Properties["TfsAssociatedTasks"] = new Dictionary<int, WorkItemAssociation>();
                }
                return (Dictionary<int, WorkItemAssociation>)model.Properties["TfsAssociatedTasks"];
            }
        }

        private Devart.SytaTor.VersionControl.IVersionControlClientManager VersionControlClientManager
        {
            get
            {
                if (versionControlClientManager == null)
                {
                    // The manager is resolved from the service container on first use and then
                    // cached for this instance.
                    versionControlClientManager = ServiceManager.Container.Resolve<Devart.SytaTor.VersionControl.IVersionControlClientManager>();
                }
                return versionControlClientManager;
            }
        }

        public string[] GetAvailableProjects()
        {
            // This lookup creates its own client and disposes it in finally. The other lookups
            // borrow a client from the manager and hand it back with ReleaseClient. A failure in
            // Connect still disposes the client before the exception propagates.
            TfsClient client = new TfsClient(model.Link.RepositoryInfo);
            try
            {
                client.Connect();
                return client.GetProjects().ToArray();
            }
            finally
            {
                client.Dispose();
            }
        }

        public string[] GetAvailableQueries(string projectName)
        {
            IVersionControlClient client = VersionControlClientManager.GetClient(model.Link.RepositoryInfo);
            try
            {
                // The cast assumes the manager returns a client that implements ITfsClient.
                // Otherwise it throws InvalidCastException, and the finally block still releases
                // the client.
                return ((ITfsClient)client).GetQueries(projectName).ToArray();
            }
            finally
            {
                VersionControlClientManager.ReleaseClient(client);
            }
        }

        public string[] GetAvailableTasks(string queryName, string projectName)
        {
            IVersionControlClient client = VersionControlClientManager.GetClient(model.Link.RepositoryInfo);
            try
            {
                return ((ITfsClient)client).GetWorkItemsFromQuery(queryName, projectName).ToArray();
            }
            finally
            {
                VersionControlClientManager.ReleaseClient(client);
            }
        }

        public string[] GetAvailableAssociationTypes()
        {
            // Only these two names are offered. AssociationTypeString parses them back with
            // Enum.Parse.
            return new string[] { WorkItemAssociation.Associated.ToString(), WorkItemAssociation.Resolved.ToString() };
        }

        public void AcceptChanges()
        {
            // Clearing first keeps rows deleted since the last accept from leaving stale entries
            // behind.
            Dictionary.Clear();
            // Rows whose work item was never chosen keep Task at 0 and are skipped. Two rows with
            // the same number store one entry, holding the later row's association type.
            foreach (TfsAssociatedTaskViewModel task in Tasks.Where(task => task.Task > 0))
            {
                Dictionary[task.Task] = task.AssociationType;
            }
        }

        private BindingList<TfsAssociatedTaskViewModel> tasks;
        private SourceControlModel model;
    }

    internal class TfsAssociatedTaskViewModel : Devart.Shell.Common.ViewModelBase
    {
        public string Project
        {
            get
            {
                return project;
            }
            set
            {
                if (Project == value)
                {
                    return;
                }
                project = value;
                OnPropertyChanged("Project");
            }
        }

        public string Query
        {
            get
            {
                return query;
            }
            set
            {
                if (Query == value)
                {
                    return;
                }
                query = value;
                OnPropertyChanged("Query");
            }
        }

        public string TaskString
        {
            get
            {
                return taskString;
            }
            set
            {
                Guard.ArgumentNotNullOrEmpty(value, "value");
                if (TaskString == value)
                {
                    return;
                }

                // The text before the first space is the id, so "42 Fix login" gives 42. A value
                // without a space is parsed whole. If int.Parse throws FormatException, neither
                // task nor taskString has been changed yet.
                string taskIdString = value.Split(new char[] { ' ' }, 2)[0];
                task = int.Parse(taskIdString);
                taskString = value;

                OnPropertyChanged("TaskString");
            }
        }

        /// <summary>
        /// Task has no setter and changes only when TaskString is set. It is hidden from property
        /// browsing.
        /// </summary>
        [Browsable(false)]
        public int Task
        {
            get
            {
                return task;
            }
        }

        public string AssociationTypeString
        {
            get
            {
                return associationType.ToString();
            }
            set
            {
                if (AssociationTypeString == value)
                {
                    return;
                }
                // Enum.Parse here is case-sensitive. An unknown name throws ArgumentException and
                // leaves the stored type unchanged. Until this setter runs, the field holds the
                // enum's default value.
                associationType = (WorkItemAssociation)Enum.Parse(typeof(WorkItemAssociation), value);
                OnPropertyChanged("AssociationTypeString");
            }
        }

        [Browsable(false)]
        public WorkItemAssociation AssociationType
        {
            get
            {
                return associationType;
            }
        }

        private string project;
        private string query;
        private int task;
        private string taskString;
        private WorkItemAssociation associationType;
    }
}
