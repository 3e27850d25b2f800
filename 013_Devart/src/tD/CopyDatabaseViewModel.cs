/*
 * Backs a screen that copies databases from a source connection to a target connection. Setting
 * the source fills Items with the source server's non-system databases. Setting the target, or
 * reloading the source while a target is set, gives each item a target name that does not clash.
 * CopyAsync passes the included items to a lazily created GkD and tracks overall progress on a
 * 0–550 scale. The copier's progress and error callbacks are moved onto the thread of
 * ServiceManager.SyncInvoke before they touch Items. Options are a clone of the global
 * "CopyDatabase" group, taken again on construction, on Refresh and when the options dialog
 * returns OK.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Layout;
using Devart.ComponentModel.MVVM;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.SytaTor.SchemaTools.CopyDatabase;
using Devart.Shell;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace tD
{
    class CopyDatabaseViewModel : ViewModelBase, ckl, ICopyDatabaseErrorReporter
    {
        private readonly BindingList<vk6> items = new BindingList<vk6>();
        private IDataConnectionSupport sourceConnection;
        private IDataConnectionSupport targetConnection;
        /// <summary>
        /// Pending selection of source databases; ApplyDatabaseSelection applies it to Items and
        /// then resets it to null, so it is used once.
        /// </summary>
        private IEnumerable<DatabaseSelection> databasesToSelect;
        /// <summary>
        /// Set to 0 by Refresh and to 50 when a copy starts, raised by ProgressStep for each item
        /// that completes or fails, and set to 550 when the copy ends.
        /// </summary>
        private int generalProgress;
        private rkF copyModel;
        private GkD copier;
        private bool isCopying;
        private TimeSpan elapsed;
        private int progressStep;
        public CopyDatabaseViewModel()
        {
            copyModel = new rkF();
            copyModel.Options = (CopyDatabaseOptions)((ICloneable)ServiceManager.Options.GetOptionGroup("CopyDatabase")).Clone();
        }
        /// <summary>
        /// A new source reloads Items from scratch, so earlier choices are lost unless
        /// DatabasesToSelect is set afterwards.
        /// </summary>
        public IDataConnectionSupport SourceConnection { get => sourceConnection; set { if (SetPropertyValue(ref sourceConnection, value, ReferenceEquals, nameof(SourceConnection))) { copyModel.SourceConnection = sourceConnection; RefreshDatabases(true); } } }
        /// <summary>
        /// A new target keeps the current items and only recomputes their target names.
        /// </summary>
        public IDataConnectionSupport TargetConnection { get => targetConnection; set { if (SetPropertyValue(ref targetConnection, value, ReferenceEquals, nameof(TargetConnection))) { copyModel.TargetConnection = targetConnection; RefreshDatabases(false); } } }
        public bool IsCopying { get => isCopying; private set => isCopying = value; }
        public TimeSpan Elapsed { get => elapsed; private set => elapsed = value; }
        public BindingList<vk6> Items => items;
        public IEnumerable<DatabaseSelection> DatabasesToSelect
        {
            get => databasesToSelect;
            set
            {
                // Applied at once only when non-empty, which needs SourceConnection to be set or
                // VerifyNotNull throws. The null written back by ApplyDatabaseSelection passes
                // through here again but does not apply it a second time.
                if (SetPropertyValue(ref databasesToSelect, value, ReferenceEquals, nameof(DatabasesToSelect)) && !DatabasesToSelect.IsNullOrEmpty())
                {
                    ApplyDatabaseSelection();
                }
            }
        }
        public int GeneralProgress { get => generalProgress; set => SetPropertyValue(ref generalProgress, value); }
        private int ProgressStep { get => progressStep; set => progressStep = value; }
        /// <summary>
        /// Created on first use, with this view model passed for both constructor arguments.
        /// </summary>
        private GkD Copier
        {
            get
            {
                if (copier == null)
                {
                    copier = new GkD(this, this);
                }
                return copier;
            }
        }
        private ISchemaObjectNameConverter NameConverter
        {
            get
            {
                // Comparisons use the converter registered for the source connection's provider;
                // this throws while SourceConnection is null.
                Guid provider = Devart.ComponentModel.Argument.VerifyNotNull<IDataConnectionSupport>(SourceConnection, nameof(SourceConnection)).Provider;
                return ServiceManager.GetContainer(provider).Resolve<ISchemaObjectNameConverter>(Array.Empty<object>());
            }
        }
        public async Task CopyAsync()
        {
            copyModel.Eka(Items.Where(vm => vm.Included).Select(vm => vm.Model).ToList());
            // Returns without touching IsCopying, progress or connections when no item is
            // included.
            if (copyModel.ckO().Count == 0)
            {
                return;
            }
            IsCopying = true;
            // Integer division: for 3 items the step is 166, so progress reaches 50 + 3·166 = 548
            // before the finally block sets 550. With more than 500 items the step is 0.
            ProgressStep = 500 / copyModel.ckO().Count;
            GeneralProgress = 50;
            DateTime startTime = DateTime.Now;
            try
            {
                // Both connections are opened inside try, so a failing Open still runs the finally
                // block below.
                copyModel.SourceConnection.Open();
                copyModel.TargetConnection.Open();
                await Copier.ikZ(copyModel);
            }
            finally
            {
                // Runs after success, failure or a thrown exception. It clears the list handed to
                // the copier and measures Elapsed from the start time taken above.
                GeneralProgress = 550;
                copyModel.ckO().Clear();
                Elapsed = TimeSpan.FromTicks(DateTime.Now.Ticks - startTime.Ticks);
                IsCopying = false;
            }
        }
        public void Stop()
        {
            // Forwards to the copier; creates one if none exists yet.
            Copier.ak0();
        }
        public void Refresh()
        {
            GeneralProgress = 0;
            // Captures the included items into the backing field, bypassing the setter. The
            // selection is therefore applied after the reload below, not to the old items. If
            // SourceConnection is null, nothing reloads and the selection stays pending.
            databasesToSelect = Items.Where(itemVm => itemVm.Included).Select(itemVm => new DatabaseSelection() { SourceDatabase = itemVm.SourceDatabase, IncludeData = itemVm.IncludeData, DropIfExists = itemVm.DropIfExists }).ToArray();
            RefreshDatabases(true);
            copyModel.Options = (CopyDatabaseOptions)((ICloneable)ServiceManager.Options.GetOptionGroup("CopyDatabase")).Clone();
        }
        public void ShowOptions(IWin32Window owner)
        {
            using (CopyDatabaseOptionsForm form = new CopyDatabaseOptionsForm())
            {
                if (form.ShowDialog(owner) == DialogResult.OK)
                {
                    // The dialog's result is only picked up by cloning the global option group
                    // again.
                    copyModel.Options = (CopyDatabaseOptions)((ICloneable)ServiceManager.Options.GetOptionGroup("CopyDatabase")).Clone();
                }
            }
        }
        /// <summary>
        /// With no source, nothing happens. Target names are assigned only when a target exists,
        /// and reloadSource chooses whether Items are rebuilt first.
        /// </summary>
        private void RefreshDatabases(bool reloadSource)
        {
            if (SourceConnection == null)
            {
                return;
            }
            if (reloadSource)
            {
                LoadSourceDatabases();
            }
            if (TargetConnection != null)
            {
                AssignTargetDatabases();
            }
        }
        private void LoadSourceDatabases()
        {
            Items.Clear();
            copyModel.SourceConnection.Open();
            IDbObjectCache cache = ServiceManager.GetContainer(copyModel.SourceConnection.Provider).Resolve<IDbObjectCache>(Array.Empty<object>());
            // Resets the cache first so databases created or dropped since the last load are seen.
            cache.ResetDatabaseNamesCache(SourceConnection);
            IEnumerable<string> databaseNames = cache.GetDatabaseNames(SourceConnection);
            foreach (string databaseName in databaseNames)
            {
                if (!copyModel.SourceConnection.ServerInformation.IsSystemDatabase(databaseName, false))
                {
                    vk6 item = new vk6(new CopyDatabaseItemModel() { SourceDatabase = databaseName });
                    Items.Add(item);
                }
            }
            // Reapplies any pending selection to the newly built items.
            ApplyDatabaseSelection();
        }
        private void ApplyDatabaseSelection()
        {
            Devart.ComponentModel.Argument.VerifyNotNull<IDataConnectionSupport>(SourceConnection, nameof(SourceConnection));
            if (DatabasesToSelect.IsNullOrEmpty())
            {
                return;
            }
            ISchemaObjectNameConverter converter = NameConverter;
            foreach (var item in Items)
            {
                // Matches names with the provider's converter, so case rules follow the provider.
                // An unmatched item has all three flags cleared.
                DatabaseSelection selected = DatabasesToSelect.FirstOrDefault(selection => converter.Compare(item.SourceDatabase, selection.SourceDatabase) == 0);
                if (selected != null)
                {
                    item.Included = true;
                    item.IncludeData = selected.IncludeData;
                    item.DropIfExists = selected.DropIfExists;
                }
                else
                {
                    item.Included = item.IncludeData = item.DropIfExists = false;
                }
            }
            DatabasesToSelect = null;
        }
        private void AssignTargetDatabases()
        {
            copyModel.TargetConnection.Open();
            IDbObjectCache cache = ServiceManager.GetContainer(copyModel.TargetConnection.Provider).Resolve<IDbObjectCache>(Array.Empty<object>());
            cache.ResetDatabaseNamesCache(copyModel.TargetConnection);
            IEnumerable<string> targetDatabases = cache.GetDatabaseNames(copyModel.TargetConnection);
            ISchemaObjectNameConverter converter = NameConverter;
            foreach (vk6 item in Items)
            {
                // Renaming example: source "Sales" with "Sales" on the target. The first pass
                // leaves counter null and gives "Sales_copy". If that also exists, counter becomes
                // 1, giving "Sales_copy1", then "Sales_copy2", and so on.
                string suffix = null;
                int? counter = null;
                string targetName = item.SourceDatabase;
                // A name also clashes when another item already has it as TargetDatabase, so no
                // two items share a target name.
                while (targetDatabases.Any(targetDatabase => converter.Compare(targetName, targetDatabase) == 0) || Items.Where(itemVm => itemVm != item).Any(itemVm => converter.Compare(targetName, itemVm.TargetDatabase) == 0))
                {
                    if (!string.IsNullOrEmpty(suffix))
                    {
                        counter = (!counter.HasValue ? 1 : counter + 1);
                    }
                    suffix = "_copy" + counter;
                    targetName = item.SourceDatabase + suffix;
                }
                // Passes the suffix (null when there was no clash), whether source and target are
                // the same server, and the string comparison that matches the target's case
                // sensitivity.
                item.bk4(suffix, SourceConnection.ServerIdentity == TargetConnection.ServerIdentity, TargetConnection.ServerInformation.IsDatabaseNameCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
                // Resets the item's progress to Pending at 0.
                item.Progress = new LkR(kkY.Pending, 0);
            }
        }
        public void OnProgress(CopyDatabaseItemModel model, LkR progress)
        {
            Action action = delegate
            {
                // First throws if the model has no matching item in Items.
                vk6 item = Items.First(vm => vm.Model == model);
                item.Progress = progress;
                if (progress.Skq() == kkY.Completed || progress.Skq() == kkY.Failed)
                {
                    GeneralProgress += ProgressStep;
                }
            };
            // From another thread, BeginInvoke queues the update and returns without waiting; on
            // the sync thread, the update runs at once.
            if (((ISynchronizeInvoke)ServiceManager.SyncInvoke).InvokeRequired)
            {
                ((ISynchronizeInvoke)ServiceManager.SyncInvoke).BeginInvoke(action, null);
            }
            else
            {
                action();
            }
        }
        public void ReportError(CopyDatabaseItemModel model, ErrorCategory category, string message)
        {
            Action action = delegate
            {
                vk6 item = Items.First(vm => vm.Model == model);
                // Appends the category and message to the matching item's errors, using the same
                // thread marshalling as OnProgress.
                item.Errors.Add(new Tuple<ErrorCategory, string>(category, message));
            };
            if (((ISynchronizeInvoke)ServiceManager.SyncInvoke).InvokeRequired)
            {
                ((ISynchronizeInvoke)ServiceManager.SyncInvoke).BeginInvoke(action, null);
            }
            else
            {
                action();
            }
        }
    }
}
