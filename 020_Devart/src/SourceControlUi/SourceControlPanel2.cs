/*
 * Drives a source control panel for database schema objects, with three checkable lists: local
 * changes to commit or undo, remote changes to get, and conflicts to resolve. Each list is rebuilt
 * from the workspace by FillLists, and a ChangeTracker per list remembers which entries were
 * checked so the checks survive the rebuild. Commit, undo, get-latest and refresh each run on a
 * BackgroundWorker. Each first asks the source control object which further objects the checked
 * ones depend on, lets the user confirm those in a dialog, and then runs the operation. Every
 * operation writes a started entry to the "General" output group before it runs and a done, failed
 * or canceled entry when it finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ChangeTracking;
using ComparisonItems;
using ComparisonStates;
using Devart.SytaTor;
using Devart.SytaTor.Compare;
using Devart.SytaTor.SourceControl;
using Devart.SytaTor.VersionControl;
using Devart.Shell;
using SourceControl.Comparers;
using SourceControl.Labels;
using SourceControlPanel;

namespace SourceControlUi {
  /// <summary>
  /// Implements ICommandTarget so the shell can route the "Refresh", "CommitChanges" and
  /// "GetLatestChanges" commands here through UpdateCommand and InvokeCommand.
  /// </summary>
  internal class SourceControlPanel2: ICommandTarget {

    /// <summary>
    /// Panel view that supplies the comment text, the text compare host and the enable/refresh
    /// calls used throughout; completion handlers check its IsDisposed before touching it.
    /// </summary>
    private CompareView view;

    /// <summary>
    /// Filled on the first call to SupportedObjectTypes and reused after that.
    /// </summary>
    private List<string> supportedObjectTypes;

    /// <summary>
    /// Source of the workspace, the source control object, the loading flag and the task
    /// notifications that every operation here depends on.
    /// </summary>
    private SourceControlPanelPresenter presenter;

    /// <summary>
    /// Checked commit/undo entries, recorded by SaveSelection and read back by FillLists through
    /// IsTracked so checks are restored after the list is rebuilt.
    /// </summary>
    private ChangeTracker commitSelection;

    private ChangeTracker getLatestSelection;

    private ChangeTracker conflictSelection;

    /// <summary>
    /// Entries for the commit and undo operations; only entries whose Checked is true take part.
    /// </summary>
    private CheckableList<CommitItem> commitList = (
        (
            new CheckableList<CommitItem>()
        )

    );

    /// <summary>
    /// Entries for get-latest, also used when a conflict's other side must be shown mirrored in
    /// ShowSelectedDiff.
    /// </summary>
    private CheckableList<LatestItem> latestList = (
          (
              new CheckableList<LatestItem>()
          )

      );

    /// <summary>
    /// Entries acted on by ResolveConflictMine and ResolveConflictTheirs.
    /// </summary>
    private CheckableList<ConflictItem> conflictList = (
          (
              new CheckableList<ConflictItem>()
          )

      );

    /// <summary>
    /// Creates the three selection trackers before storing the presenter and view; nothing here
    /// touches the view, so the order only matters to code added later.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SourceControlPanel2(
        CompareView a,
        SourceControlPanelPresenter b
    ) {
      {
        this.SetCommitSelection(
            (
                new ChangeTracker()
            )

        );
        this.SetGetLatestSelection(
            (
                new ChangeTracker()
            )

        );
        this.SetConflictSelection(
            (
                new ChangeTracker()
            )

        );
        this.SetPresenter(
            b
        );
        view = a;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public IIocContainer GetServiceContainer() {
      return
          this.GetPresenter()
              .GetServiceContainer();
    }

    /// <summary>
    /// Resolves the schema comparison through the presenter's container on the first call, copies
    /// its object types into a new list, and returns that same list on every later call.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public List<string> SupportedObjectTypes() {
      if (supportedObjectTypes == null) {
        ISchemaComparison a =
            GetServiceContainer().Resolve<IComparisonService>().Container.Resolve<ISchemaComparison>();
        supportedObjectTypes = new List<string>(a.SupportedObjectTypes);
      }
      return supportedObjectTypes;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    private SourceControlPanelPresenter GetPresenter() {
      return presenter;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    private void SetPresenter(
        SourceControlPanelPresenter a
    ) {
      presenter = a;
    }

    /// <summary>
    /// The three list accessors return the CheckableList fields typed as BindingList, so binding
    /// code works on the same instances that FillLists clears and refills.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public BindingList<CommitItem> CommitItems() {
      return commitList;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public BindingList<LatestItem>
    LatestItems() {
      return latestList;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public BindingList<ConflictItem>
    ConflictItems() {
      return conflictList;
    }

    /// <summary>
    /// The selection accessors return trackers created once in the constructor; SaveSelection and
    /// SelectObjects reset them in place rather than replacing them.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public ChangeTracker CommitSelection() {
      return commitSelection;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    private void SetCommitSelection(
        ChangeTracker a
    ) {
      commitSelection = a;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public ChangeTracker GetLatestSelection() {
      return getLatestSelection;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    private void SetGetLatestSelection(
        ChangeTracker a
    ) {
      getLatestSelection = a;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public ChangeTracker ConflictSelection() {
      return conflictSelection;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    private void SetConflictSelection(
        ChangeTracker a
    ) {
      conflictSelection = a;
    }

    /// <summary>
    /// Commits the checked entries in commitList. Checks run on the UI thread, and the dependency
    /// lookup, confirmation and commit run in a BackgroundWorker whose result is handled by
    /// OnCommitCompleted.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void CommitChanges() {
      ILaysenseInfo b = ServiceManager.Shell.ProductInfo as ILaysenseInfo;
      if (b != null) {
        b.ValidateLaysense(10);
      }
      // The comment is required only when the repository info reports comments as supported; an
      // empty string from mmttnK1jhF then triggers jZrSt0BAhv, a warning and an early return, with
      // no worker started.
      if (VersionControlUtils.IsCommentSupported(
              GetPresenter()
                  .GetWorkspace()
                  .SleIk1qtem()
                  .RepositoryInfo
          ) &&
          String.IsNullOrEmpty(view.mmttnK1jhF())) {
        view.jZrSt0BAhv();
        ServiceManager.Messages.ShowWarning(
            ServiceManager.MainWindow,
            SourceControlSR.PleaseEnterComment
        );
        return;
      }
      // This query is deferred, so it is evaluated again each time it is enumerated. Entries that
      // ConfirmDependentItems checks on the worker thread are therefore included when nVZ39Mf4iQ
      // enumerates it later.
      IEnumerable<ComparisonPair> commitItems =
          commitList.Where(o => o.Checked)
              .Select(o => o.GetDbObject());
      if (!commitItems.Any()) {
        ServiceManager.Messages.ShowWarning(
            ServiceManager.MainWindow,
            SourceControlSR.NoObjectsMarkedForCommit
        );
        return;
      }
      // Called with false before the worker starts; the completion handler calls it with true
      // again only when the operation ends with an error.
      view.GqctCEtJBH(false);
      BackgroundWorker o1 = new BackgroundWorker();
      o1.DoWork += delegate (object s, DoWorkEventArgs e) {
        ICollection<ISchemaComparisonObject> a = null;
        try {
          a =
              GetPresenter()
                  .SourceControl.TfY3kH6xrg(
                      commitItems,
                      AlgorithmType.CommitChanges
                  );
        } finally {

          // Placed in finally so FinishLoading is posted to the UI thread even when TfY3kH6xrg
          // throws; that exception then reaches the completion handler as the worker's Error.
          ServiceManager.SyncInvoke.Invoke(
              new Action(
                  GetPresenter()
                      .FinishLoading
              ),
              null
          );
        }
        if (a != null &&
            a.Count > 0) {
          // No list is passed for additional objects, so dependents with no entry in commitList
          // are shown in the dialog but not committed. Throwing OperationCanceledException makes
          // the completed handler report SourceControlCanceled.
          if (!ConfirmDependentItems(a, commitList)) {
            throw new OperationCanceledException();
          }
        }
        // Runs NotifyTasksChanged(true) on the UI thread before the commit itself starts.
        ServiceManager.SyncInvoke.Invoke(
            new Action(
                NotifyCommitTasks
            ),
            null
        );
        GetPresenter()
            .SourceControl.nVZ39Mf4iQ(
                commitItems,
                view.mmttnK1jhF()
            );
      };
      // OnCommitCompleted writes the closing output entry that matches the started entry written
      // just below.
      o1.RunWorkerCompleted += OnCommitCompleted;
      GetPresenter()
          .NotifyTasksChanged(false);
      WriteOutput(
          AlgorithmType.CommitChanges,
          true,
          null
      );
      o1.RunWorkerAsync();
    }

    /// <summary>
    /// Reverts the checked commitList entries after a Yes/No prompt. Dependencies are confirmed
    /// like in CommitChanges, except that dependents missing from the list are also reverted.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void UndoChanges() {
      IEnumerable<ComparisonPair> undoItems =
          commitList
              .Where(o => o.Checked)
              .Select(o => o.GetDbObject());
      if (!undoItems.Any()) {
        ServiceManager.Messages.ShowWarning(
            ServiceManager.MainWindow,
            SourceControlSR.NoObjectsMarkedForUndo
        );
        return;
      }
      // Any result other than 0 from the prompt ends the method before the view or worker is
      // touched.
      if (ServiceManager.Messages.ShowCustomMessage(
              null,
              SourceControlSR.SourceControlUndoWarning,
              null,
              new[] {
                  GlossaryRes.YesButton,
                  GlossaryRes.NoButton
              },
              1,
              2,
              MessageBoxIcon.Exclamation
          ) != 0) {
        return;
      }
      view.GqctCEtJBH(false);
      BackgroundWorker m = new BackgroundWorker();
      m.DoWork += delegate (object s, DoWorkEventArgs e) {
        ICollection<ISchemaComparisonObject> a = null;
        try {
          a =
              GetPresenter()
                  .SourceControl.TfY3kH6xrg(
                      undoItems,
                      AlgorithmType.UndoChanges
                  );
        } finally {

          ServiceManager.SyncInvoke.Invoke(
              new Action(
                  GetPresenter()
                      .FinishLoading
              ),
              null
          );
        }
        // Receives the pairs for dependents that have no entry in commitList; they are appended to
        // the undo set only after the user confirms the dialog.
        List<ComparisonPair> b =
            new List<ComparisonPair>();
        if (a != null &&
            a.Count > 0) {
          if (!ConfirmDependentItems(a, commitList, b)) {
            throw new OperationCanceledException();
          }
        }
        ServiceManager.SyncInvoke.Invoke(
            new Action(
                NotifyUndoTasks
            ),
            null
        );
        // The undo set is the deferred checked query plus b, so entries auto-checked by
        // ConfirmDependentItems and the new pairs are both included.
        GetPresenter()
            .SourceControl.WtR3QtoOY0(
                undoItems.Concat(b)
            );
      };
      m.RunWorkerCompleted +=
          delegate (object s, RunWorkerCompletedEventArgs e) {
            // If the view is already disposed the handler returns at once, before the output entry
            // is written and before TryDispose.
            if (view.IsDisposed) {
              return;
            }
            WriteOutput(
                AlgorithmType.UndoChanges,
                false,
                e.Error
            );
            if (e.Error == null &&
                GetServiceContainer()
                    .IsRegistered<IDbExplorerManager>()) {
              // Explorer nodes are refreshed only when there was no error and an
              // IDbExplorerManager is registered, using each checked pair's source object, or its
              // target when the source is null.
              GetServiceContainer().Resolve<IDbExplorerManager>()
                  .RefreshNodes(
                      GetPresenter()
                          .GetWorkspace()
                          .SleIk1qtem()
                          .uxyVkyV46K(),
                      undoItems.Select(
                          item => item.GetSource() ??
                                  item.GetTarget()
                      )
                  );
            }
            // A cancel raised by throwing OperationCanceledException comes through as Error with
            // Cancelled still false, so this branch also runs for a declined dialog.
            if (!e.Cancelled && e.Error != null) {
              view.GqctCEtJBH(true);
            }
            s.TryDispose();
          };
      GetPresenter()
          .NotifyTasksChanged(false);
      WriteOutput(
          AlgorithmType.UndoChanges,
          true,
          null
      );
      m.RunWorkerAsync();
    }

    /// <summary>
    /// Applies the checked remote changes in latestList to the database, with an extra data-loss
    /// prompt for tables, then the same worker flow as UndoChanges using Knr3ENZoVw.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void GetLatest() {
      ILaysenseInfo b = ServiceManager.Shell.ProductInfo as ILaysenseInfo;
      if (b != null) {
        b.ValidateLaysense(10);
      }
      IEnumerable<ComparisonPair> getLatestItems =
          latestList
              .Where(o => o.Checked)
              .Select(o => o.GetDbObject());
      if (!getLatestItems.Any()) {
        ServiceManager.Messages.ShowWarning(
            ServiceManager.MainWindow,
            SourceControlSR.NoObjectsMarkedForGetLatest
        );
        return;
      }
      // The prompt appears only when some checked pair has a non-null target whose ObjectType is
      // "Table". Because && short-circuits, no prompt is shown otherwise. A result of 1 ends the
      // method.
      if (getLatestItems.Any(x => x.GetTarget() != null &&
                                  x.GetTarget()
                                      .ObjectType ==
                                  "Table") &&
          ServiceManager.Messages.ShowCustomMessage(
              ServiceManager.MainWindow,
              SourceControlSR
                  .WarningOperationCanCauseLossOfData,
              String.Empty,
              new[] {
                  GlossaryRes.OkButton,
                  GlossaryRes.CancelButton
              },
              0,
              1,
              MessageBoxIcon.Exclamation
          ) ==
          1) {
        return;
      }
      view.GqctCEtJBH(false);
      BackgroundWorker t = new BackgroundWorker();
      t.DoWork += delegate (object s, DoWorkEventArgs e) {
        ICollection<ISchemaComparisonObject> a = null;
        try {
          a =
              GetPresenter()
                  .SourceControl.TfY3kH6xrg(
                      getLatestItems,
                      AlgorithmType.GetLatest
                  );
        } finally {

          ServiceManager.SyncInvoke.Invoke(
              new Action(
                  GetPresenter()
                      .FinishLoading
              ),
              null
          );
        }
        // Filled by ConfirmDependentItems with pairs for dependents not present in latestList;
        // only an OK from the dialog adds them to this list.
        List<ComparisonPair> additionalItems =
            new List<ComparisonPair>();
        if (a != null &&
            a.Count > 0) {
          if (!ConfirmDependentItems(a, latestList, additionalItems)) {
            throw new OperationCanceledException();
          }
        }
        ServiceManager.SyncInvoke.Invoke(
            new Action(
                NotifyGetLatestTasks
            ),
            null
        );
        // Concatenates lazily, so the deferred checked query is evaluated at this point and picks
        // up entries checked during confirmation.
        GetPresenter()
            .SourceControl.Knr3ENZoVw(
                getLatestItems.Concat(additionalItems)
            );
      };
      t.RunWorkerCompleted +=
          delegate (object s, RunWorkerCompletedEventArgs e) {
            if (view.IsDisposed) {
              return;
            }
            WriteOutput(
                AlgorithmType.GetLatest,
                false,
                e.Error
            );
            if (e.Error == null && GetServiceContainer()
                    .IsRegistered<IDbExplorerManager>()) {
              GetServiceContainer().Resolve<IDbExplorerManager>()
                  .RefreshNodes(
                      GetPresenter().GetWorkspace().SleIk1qtem()
                          .uxyVkyV46K(),
                      getLatestItems.Select(
                          item => item.GetSource() ??
                                  item.GetTarget()
                      )
                  );
            }
            if (!e.Cancelled && e.Error != null) {
              view.GqctCEtJBH(true);
            }
            s.TryDispose();
          };
      GetPresenter()
          .NotifyTasksChanged(false);
      WriteOutput(
          AlgorithmType.GetLatest,
          true,
          null
      );
      t.RunWorkerAsync();
    }

    /// <summary>
    /// The three Set*Checked methods set Checked on every entry of one list; the trackers stay
    /// unchanged until SaveSelection runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void SetCommitChecked(bool a) {
      foreach (CommitItem d in commitList) {
        d.Checked = a;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void SetGetLatestChecked(bool a) {
      foreach (LatestItem d in latestList) {
        d.Checked = a;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void SetConflictChecked(bool a) {
      foreach (ConflictItem d in conflictList) {
        d.Checked = a;
      }
    }

    /// <summary>
    /// Reloads the source control state in a worker via RunRefresh, then OnRefreshCompleted
    /// rebuilds the lists and view.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void Refresh() {
      view.GqctCEtJBH(false);
      BackgroundWorker l = new BackgroundWorker();
      GetPresenter()
          .NotifyTasksChanged(false);
      // BeginRefresh runs before the worker starts, so SaveSelection records the current checks
      // before OnRefreshCompleted rebuilds the lists from the workspace.
      BeginRefresh();
      l.DoWork += RunRefresh;
      l.RunWorkerCompleted += OnRefreshCompleted;
      WriteOutput(
          AlgorithmType.HistoryContent,
          true,
          null
      );
      l.RunWorkerAsync();
    }

    /// <summary>
    /// Shows the DDL of the entry at index b of list a in the compare host, with captions, side
    /// images and an equality image. A negative index clears the control.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void ShowSelectedDiff(
        IList a,
        int b
    ) {
      // A negative index clears both captions and sets the target, source and equality images all
      // to null through the chained assignment, then empties both texts and returns.
      if (b <
          0) {
        view.MbhtSYandX()
            .SourceCaption =
            view.MbhtSYandX()
                .TargetCaption =
            String.Empty;
        Devart.SytaTor.VersionControl.TextCompareHostControl
            hj =
                view.MbhtSYandX();
        Devart.SytaTor.VersionControl.TextCompareHostControl
            hk =
                view.MbhtSYandX();
        Devart.SytaTor.VersionControl.TextCompareHostControl
            hl =
                view.MbhtSYandX();
        {
          System.Drawing.Image hd;
          System.Drawing.Image
              he = null;
          hl.TargetImage =
              null;
          hk.SourceImage =
              hd =
                  he;
          hj.EqualityImage =
              hd;
          view.MbhtSYandX()
              .CompareControl.ShowDifferences =
              false;
          view.MbhtSYandX()
              .CompareControl.SetTexts(
                  String.Empty,
                  String.Empty,
                  null
              );
          return;
        }
      }
      // An index whose entry is not an IComparisonItem leaves the control showing whatever it had
      // before.
      IComparisonItem d =
          a[b] as IComparisonItem;
      if (d == null) {
        return;
      }
      string e;
      string f;
      string t;
      string u;
      bool v;
      if (!GetCompareTexts(
              d.GetDbObject(),
              out e,
              out f,
              out t,
              out u,
              out v
          )) {
        e =
            f =
                String.Empty;
      }
      string y = e;
      string
          z =
              f;
      // Each caption stays ObjectDoesNotExist unless that side of the pair exists, in which case
      // it becomes the side's full name from GetCompareTexts.
      string
          r5 =
              CompareSR.ObjectDoesNotExist;
      string
          r51 =
              CompareSR.ObjectDoesNotExist;
      int ihc = -1;
      // States not listed here, such as Excluded, leave ihc at -1, and that value is still passed
      // to GetImage.
      switch (d.GetDbObject().GetState()) {
      case ComparisonState.OnlyInTarget: {
        ihc = 2126;
      }
        break;
      case ComparisonState.OnlyInSource: {
        ihc = 2125;
      }
        break;
      case ComparisonState.Different: {
        ihc = 2121;
      }
        break;
      case ComparisonState.Equal: {
        ihc = 2122;
      }
        break;
      }
      System.Drawing.Image
          qc =
              null;
      System.Drawing.Image
          qce =
              null;
      // Conflict entries, recognised by ChangeType matching ChangeTypeConflictDisplayText, use
      // fixed image ids; all other entries take the image for the object type of that side.
      if (d.GetDbObject().GetSource() !=
          null) {
        qc =
            Devart.Shell.ServiceManager.Images
                .GetImage(
                    d.ChangeType ==
                    SourceControlSR.ChangeTypeConflictDisplayText
                        ? 4315
                        : SytaTorUtils.GetImageByType(
                                   d.GetDbObject()
                                       .GetSource()
                                       .ObjectType
                               )
                );
        r5 =
            t;
      }
      if (d.GetDbObject()
              .GetTarget() != null) {
        qce =
            Devart.Shell.ServiceManager.Images
                .GetImage(
                    d.ChangeType ==
                    SourceControlSR.ChangeTypeConflictDisplayText
                        ? 4316
                        : SytaTorUtils.GetImageByType(
                                   d.GetDbObject()
                                       .GetTarget()
                                       .ObjectType
                               )
                );
        r51 =
            u;
      }
      // For LatestItem the two sides are mirrored: captions, texts and images are exchanged, and
      // the two one-side state ids swap. For example, an OnlyInSource pair gets ihc 2125, which
      // becomes 2126, and its source DDL is shown on the target side.
      if (d is LatestItem) {
        string
            r501 =
                r51;
        r51 =
            r5;
        r5 =
            r501;
        string
            r502 =
                z;
        z =
            y;
        y =
            r502;

        System.Drawing.Image
            r503 =
                qc;
        qc =
            qce;
        qce =
            r503;
        if (ihc ==
            2126) {
          ihc =
              2125;
        } else if (ihc ==
                   2125) {
          ihc =
              2126;
        }
      }
      view.MbhtSYandX()
          .TargetImage =
          qce;
      view.MbhtSYandX()
          .SourceImage =
          qc;
      view.MbhtSYandX()
          .SourceCaption =
          r5;
      view.MbhtSYandX()
          .TargetCaption =
          r51;
      view.MbhtSYandX()
          .EqualityImage =
          Devart.Shell.ServiceManager.Images
              .GetImage(
                  ihc
              );
      // When v is false, ShowDifferences is cleared before SetTexts; when v is true, it is set
      // only after SetTexts.
      if (!v) {
        view.MbhtSYandX()
            .CompareControl.ShowDifferences =
            false;
      }
      view.MbhtSYandX()
          .CompareControl.SetTexts(
              y,
              z,
              GetPresenter()
                  .GetWorkspace()
                  .Options.SchemaComparisonOptions
          );
      if (v) {
        view.MbhtSYandX()
            .CompareControl.ShowDifferences =
            true;
      }
    }

    /// <summary>
    /// Resolves the checked conflicts on the calling thread, without a worker. SaveSelection then
    /// records the current checks, and FillLists rebuilds all three lists from the workspace with
    /// those checks applied.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void ResolveConflictMine() {
      IEnumerable<ComparisonPair> items =
          conflictList
              .Where(o => o.Checked)
              .Select(o => o.GetDbObject());
      if (!items.Any()) {
        ServiceManager.Messages.ShowWarning(
            ServiceManager
                .MainWindow,
            SourceControlSR
                .NoObjectsMarkedForConflict
        );
        return;
      }
      GetPresenter()
          .SourceControl.ResolveConflictMine(
              items
          );
      SaveSelection();
      FillLists();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void ResolveConflictTheirs() {
      IEnumerable<ComparisonPair> items =
          conflictList
              .Where(o => o.Checked)
              .Select(o => o.GetDbObject());
      if (!items.Any()) {
        ServiceManager.Messages.ShowWarning(
            ServiceManager.MainWindow,
            SourceControlSR.NoObjectsMarkedForConflict
        );
        return;
      }
      GetPresenter()
          .SourceControl.ResolveConflictTheirs(items);
      SaveSelection();
      FillLists();
    }

    /// <summary>
    /// Opens the changes history for the given entries by invoking the "ChangesHistory" command in
    /// the "SourceControl" context.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void ShowChangesHistory(
        List<IComparisonItem> items
    ) {
      // Each entry contributes its source object, or its target when the source is null, paired
      // with the workspace link from SleIk1qtem.
      KeyValuePair<IDatabaseToVersionControlLink,
          List<IDbObject>> a =
              new KeyValuePair<IDatabaseToVersionControlLink,
                  List<IDbObject>>(
                  GetPresenter()
                      .GetWorkspace()
                      .SleIk1qtem(),
                  items.Select(i => i.GetDbObject().GetSource() ??
                                    i.GetDbObject()
                                        .GetTarget())
                      .ToList()
              );
      ServiceManager.Commands.InvokeCommand(
          "ChangesHistory",
          "SourceControl",
          a
      );
    }

    /// <summary>
    /// Only forwards to the presenter's ShowOptions.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void ReloadState() {
      GetPresenter()
          .ShowOptions();
    }

    /// <summary>
    /// Called by Refresh before the worker starts, so the checks are saved before RY1SdqAf6N runs
    /// on the view.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void BeginRefresh() {
      SaveSelection();
      view.RY1SdqAf6N();
    }

    /// <summary>
    /// Each tracker is reset and then given the entries that are checked now, so an entry unchecked
    /// since the last save is no longer tracked.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SaveSelection() {
      CommitSelection()
          .Reset();
      foreach (CommitItem b in
          commitList) {
        if (b.Checked) {
          CommitSelection()
                   .wIobgK47IM(
                       b
                   );
        }
      }
      GetLatestSelection()
          .Reset();
      foreach (LatestItem e in
          latestList) {
        if (e.Checked) {
          GetLatestSelection()
              .wIobgK47IM(
                  e
              );
        }
      }
      ConflictSelection()
          .Reset();
      foreach (ConflictItem l in
          conflictList) {
        if (l.Checked) {
          ConflictSelection()
              .wIobgK47IM(
                  l
              );
        }
      }
    }

    /// <summary>
    /// Sets a tracker to the given database objects and then starts a refresh unless the presenter
    /// is still loading.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SelectObjects(
        ChangeTracker a,
        IEnumerable<IDbObject> dbObjects
    ) {
      // IncludeAll becomes true when any object has ObjectType "Database"; for example, a
      // selection of one database and two tables sets it to true.
      bool b = dbObjects.Any(dbo => dbo.ObjectType == "Database");
      // TwilXWAot7 is called with false before the tracker is reset and filled, and with true
      // after it.
      a.TwilXWAot7(
          false
      );
      a.Reset();
      a.IncludeAll =
          b;
      foreach (IDbObject dbObject in dbObjects) {
        a.TrackDbObject(
            dbObject
        );
      }
      a.TwilXWAot7(
          true
      );
      if (!GetPresenter()
          .IsLoading()) {
        Refresh();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RefreshView() {
      FillLists();
      view.BtUSS9niUY();
    }

    /// <summary>
    /// Rebuilds the three lists from the workspace collections, sorted by a DatabaseObjectComparer.
    /// Each new entry is checked when its tracker reports it as tracked.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void FillLists() {
      // The comparer takes a fresh copy of the supported object types, resolved through the
      // container of the workspace link's Provider rather than the cached SupportedObjectTypes
      // list.
      DatabaseObjectComparer comparer =
          new DatabaseObjectComparer(
              new List<string>(
                  ServiceManager.GetContainer(
                          GetPresenter()
                              .GetWorkspace()
                              .SleIk1qtem()
                              .Provider
                      )
                      .Resolve<IComparisonService>()
                      .Container.Resolve<ISchemaComparison>()
                      .SupportedObjectTypes
              ),
              false
          );
      var a =
          this.GetPresenter()
              .GetWorkspace()
              .VoDIvlnm3U()
              .ToList();
      var b =
          this.GetPresenter()
              .GetWorkspace()
              .cdBI1g2lry()
              .ToList();
      var c =
          this.GetPresenter()
              .GetWorkspace()
              .rS1Iz5s3T6()
              .ToList();
      // Sorting happens on the copies made by ToList, so the workspace collections keep their own
      // order.
      a.Sort(
          comparer
      );
      b.Sort(
          comparer
      );
      c.Sort(
          comparer
      );
      // ClqVqIfMU2 and O3qVhn8iyy bracket each rebuild; the finally makes sure O3qVhn8iyy runs
      // even when building or adding an entry throws.
      commitList.ClqVqIfMU2();
      try {
        commitList.Clear();
        foreach (var v in a) {
          CommitItem s =
              new CommitItem(
                  v
              );
          // The check state comes from CommitSelection, which SaveSelection must have filled
          // before this point for earlier checks to reappear.
          s.Checked =
              CommitSelection()
                  .IsTracked(
                      s
                  );
          commitList.Add(s);
        }
      } finally {
        commitList.O3qVhn8iyy();
      }

      latestList.ClqVqIfMU2();
      try {
        latestList.Clear();
        foreach (ComparisonPair
                 s in b) {
          LatestItem q =
              new LatestItem(s);
          q.Checked =
              GetLatestSelection()
                  .IsTracked(
                      q
                  );
          latestList.Add(q);
        }
      } finally {
        latestList.O3qVhn8iyy();
      }

      conflictList.ClqVqIfMU2();
      try {
        conflictList.Clear();
        foreach (var s in c) {
          ConflictItem i =
              new ConflictItem(s);
          i.Checked =
              ConflictSelection()
                  .IsTracked(
                      i
                  );
          conflictList.Add(i);
        }
      } finally {
        conflictList.O3qVhn8iyy();
      }
    }

    /// <summary>
    /// Returns the source object's DDL when b is true and the target's when b is false, using the
    /// workspace schema comparison options and the connection's server information. Callers make
    /// sure the chosen side is not null.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetDdlText(
        ComparisonPair a,
        bool b
    ) {
      IServerInformation c =
          this.GetPresenter()
              .GetWorkspace()
              .SleIk1qtem()
              .uxyVkyV46K()
              .ServerInformation;
      IOptionGroup d =
          this.GetPresenter()
              .GetWorkspace()
              .Options.SchemaComparisonOptions;
      return b ? a.GetSource()
                      .GetDdlText(
                          d,
                          c
                      ) : a.GetTarget()
                      .GetDdlText(
                          d,
                          c
                      );
    }

    /// <summary>
    /// Fills names and DDL for whichever sides exist and leaves the missing side as an empty
    /// string. For example, an OnlyInSource pair gets sourceName and leftDdl, while targetName and
    /// rightDdl stay empty.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool GetCompareTexts(
        ComparisonPair a,
        out string leftDdl,
        out string rightDdl,
        out string sourceName,
        out string targetName,
        out bool equal
    ) {
      equal = false;
      leftDdl =
          rightDdl =
              sourceName =
                  targetName =
                      String.Empty;
      // && binds tighter than ||, so equal is true for an Equal pair, or for an Excluded pair that
      // has both a source and a target.
      equal =
          a.GetState() ==
          ComparisonState.Equal ||
          a.GetState() ==
          ComparisonState.Excluded &&
          a.GetSource() != null &&
          a.GetTarget() != null;
      if (a.GetSource() !=
          null) {
        sourceName =
            a.GetSource()
                .FullName;
      }
      if (a.GetTarget() !=
          null) {
        targetName =
            a.GetTarget()
                .FullName;
      }
      if (a.GetSource() !=
          null) {
        leftDdl =
            GetDdlText(
                a,
                true
            );
      }
      if (a.GetTarget() !=
          null) {
        rightDdl =
            GetDdlText(
                a,
                false
            );
      }
      return true;
    }

    /// <summary>
    /// Shows the dependents that the user did not check, in a dialog, and returns false when it is
    /// not confirmed. For example, with dependents {A, B, C} where A's entry is checked, B's entry
    /// is unchecked and C has no entry, A is dropped, B's entry becomes checked, and C becomes a
    /// new LatestItem when additionalObjects is given.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool ConfirmDependentItems(
        IEnumerable<ISchemaComparisonObject>
            dependentComparisonObjects,
        IEnumerable<IComparisonItem>
            allItems,
        List<ComparisonPair>
            additionalObjects = null
    ) {
      IEnumerable<IComparisonItem>
          uncheckedItems =
              allItems
                  .Where(i => !i.Checked);
      List<IComparisonItem>
          dependentItems =
              new List<IComparisonItem>();
      // Drops every dependent whose Source ?? Target is the same reference as the Source ?? Target
      // of a checked entry, since that object is already part of the operation.
      dependentComparisonObjects =
          dependentComparisonObjects
              .Where(d => allItems
                              .FirstOrDefault(
                                  item =>
                                      item.Checked &&
                                      (object)(d.Source ??
                                               d.Target) ==
                                      (object)(item.GetDbObject()
                                                   .GetSource() ??
                                               item.GetDbObject()
                                                   .GetTarget())
                              ) ==
                          null);
      // Materialised once because the filter above is deferred and reads Checked, which
      // AddDependentItem changes. AddDependentItem also removes matched entries from x, so only
      // unmatched dependents remain.
      List<ISchemaComparisonObject>
          x =
              new List<ISchemaComparisonObject>(
                  dependentComparisonObjects
              );
      foreach (
          IComparisonItem itemToAdd in uncheckedItems) {
        AddDependentItem(
            itemToAdd,
            dependentItems,
            itemToAdd.GetDbObject()
                     .GetSource() ??
            itemToAdd.GetDbObject()
                     .GetTarget(),
            x
        );
      }
      List<IComparisonItem>
          newItems =
              new List<IComparisonItem>();
      // Only callers that pass additionalObjects get new items for dependents with no entry; each
      // such item is created already checked.
      if (additionalObjects != null) {
        foreach (ISchemaComparisonObject comparisonObject in x) {
          LatestItem qc =
              new LatestItem(
                  new ComparisonPair(
                      comparisonObject
                  )
              );
          qc.Checked = true;
          dependentItems.Add(qc);
          newItems.Add(qc);
        }
      }
      if (dependentItems.Count >
          0) {
        DialogResult
            b;
        // The dialog is created on the UI thread through SyncInvoke when this runs on a worker
        // thread, which is the case for all three operations here.
        if (ServiceManager.SyncInvoke.InvokeRequired) {
          b =
              (DialogResult)ServiceManager
                               .SyncInvoke.Invoke(
                                   new Func<DialogResult>(
                                       delegate {
                                         return
                                                 new
                                                         DependentItemsDialog(
                                                             dependentItems
                                                         ).ShowDialog();
                                       }
                                   ),
                                   null
                               );
        } else {
          b =
              new DependentItemsDialog(
                  dependentItems
              ).ShowDialog();
        }
        // Any result other than OK unchecks every item shown in the dialog, including entries that
        // AddDependentItem checked in the list, before returning false.
        if (b !=
            DialogResult.OK) {
          foreach (IComparisonItem itemToRemove in dependentItems) {
            itemToRemove.Checked =
                false;
          }
          return
              false;
        }
        // On OK, the pairs of the newly created items are handed back for the caller to append to
        // its operation.
        if (additionalObjects != null) {
          additionalObjects.AddRange(
              newItems.Select(
                  item => item.GetDbObject()
              )
          );
        }
      }
      return
          true;
    }

    /// <summary>
    /// Checks and records entry a when object b matches an entry of the collection, then removes
    /// that entry so a dependent is matched only once.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AddDependentItem(
        IComparisonItem a,
        List<IComparisonItem>
            listToAddItemTo,
        IDbObject b,
        IList<ISchemaComparisonObject>
        comparisonObjectCollection,
        IEqualityComparer<IDbObject>
            comparer = null
    ) {
      // An entry already recorded is skipped, so a duplicate in the unchecked list cannot be added
      // twice.
      if (listToAddItemTo.Contains(a)) {
        return;
      }
      // Walking backwards keeps indexes valid around RemoveAt. Only the last matching entry is
      // removed, and matching uses reference equality unless a comparer is given;
      // ConfirmDependentItems passes none.
      for (int i = comparisonObjectCollection.Count - 1;
           i >=
           0;
           i--) {
        IDbObject dbObject = comparisonObjectCollection[i].Source ??
                             comparisonObjectCollection[i].Target;
        if ((object)dbObject == (object)b ||
            comparer != null &&
            comparer.Equals(dbObject, b)) {
          a.Checked =
              true;
          listToAddItemTo.Add(a);
          comparisonObjectCollection
              .RemoveAt(
                  i
              );
          return;
        }
      }
    }

    /// <summary>
    /// Writes one line to the "General" output: started opens a group, and any other call closes it
    /// with done, failed or canceled.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void WriteOutput(
        AlgorithmType action,
        bool started,
        Exception error
    ) {
      string text;
      // started takes priority over error. After that, an OperationCanceledException gives
      // SourceControlCanceled, any other exception gives SourceControlFailed, and no error gives
      // SourceControlDone.
      if (started) {
        text = SourceControlSR.SourceControlStarted;
      } else if (error != null) {
        text = error is OperationCanceledException
                   ? SourceControlSR.SourceControlCanceled
                   : SourceControlSR.SourceControlFailed;
      } else {
        text = SourceControlSR.SourceControlDone;
      }
      // SourceControlOutput is formatted with, in order, the database, the connection name, the
      // algorithm's display name and the status text.
      string text2 =
          String.Format(
              CultureInfo.CurrentCulture,
              SourceControlSR.SourceControlOutput,
              GetPresenter()
                  .GetWorkspace()
                  .SleIk1qtem()
                  .Database,
              GetPresenter()
                  .GetWorkspace()
                  .SleIk1qtem()
                  .ConnectionName,
              SourceControlLabels.GetAlgorithmTypeName(action),
              text
          );
      if (started) {
        ServiceManager.Output.StartGroup(
            "General",
            text2,
            false
        );
        return;
      }
      ServiceManager.Output.EndGroup(
          "General",
          text2,
          false
      );
    }

    /// <summary>
    /// Context name the shell uses to pick the shortcuts for this target.
    /// </summary>
    public string ShortcutContext {
      [MethodImpl(
          MethodImplOptions
              .NoInlining
      )]
      get {
        return "SourceControl";
      }
    }

    /// <summary>
    /// This target does not accept handler registration and throws for every call.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RegisterCommandHandlers(
        string context,
        string name,
        CommandHandler exec,
        CommandHandler query
    ) {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Enables "Refresh", "CommitChanges" and "GetLatestChanges" only while the presenter is not
    /// loading; every other command name gets Unsupported.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public CommandStatus UpdateCommand(
        ICommand command,
        object param
    ) {

      string name = command.Name;
      if (name ==
          "Refresh" ||
          name ==
          "CommitChanges" ||
          name ==
          "GetLatestChanges"
      ) {
        command.Enabled =
            !GetPresenter()
                .IsLoading();
        return
            CommandStatus.Ok;
      }
      return
          CommandStatus
              .Unsupported;
    }

    /// <summary>
    /// For "CommitChanges" and "GetLatestChanges", param must be an IEnumerable&lt;IDbObject&gt;.
    /// Any other type fails the cast, and a null fails inside SelectObjects when Any is called on
    /// it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public CommandStatus InvokeCommand(
        ICommand command,
        object param
    ) {

      switch (command.Name) {
      case "CommitChanges": {
        SelectObjects(
            CommitSelection(),
            (IEnumerable<IDbObject>)param
        );
      }
        return
            CommandStatus.Ok;
      case "GetLatestChanges": {
        SelectObjects(
            GetLatestSelection(),
            (IEnumerable<IDbObject>)param
        );
      }
        return
            CommandStatus.Ok;
      case "Refresh":
        // "Refresh" only calls ShowOkButton, and only when not loading; it still returns Ok
        // through the break either way.
        if (!GetPresenter()
                .IsLoading()) {
          GetPresenter()
              .ShowOkButton();
        }
        break;
      default:
        return
            CommandStatus
                .Unsupported;
      }

      return
          CommandStatus.Ok;
    }

    /// <summary>
    /// NotifyCommitTasks, NotifyUndoTasks and NotifyGetLatestTasks are posted from the workers
    /// through SyncInvoke after the dependent items are confirmed, pairing with the
    /// NotifyTasksChanged(false) made before each worker starts.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void NotifyCommitTasks() {
      this.GetPresenter()
          .NotifyTasksChanged(
              true
          );
    }

    /// <summary>
    /// Completion handler for CommitChanges; it returns at once if the view is disposed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnCommitCompleted(
        object a,
        RunWorkerCompletedEventArgs b
    ) {
      if (view.IsDisposed) {
        return;
      }
      // FIhtiDE2Om receives an empty string only after a commit without error.
      if (b.Error ==
          null) {
        view.FIhtiDE2Om(
            string.Empty
        );
      }
      WriteOutput(
          AlgorithmType.CommitChanges,
          false,
          b.Error
      );
      if (!b.Cancelled &&
          b.Error !=
          null) {
        view.GqctCEtJBH(
            true
        );
      }
      a.TryDispose();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void NotifyUndoTasks() {
      this.GetPresenter()
          .NotifyTasksChanged(
              true
          );
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void NotifyGetLatestTasks() {
      this.GetPresenter()
          .NotifyTasksChanged(
              true
          );
    }

    /// <summary>
    /// Runs hOu3ZlpkVX on the worker thread; the lists are not touched here, since
    /// OnRefreshCompleted rebuilds them on the UI thread.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RunRefresh(
        object a,
        DoWorkEventArgs
            b
    ) {
      this.GetPresenter()
          .SourceControl.hOu3ZlpkVX();
    }

    /// <summary>
    /// Finishes loading and then rebuilds the lists from the refreshed workspace. The output line
    /// is written after TryDispose, and GqctCEtJBH(true) is called whatever the outcome, unlike the
    /// other operations.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnRefreshCompleted(
        object a,
        RunWorkerCompletedEventArgs b
    ) {
      if (view.IsDisposed) {
        return;
      }
      GetPresenter()
          .FinishLoading();
      RefreshView();
      a.TryDispose();
      WriteOutput(
          AlgorithmType.HistoryContent,
          false,
          b.Error
      );
      view.GqctCEtJBH(
          true
      );
    }
  }
}
