/*
 * Feeds a version-control history view with two data tables, one of revisions and one of files
 * changed in the selected revisions, and loads the two texts to compare for a chosen file. Start
 * builds two asynchronous helpers. The first loads history, describes changesets and reads source
 * texts. The second reads target texts, on a copy of the repository info when that info can be
 * cloned. GetRevisions fills the revisions table through OnGetHistoryDone, GetRevisionItems fills
 * the items table through OnDescribeChangesetDone, and setting CurrentRevisionInstance fills the
 * shared diff info and starts file reads whose handlers report back to the view. The loading
 * operations do nothing before Start, and each one first clears posted errors and cancels work
 * still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.Shell;

namespace SqlChangeAutomation.Extensions
{
    /// <summary>
    /// Represents a class which assists an interaction between <see cref="IHistoryView"/>
    /// and <see cref="IVersionControlClientManager"/> services.
    /// </summary>
    internal class HistoryViewExternals : IDisposable
    {
        /// <summary>
        /// Table of revisions.
        /// </summary>
        private DataTable revisions;
        /// <summary>
        /// Columns of the revisions table; rows are written by column name in OnGetHistoryDone.
        /// </summary>
        private DataColumn revisionsRevisionColumn;
        private DataColumn revisionsDateColumn;
        private DataColumn revisionsAuthorColumn;
        private DataColumn revisionsCommentColumn;
        /// <summary>
        /// Holds the IRevision object itself, so each row carries its revision along with the
        /// displayed values.
        /// </summary>
        private DataColumn revisionsRevisionInstanceColumn;

        /// <summary>
        /// Table of items changed in the selected revisions.
        /// </summary>
        private DataTable revisionItems;
        /// <summary>
        /// Columns of the changed-items table; Operation is typed ChangeType so the selection
        /// setter can cast the cell straight back.
        /// </summary>
        private DataColumn revisionItemsOperationColumn;
        /// <summary>
        /// Change type text as reported by the client; only the single-changeset conversion fills
        /// it, and other rows get an empty string.
        /// </summary>
        private DataColumn revisionItemsNativeOperationColumn;
        private DataColumn revisionItemsPathColumn;
        private DataColumn revisionItemsOldPathColumn;
        /// <summary>
        /// Source and Target hold the two revisions to compare; either may be null, and that side
        /// then gets empty text.
        /// </summary>
        private DataColumn revisionItemsSourceColumn;
        private DataColumn revisionItemsTargetColumn;
        /// <summary>
        /// Row of the changed-items table chosen for comparison; null means nothing is compared.
        /// </summary>
        private DataRow _lastSelection;
        // File text reads started whose completion handler has not run yet.
        private int textsToCome;

        /// <summary>
        /// Represents the error provider used to report messages.
        /// </summary> 
        private IErrorProvider errorProvider;

        /// <summary>
        /// Gets a helper of a loading of history operations in an asynchronous way.
        /// </summary>
        private VersionControlAsyncHelper historyHelper;

        /// <summary>
        /// Gets a helper of a loading of remote files in an asynchronous way.
        /// </summary>
        private VersionControlAsyncHelper remoteTargetFilesHelper;

        /// <summary>
        /// Gets a view.
        /// </summary>
        private readonly IHistoryView view;

        /// <summary>
        /// Gets information about the history to compare between.
        /// </summary>
        private readonly VersionControlHistoryDiffInfo info;

        /// <summary>
        /// Repository path.
        /// </summary>
        private IVersionControlPath path;

        /// <summary>
        /// Gets items for which history is requested.
        /// </summary>
        private IEnumerable<string> items;

        /// <summary>
        /// Gets a value indicating whether no asynchronous operation is currently in progress.
        /// </summary>
        public bool IsIdle
        {
            get
            {
                // Both helpers must be absent or not busy; the file-text handlers use this
                // together with textsToCome to decide when to report.
                return (historyHelper == null || !historyHelper.IsBusy) && (remoteTargetFilesHelper == null || !remoteTargetFilesHelper.IsBusy);
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the helper has been started.
        /// </summary>
        public bool IsStarted
        {
            get { return Started; }
        }

        /// <summary>
        /// Gets or sets the selected revision item row.
        /// </summary>
        public DataRow CurrentRevisionInstance
        {
            get { return _lastSelection; }
            set
            {
                // Ignored before Start and when the same row is set again, so re-selecting a row
                // does not restart its file reads.
                if (!Started || ReferenceEquals(_lastSelection, value))
                {
                    return;
                }

                // Only rows of the changed-items table are accepted, because the reads below use
                // that table's columns.
                if (value != null && revisionItemsSourceColumn.Table.Rows.IndexOf(value) < 0)
                {
                    throw new ArgumentException("Row must belong to revision items table");
                }

                _lastSelection = value;
                // Errors and any work still running for the previous selection are dropped before
                // the new one is shown.
                CleanErrors();
                CancelAsync();

                // A null selection empties both captions, icons and texts without starting any
                // read.
                if (_lastSelection == null)
                {
                    view.SourceCaption = view.TargetCaption = string.Empty;
                    view.SourceImageIndex = view.TargetImageIndex = -1;
                    view.EqualityImage = null;

                    view.CleanFilesText();
                    return;
                }

                // Fills the shared diff info from the row; the file handlers later write the two
                // contents into the same object.
                info.ChangeType = (ChangeType)_lastSelection[revisionItemsOperationColumn.ColumnName];
                info.Target = _lastSelection[revisionItemsTargetColumn.ColumnName] as IRevision;
                info.Source = _lastSelection[revisionItemsSourceColumn.ColumnName] as IRevision;
                info.ItemLocalPath = (string)_lastSelection[revisionItemsPathColumn.ColumnName];
                // For a rename the source text is read from the old path, since the file had that
                // name in the source revision; otherwise both sides use the same path.
                info.SourceFilePath = info.ChangeType == ChangeType.Renamed
                    ? (string)_lastSelection[revisionItemsOldPathColumn.ColumnName]
                    : info.ItemLocalPath;

                //compare text files
                IEnumerable<IRevision> revisions = view.GetSelectedRevisions(true);

                // Icons for the source and target panes and for the equality marker come from the
                // shell image service.
                view.SourceImageIndex = ServiceManager.Images.GetImageIndex(1006, 2438);
                view.TargetImageIndex = ServiceManager.Images.GetImageIndex(1006);
                view.EqualityImage = new Devart.Shell.Drawing.ImageDescriptor(ServiceManager.Images.GetImageIndex(53));

                // A missing source is captioned from the selection: with one revision there is no
                // earlier one to name, otherwise the last selected revision, which the code treats
                // as the oldest, is shown. For a selection [r7, r5] the source caption names r5.
                if (info.Source == null)
                {
                    view.SourceCaption = revisions.Count() == 1 ? SourceControlSR.ChangesHistoryNoRevision : string.Format(CultureInfo.CurrentCulture, SourceControlSR.ChangesHistorySourceTargetCaption, revisions.Last().RevisionId);
                }
                else
                {
                    view.SourceCaption = string.Format(CultureInfo.CurrentCulture, SourceControlSR.ChangesHistorySourceTargetCaption, info.Source.RevisionId);
                }

                // A missing target is captioned with the first selected revision, which the code
                // treats as the newest.
                if (info.Target == null)
                {
                    view.TargetCaption = string.Format(CultureInfo.CurrentCulture, SourceControlSR.ChangesHistorySourceTargetCaption, revisions.First().RevisionId);
                }
                else
                {
                    view.TargetCaption = string.Format(CultureInfo.CurrentCulture, SourceControlSR.ChangesHistorySourceTargetCaption, info.Target.RevisionId);
                }

                // Both sides are requested; GetFilesText drops any side whose revision is null.
                GetFilesText(true, true);
            }
        }

        private bool Started { get; set; }

        /// <summary>
        /// Gets or sets the error provider used to report messages.
        /// </summary>
        internal IErrorProvider ErrorProvider
        {
            get { return errorProvider; }
            set { errorProvider = value; }
        }

        private bool IsMultipleConnectionsAllowed
        {
            // Read from the history helper's repository info, so it is usable only after Start.
            get { return VersionControlUtils.IsMultipleConnectionsAllowed(historyHelper.RepositoryInfo); }
        }

        public HistoryViewExternals(IHistoryView view)
        {
            info = new VersionControlHistoryDiffInfo();
            this.view = view;
            // The tables are built and bound to the view once here; later loads clear and refill
            // them, so the view's binding stays valid.
            InitContentTable();
        }

        public void Start(IRepositoryInfo repository, IEnumerable<string> items = null)
        {
            // Pending work of the previous helpers is cancelled and their handlers detached before
            // the helpers are replaced, so a late answer from them no longer reaches this
            // instance.
            CancelAsync();

            BindHelperEvents(false);

            // The target helper works on the object Clone returns when the repository info
            // supports cloning; the history helper keeps the original.
            ICloneable clone = repository as ICloneable;
            IRepositoryInfo info = clone == null ? repository : (IRepositoryInfo)clone.Clone();

            IVersionControlClientManager clientManager = ServiceManager.Container.Resolve<IVersionControlClientManager>();

            historyHelper = new VersionControlAsyncHelper(repository);
            remoteTargetFilesHelper = new VersionControlAsyncHelper(info);
            BindHelperEvents(true);

            this.path = VersionControlFactory.CreatePath(repository, null);
            // An empty item list is stored as null, which means no path filter is applied to
            // changed items.
            this.items = items == null || !items.Any() ? null : items;
            this.path = VersionControlFactory.CreatePath(repository, null);

            // Started is set only here and never reset, so Start may be called again to switch to
            // another repository.
            Started = true;
        }

        public void CancelAsync()
        {
            // Both helpers are told to cancel before any wait starts, so the two cancellations run
            // together; then the call waits on each in turn.
            if (historyHelper != null)
                historyHelper.Cancel();
            if (remoteTargetFilesHelper != null)
                remoteTargetFilesHelper.Cancel();

            if (historyHelper != null)
                historyHelper.WaitOne();
            if (remoteTargetFilesHelper != null)
                remoteTargetFilesHelper.WaitOne();
        }

        /// <summary>
        /// Performs getting a range of available revisions.
        /// </summary>
        public void GetRevisions()
        {
            if (!IsStarted)
                return;

            // Errors from the last operation are removed and running work stopped before a new
            // history load.
            CleanErrors();
            CancelAsync();

            // No items: one path-less item asks the client for the whole repository's history.
            historyHelper.GetHistoryAsync(items ?? new string[1]);
        }

        /// <summary>
        /// Performs getting information about a revision.
        /// </summary>
        public void GetRevisionItems()
        {
            if (!Started)
                return;

            CleanErrors();
            CancelAsync();

            IEnumerable<IRevision> revisions = view.GetSelectedRevisions(true);
        
            // The comment box, file texts and item rows are cleared at once, so stale content is
            // not shown while the changeset is described.
            view.Comment = string.Empty;
            view.CleanFilesText();
            revisionItems.Clear();
            // With no selection the view is told the load finished with no error, and no request
            // is sent.
            if (revisions == null || revisions.Count() == 0)
            {
                view.OnGetRevisionItemsDone(null);
                return;
            }

            // The comment shown is that of the first selected revision only.
            view.Comment = revisions.First().Comment;

            // All selected revisions are described in one request; the answer arrives in
            // OnDescribeChangesetDone.
            historyHelper.DescribeChangesetAsync(revisions);
        }

        private void CleanErrors()
        {
            // Removes only the entries posted through this instance's error provider; without a
            // provider nothing is removed.
            if (ErrorProvider != null)
            {
                ServiceManager.ErrorList.RemoveErrors(ErrorProvider);
            }
        }

        /// <summary>
        /// Decides which texts to read and on which helper. A side whose revision is null gets
        /// empty text and no read. When the repository does not allow several connections and both
        /// sides are needed, only the source is read here and its handler requests the target
        /// afterwards. For example, an added file reads only the target; an updated file on a
        /// single-connection repository reads the source now and the target later.
        /// </summary>
        private void GetFilesText(bool getSource, bool getTarget)
        {
            if (getSource && info.Source == null)
            {
                getSource = false;
                info.SourceFileContent = string.Empty;
            }

            bool getFilteredTarget = getTarget;
            if (getTarget)
            {
                if (info.Target == null)
                {
                    getFilteredTarget = false;
                    info.TargetFileContent = string.Empty;
                }
                else
                {
                    getFilteredTarget = IsMultipleConnectionsAllowed || !getSource;
                }
            }

            // When neither read is needed, the view gets both texts at once.
            if (!getSource && !getFilteredTarget)
            {
                view.OnGetFilesTextDone(info.GetSourceContent(), info.GetTargetContent());
                return;
            }

            if (getSource)
            {
                historyHelper.GetFileTextAsync(info.SourceFilePath, info.Source == null ? null : info.Source.RevisionId);
                // The counter rises for each read started, and the matching handler lowers it.
                textsToCome++;
            }

            if (getFilteredTarget)
            {
                remoteTargetFilesHelper.GetFileTextAsync(info.ItemLocalPath, info.Target == null ? null : info.Target.RevisionId);
                textsToCome++;
            }
        }

        /// <summary>
        /// Builds items for one changeset: every non-folder item of the first revision, compared
        /// with the second revision when there is one. An added item has no source and a deleted
        /// one no target. Keys are paths, so a path listed twice in the changeset makes
        /// Hashtable.Add throw.
        /// </summary>
        private Hashtable ConvertHistoryPathToCheckInRevisionItems(IList<IRevision> revisions)
        {
            if (revisions == null || revisions.Count == 0)
                throw new ArgumentException("No revisions");
            Hashtable items = new Hashtable();
            // The first entry is taken as the newer revision and the second as the one compared
            // against; with a single revision every source is null.
            IRevision previous = revisions.Count == 1 ? null : revisions[1];
            IRevision current = revisions[0];
            foreach (var item in current.Changeset)
            {
                if (item.ItemType != RevisionItemType.Folder)
                {
                    ChangedItem result = new ChangedItem(item.Path, null, null);
                    result.Source = item.ChangeType == ChangeType.Added ? null : previous;
                    result.Target = item.ChangeType == ChangeType.Deleted ? null : current;
                    result.ChangeType = item.ChangeType;
                    result.NativeOperationType = item.NativeChangeTypeText;
                    result.OldPath = item.ChangeType == ChangeType.Renamed ? item.OldPath : null;
                    items.Add(item.Path, result);
                }
            }

            return items;
        }

        /// <summary>
        /// Builds items over a range of revisions. Each file's source is the oldest selected
        /// revision that touched it and its target the newest later one, and the change type is
        /// then worked out from which of the two exist.
        /// </summary>
        private Hashtable ConvertHistoryPathToRevisionItems(IList<IRevision> revisions)
        {
            if (revisions == null || revisions.Count == 0)
                throw new ArgumentException("Empty revisions list");

            // Reversed so the oldest revision comes first and the loop below walks forward in
            // time.
            revisions = revisions.Reverse().ToList();

            Hashtable items = new Hashtable();

            // Files changed in the oldest revision start with that revision as source and no
            // target yet.
            IRevision revision1 = revisions[0];
            foreach (IRevisionItem revisionItem in revision1.Changeset)
            {
                if (revisionItem.ItemType == RevisionItemType.File)
                {
                    items.Add(revisionItem.Path, new ChangedItem(revisionItem.Path, revision1, null));
                }
            }

            // Each later revision touching a known path becomes its target, overwriting earlier
            // ones, so the target ends as the newest. A path first seen later has no source; a
            // rename keeps its type and old path, and other types are left null to be decided
            // below.
            for (int i = 1; i < revisions.Count; i++)
            {
                IRevision revision = revisions[i];
                foreach (IRevisionItem revisionItem in revision.Changeset)
                {
                    if (revisionItem.ItemType != RevisionItemType.Folder)
                    {
                        ChangedItem item;
                        if (items.ContainsKey(revisionItem.Path))
                        {
                            item = (ChangedItem)items[revisionItem.Path];
                 
                            item.Target = revision;
                        }
                        else
                        {
                            item = new ChangedItem(revisionItem.Path, null, revision);
                            items.Add(revisionItem.Path, item);

                            if (revisionItem.ChangeType == ChangeType.Renamed)
                            {
                                item.ChangeType = ChangeType.Renamed;
                                item.OldPath = revisionItem.OldPath;
                            }
                            else
                            {
                                item.ChangeType = null;
                            }
                        }
                    }
                }
            }

            // With a single revision its files are shown as added, the revision moving from source
            // to target.
            if (revisions.Count == 1)
            {
                foreach (ChangedItem item in items.Values)
                {
                    item.ChangeType = ChangeType.Added;
                    item.Target = item.Source;
                    item.Source = null;
                }
                return items;
            }

            // Example: r1 changes a.sql and old.sql, and r2 changes a.sql and renames old.sql to
            // new.sql. a.sql has source r1 and target r2, so it is Updated; new.sql stays Renamed,
            // old.sql is hidden, and new.sql takes source r1 because the old item's target is
            // null.
            foreach (ChangedItem item in items.Values)
            {
                var changeType = item.ChangeType;
                if (changeType.HasValue && changeType.Value == ChangeType.Renamed
                    && !string.IsNullOrEmpty(item.OldPath) && items.ContainsKey(item.OldPath))
                {
                    ChangedItem old = (ChangedItem)items[item.OldPath];
                    old.Visible = false;
                    item.Source = old.Target ?? old.Source;
                }
                else
                {
                    // Every other item, including a rename whose old path was not seen, is typed
                    // by the revisions it has: no source means Added, no target Deleted, both
                    // Updated.
                    if (item.Source == null)
                    {
                        item.ChangeType = ChangeType.Added;
                    }
                    else if (item.Target == null)
                    {
                        item.ChangeType = ChangeType.Deleted;
                    }
                    else
                    {
                        item.ChangeType = ChangeType.Updated;
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Column names are the keys used when cells are written and read; the IRevision and
        /// ChangeType data types let whole objects and enum values be stored in cells.
        /// </summary>
        private void InitContentTable()
        {
            #region Revisions
            revisionsRevisionColumn = new DataColumn("ColId");
            revisionsRevisionColumn.Caption = SourceControlSR.ChangesHistoryRevision;

            revisionsDateColumn = new DataColumn("ColDate");
            revisionsDateColumn.Caption = SourceControlSR.ChangesHistoryDate;

            revisionsAuthorColumn = new DataColumn("ColAuthor");
            revisionsAuthorColumn.Caption = SourceControlSR.ChangesHistoryAuthor;

            revisionsCommentColumn = new DataColumn("ColComment");
            revisionsCommentColumn.Caption = SourceControlSR.ChangesHistoryComment;

            revisionsRevisionInstanceColumn = new DataColumn("ColRevisionInstance");
            revisionsRevisionInstanceColumn.DataType = typeof(IRevision);

            revisions = new DataTable();
            revisions.Columns.AddRange(new[] { revisionsRevisionColumn, revisionsDateColumn, revisionsAuthorColumn, revisionsCommentColumn, revisionsRevisionInstanceColumn });
            #endregion

            #region HistoryRevisionItems
            revisionItemsOperationColumn = new DataColumn("ColOperation");
            revisionItemsOperationColumn.Caption = SourceControlSR.ChangesHistoryOperation;
            revisionItemsOperationColumn.DataType = typeof(ChangeType);

            revisionItemsNativeOperationColumn = new DataColumn("ColNativeOperation");

            revisionItemsPathColumn = new DataColumn("ColPath");
            revisionItemsPathColumn.Caption = SourceControlSR.ChangesHistoryPath;

            revisionItemsOldPathColumn = new DataColumn("ColOldPath");

            revisionItemsSourceColumn = new DataColumn("ColSource");
            revisionItemsSourceColumn.DataType = typeof(IRevision);

            revisionItemsTargetColumn = new DataColumn("ColTarget");
            revisionItemsTargetColumn.DataType = typeof(IRevision);

            revisionItems = new DataTable();
            revisionItems.Columns.AddRange(new[] { revisionItemsOperationColumn, revisionItemsNativeOperationColumn, revisionItemsPathColumn, revisionItemsOldPathColumn, revisionItemsSourceColumn, revisionItemsTargetColumn });
            #endregion

            view.RevisionsDataSource = revisions;
            view.RevisionItemsDataSource = this.revisionItems;
        }

        /// <summary>
        /// Attaches or detaches all handlers: history, changeset and source-text answers come from
        /// the history helper, target-text answers from the other one. It is called with false
        /// before the helpers are replaced and on Dispose.
        /// </summary>
        private void BindHelperEvents(bool bind)
        {
            if (historyHelper != null)
            {
                if (bind)
                {
                    historyHelper.GetHistoryDone += OnGetHistoryDone;
                    historyHelper.GetFileTextDone += OnGetSourceFileTextDone;
                    historyHelper.DescribeChangesetDone += OnDescribeChangesetDone;
                }
                else
                {
                    historyHelper.GetHistoryDone -= OnGetHistoryDone;
                    historyHelper.GetFileTextDone -= OnGetSourceFileTextDone;
                    historyHelper.DescribeChangesetDone -= OnDescribeChangesetDone;
                }
            }

            if (remoteTargetFilesHelper != null)
            {
                if (bind)
                {
                    remoteTargetFilesHelper.GetFileTextDone += OnGetTargetFileTextDone;
                }
                else
                {
                    remoteTargetFilesHelper.GetFileTextDone -= OnGetTargetFileTextDone;
                }
            }
        }

        /// <summary>
        /// Stops both helpers, then posts a message-type exception to this instance's error
        /// provider, where the next CleanErrors removes it; any other exception, or any exception
        /// when no provider is set, goes to the shell's general handler.
        /// </summary>
        private void OnGetAsyncException(object sender, Exception ex)
        {     
            CancelAsync();

            if (ErrorProvider != null 
                && ServiceManager.GetService<IErrorReportService>().IsMessageException(sender, ex))
            {
                ErrorProvider.AddError(
                    ErrorCategory.Message,
                    ex.Message,
                    null,
                    TextSpan.Empty);
            }
            else   
                ServiceManager.HandleException(sender, ex);
        }

        /// <summary>
        /// A missing item revision counts as success, and callers then go on with whatever data
        /// came back.
        /// </summary>
        private bool IsExceptionIgnorable(Exception ex)
        {
            return ex == null || ex is RevisionItemNotFoundException;
        }

        /// <summary>
        /// Rebuilds the revisions table from a history answer and gives the same history to the
        /// diff info. The view is notified in the finally block, so it hears back after an error,
        /// an empty result or a full load.
        /// </summary>
        private void OnGetHistoryDone(object sender, IRevision[] result, Exception e)
        {
            try
            {
                if (!IsExceptionIgnorable(e))
                {
                    OnGetAsyncException(sender, e);
                    return;
                }

                info.SetHistory(result);

                // Everything is cleared before filling, so an empty result leaves empty tables and
                // no texts.
                revisions.Clear();
                revisionItems.Clear();
                view.CleanFilesText();

                if (result == null || result.Count() == 0)
                {
                    return;
                }

                foreach (IRevision revision in result)
                {
                    DataRow row = revisions.NewRow();
                    row[revisionsRevisionColumn.ColumnName] = revision.RevisionId;
                    row[revisionsDateColumn.ColumnName] = revision.DateTime;
                    row[revisionsAuthorColumn.ColumnName] = revision.UserName;
                    row[revisionsCommentColumn.ColumnName] = revision.Comment;
                    row[revisionsRevisionInstanceColumn.ColumnName] = revision;
                    revisions.Rows.Add(row);
                }
            }
            finally
            {
                view.OnGetRevisionsDone(e);
            }
        }

        /// <summary>
        /// Stores the source text. When several connections are allowed, the target read was
        /// already started alongside it; otherwise this handler starts it.
        /// </summary>
        private void OnGetSourceFileTextDone(object sender, string data, Exception e)
        {
            // Lowered first, so the check in finally counts this read as finished.
            textsToCome--;
            try
            {
                if (IsExceptionIgnorable(e))
                {
                    info.SourceFileContent = data;

                    // This is the second step of the sequential fetch: now that the source is in,
                    // the target is requested on the other helper. The return still runs the
                    // finally block, but the target read has just started, so the view waits for
                    // the target callback.
                    if (!IsMultipleConnectionsAllowed)
                    {
                        GetFilesText(false, true);
                        return;
                    }
                }
                else
                {
                    // An error stops both helpers; the finally check still runs and reports to the
                    // view once nothing is busy and no read is pending.
                    OnGetAsyncException(sender, e);
                }
            }
            finally
            {
                // Each completion handler reports to the view only once both helpers are idle and
                // every read started has delivered its text (a helper is idle before its handler
                // runs). The view is therefore updated a single time after the last of the two
                // reads finishes, whichever one that is.
                if (IsIdle && textsToCome == 0)
                {
                    view.OnGetFilesTextDone(info.GetSourceContent(), info.GetTargetContent());
                }
            }
        }

        private void OnGetTargetFileTextDone(object sender, string data, Exception e)
        {
            // Counted the same way as the source handler; the target text never starts a further
            // read.
            textsToCome--;
            try
            {
                if (IsExceptionIgnorable(e))
                {
                    info.TargetFileContent = data;
                }
                else
                {
                    OnGetAsyncException(sender, e);
                }
            }
            finally
            {
                if (IsIdle && textsToCome == 0)
                {
                    view.OnGetFilesTextDone(info.GetSourceContent(), info.GetTargetContent());
                }
            }
        }

        /// <summary>
        /// Turns described revisions into changed-item rows. Several revisions that match the whole
        /// current selection go through the range conversion; a single revision, or an answer whose
        /// count no longer matches the selection, goes through the single-changeset conversion.
        /// </summary>
        private void OnDescribeChangesetDone(object sender, IRevision[] desribedRevisions, Exception e)
        {
            // Load mode suspends notifications and index updates while the table is refilled;
            // EndLoadData in finally restores them even after an error.
            revisionItems.BeginLoadData();

            try
            {
                // A selection changed again before this answer came drops the rows of the answer
                // before it, so each changed item is listed once.
                revisionItems.Clear();
                if (!IsExceptionIgnorable(e))
                {
                    OnGetAsyncException(sender, e);
                    return;
                }
                ChangedItem[] changedItems;

                if (desribedRevisions.Length > 1 && desribedRevisions.Length == view.GetSelectedRevisions(false).Count())
                {
                    changedItems = ConvertHistoryPathToRevisionItems(desribedRevisions).Values.Cast<ChangedItem>().ToArray();
                }
                else
                    changedItems = ConvertHistoryPathToCheckInRevisionItems(desribedRevisions).Values.Cast<ChangedItem>().ToArray();

                // With an item filter from Start, only files whose repository-relative path is in
                // that list are kept.
                if (items != null)
                {
                    changedItems = changedItems.Where(w => items.Contains(path.TranslatePath(w.Path, RepositoryPathType.Relative))).ToArray();
                }

                foreach (ChangedItem item in changedItems)
                {
                    // Items hidden as the old side of a rename are not listed.
                    if (!item.Visible)
                        continue;

                    DataRow row = revisionItems.NewRow();
                    // Value is read directly; the range conversion assigns a type to every item it
                    // returns.
                    row[revisionItemsOperationColumn.ColumnName] = item.ChangeType.Value;
                    row[revisionItemsNativeOperationColumn.ColumnName] = item.NativeOperationType ?? string.Empty;
                    row[revisionItemsPathColumn.ColumnName] = item.Path;
                    row[revisionItemsOldPathColumn.ColumnName] = item.OldPath;
                    row[revisionItemsSourceColumn.ColumnName] = item.Source;
                    row[revisionItemsTargetColumn.ColumnName] = item.Target;
                    revisionItems.Rows.Add(row);
                }
            }
            finally
            {
                revisionItems.EndLoadData();
                // The view is told in every case, with the error if there was one.
                view.OnGetRevisionItemsDone(e);
            }
        }

        #region Implementation of IDisposable
        /// <summary>
        /// Stops running work and detaches the handlers; the data tables stay bound to the view.
        /// </summary>
        public void Dispose()
        {
            CancelAsync();

            BindHelperEvents(false);
        }

        #endregion

        /// <summary>
        /// Represents a file changed between revisions.
        /// </summary>
        private class ChangedItem
        {
            /// <summary>
            /// An item starts visible with no change type; the conversions fill in the type and may
            /// hide it.
            /// </summary>
            public ChangedItem(string path, IRevision source, IRevision target)
            {
                Path = path;
                Source = source;
                Target = target;
                ChangeType = null;
                Visible = true;
            }

            public string Path { get; private set; }

            public string OldPath { get; set; }

            public IRevision Source { get; set; }

            public IRevision Target { get; set; }

            public ChangeType? ChangeType { get; set; }

            public string NativeOperationType { get; set; }

            /// <summary>
            /// Set to false for the old path of a rename, whose row is replaced by the row of the
            /// new path.
            /// </summary>
            public bool Visible { get; set; }
        }
    }
}
