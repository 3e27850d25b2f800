/*
 * Presents the three source control lists (local changes to commit, remote changes to get,
 * conflicts) and runs commit, undo, get-latest, refresh and conflict resolution against the source
 * control service of the owning DocumentViewPresenter. Each list is rebuilt from the model by
 * Update, which restores check marks from a SelectionCache per list; CacheSelectedItems fills
 * those caches right before a rebuild, so user selections survive a refresh. Long operations run
 * on a BackgroundWorker: the UI thread disables buttons, starts a waiting state and an output
 * group, then the worker asks for dependent objects, may show a dependency dialog through
 * SyncInvoke, and runs the operation. The completion handler reports the result and closes the
 * output group.
 */
namespace Devart.SytaTor.SourceControl.Presenters
{
	#region Using
	using Devart.SytaTor.Compare;
	using Devart.SytaTor.SourceControl.Utils;
	using Devart.SytaTor.SourceControl.Views;
	using Devart.SytaTor.VersionControl;
	using Devart.Shell;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Globalization;
	using System.Linq;
	using System.Windows.Forms;
	using ComparisonState = Devart.SytaTor.Compare.ComparisonState;
	using UIUtils = Devart.SytaTor.SourceControl.Utils.UIUtils;
	#endregion

	/// <summary>
	/// Represents source control activity presenter.
	/// </summary>
	internal class ActivityPresenter: ICommandTarget
	{
		#region Variables
		/// <summary>
		/// View that owns the buttons, comment box and text compare host; completion handlers check
		/// its IsDisposed before touching it.
		/// </summary>
		private ActivityView view;
		/// <summary>
		/// Built lazily by the Priorities getter and reused afterwards.
		/// </summary>
		private List<string> priorities;

		/// <summary>
		/// Supplies the model (link, options, changed objects), the SourceControl service, the IoC
		/// container and the BeginWaiting/EndWaiting/IsBusy state shared by all operations.
		/// </summary>
		private DocumentViewPresenter documentViewPresenter;
		/// <summary>
		/// The three lists are cleared and refilled in place by Update, so any bindings to these
		/// instances stay valid.
		/// </summary>
		private BindingListEx<CommitItemViewModel> commitList = new BindingListEx<CommitItemViewModel>();
		private BindingListEx<GetLatestItemViewModel> getLatestList = new BindingListEx<GetLatestItemViewModel>();
		private BindingListEx<ConflictItemViewModel> conflictList = new BindingListEx<ConflictItemViewModel>();

		#endregion

		#region Constructor

		public ActivityPresenter(ActivityView view, DocumentViewPresenter documentViewPresenter)
		{
			// One cache per list; Update reads them to decide which rebuilt rows start checked.
			CommitSelectionCache = new SelectionCache();
			GetLatestSelectionCache = new SelectionCache();
			ConflictSelectionCache = new SelectionCache();

			this.documentViewPresenter = documentViewPresenter;
			this.view = view;
		}


		#endregion

		#region Properties

		public IIocContainer Container
		{
			get { return this.documentViewPresenter.Container; }
		}

		public List<string> Priorities
		{
			get
			{
				// Resolved once from the comparison service's container; later calls return the
				// same list even if the supported types change.
				if (this.priorities == null)
				{
					ISchemaComparison schemaComparison = this.Container.Resolve<IComparisonService>().Container.Resolve<ISchemaComparison>();
					this.priorities = new List<string>(schemaComparison.SupportedObjectTypes);
				}
				return this.priorities;
			}
		}

		public BindingList<CommitItemViewModel> CommitList
		{
			get { return commitList; }
		}

		public BindingList<GetLatestItemViewModel> GetLatestList
		{
			get { return getLatestList; }
		}

		public BindingList<ConflictItemViewModel> ConflictList
		{
			get { return conflictList; }
		}

		public SelectionCache CommitSelectionCache { get; private set; }
		public SelectionCache GetLatestSelectionCache { get; private set; }
		public SelectionCache ConflictSelectionCache { get; private set; }

		#endregion

		#region Methods

		/// <summary>
		/// Commits the checked rows of the commit list on a worker thread, after optional license
		/// validation, a required comment where the repository supports one, and a dependency
		/// check.
		/// </summary>
		internal void Commit()
		{
			ILicenseInfo li = ServiceManager.Shell.ProductInfo as ILicenseInfo;
			if (li != null)
				li.ValidateLicense(true);

			// When comments are supported an empty comment stops the commit and moves focus to the
			// comment box.
			if (VersionControlUtils.IsCommentSupported(documentViewPresenter.Model.Link.RepositoryInfo) && string.IsNullOrEmpty(this.view.Comment))
			{
				this.view.ActivateComment();
				ServiceManager.Messages.ShowWarning(ServiceManager.MainWindow, SourceControlSR.PleaseEnterComment);
				return;
			}

			// Deferred query: it is evaluated again when passed to SourceControl.Commit, so rows
			// that CheckDependency checks on the worker thread are committed too.
			var commitItems = this.commitList.Where(o => o.Checked).Select(o => o.ComparisonObject);
			
			if (!commitItems.Any())
			{
				ServiceManager.Messages.ShowWarning(ServiceManager.MainWindow, SourceControlSR.NoObjectsMarkedForCommit);
				return;
			}

			// Buttons stay disabled until the completion handler re-enables them, which it does
			// only on a failure or user cancel.
			this.view.ButtonsEnabled = false;

			BackgroundWorker backgroundWorker = new BackgroundWorker();
			// Runs off the UI thread, so every call that touches the waiting state goes through
			// SyncInvoke.
			backgroundWorker.DoWork += delegate
				{
					ICollection<ISchemaComparisonObject> dependentObjects;
					try
					{
						dependentObjects = this.documentViewPresenter.SourceControl.GetDependentObjects(commitItems, AlgorithmType.Commit);
					}
					finally
					{
						// The waiting state is ended before the dependency dialog can appear, even
						// when GetDependentObjects throws.
						ServiceManager.SyncInvoke.Invoke(new Action(this.documentViewPresenter.EndWaiting), null);
					}
					// Throwing OperationCanceledException makes the worker finish with that
					// exception in e.Error (e.Cancelled stays false), which
					// ShowSourceControlMessage reports as canceled.
					if (dependentObjects != null && dependentObjects.Count > 0)
						if (!this.CheckDependency(dependentObjects, this.commitList))
							throw new OperationCanceledException();

					// The waiting state is restarted for the actual commit after the dialog has
					// closed.
					ServiceManager.SyncInvoke.Invoke(new Action(() => this.documentViewPresenter.BeginWaiting(true)), null);

					this.documentViewPresenter.SourceControl.Commit(commitItems, this.view.Comment);
				};

			// Runs back on the UI thread; it returns at once if the view was closed meanwhile,
			// leaving the output group unclosed.
			backgroundWorker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
				{
					if (this.view.IsDisposed)
						return;
					// Only a successful commit clears the comment and notifies the view.
					if (e.Error == null)
					{
						this.view.Comment = string.Empty;
						this.view.CommitComplited();
					}

					this.ShowSourceControlMessage(AlgorithmType.Commit, false, e.Error);

					// A user cancel arrives here as an error, so it also re-enables the buttons;
					// on success they stay disabled.
					if (!e.Cancelled && e.Error != null)
						this.view.ButtonsEnabled = true;
					backgroundWorker.TryDispose();
				};
			// Waiting and the "started" output group begin on the UI thread before the worker is
			// launched.
			this.documentViewPresenter.BeginWaiting(false);

			this.ShowSourceControlMessage(AlgorithmType.Commit, true);

			backgroundWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Undoes local changes of the checked commit rows after a Yes/No confirmation; dependent
		/// objects the user accepts are undone together with them.
		/// </summary>
		internal void Undo()
		{
			var undoItems = this.commitList.Where(o => o.Checked).Select(o => o.ComparisonObject);
			if (!undoItems.Any())
			{
				ServiceManager.Messages.ShowWarning(ServiceManager.MainWindow, SourceControlSR.NoObjectsMarkedForUndo);
				return;
			}
			// Any answer other than the first button (Yes) aborts without touching the view.
			if (ServiceManager.Messages.ShowMessage(null, SourceControlSR.SourceControlUndoWarning, null, new string[] {GlossaryRes.YesButton, GlossaryRes.NoButton}, 0, 1, MessageIcon.Warning) != 0)
				return;

			this.view.ButtonsEnabled = false;

			BackgroundWorker backgroundWorker = new BackgroundWorker();
			backgroundWorker.DoWork += delegate
				{
					ICollection<ISchemaComparisonObject> dependentObjects;
					try
					{
						dependentObjects = this.documentViewPresenter.SourceControl.GetDependentObjects(undoItems, AlgorithmType.Undo);
					}
					finally
					{
						ServiceManager.SyncInvoke.Invoke(new Action(this.documentViewPresenter.EndWaiting), null);
					}
					// Receives dependent objects that have no row in the commit list and were
					// accepted in the dialog; they are appended to the undo set.
					List<ComparisonObject> dependentObjectsForCheck = new List<ComparisonObject>();
					if (dependentObjects != null && dependentObjects.Count > 0)
						if (!this.CheckDependency(dependentObjects, this.commitList, dependentObjectsForCheck))
							throw new OperationCanceledException();
					
					ServiceManager.SyncInvoke.Invoke(new Action(() => this.documentViewPresenter.BeginWaiting(true)), null);
					// Unlike Commit, both the re-evaluated checked rows and the extra dependent
					// objects are passed on.
					this.documentViewPresenter.SourceControl.Undo(undoItems.Concat(dependentObjectsForCheck));
				};
			backgroundWorker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
				{
					if (this.view.IsDisposed)
						return;
					this.ShowSourceControlMessage(AlgorithmType.Undo, false, e.Error);

					// On success the database explorer nodes of the undone objects are refreshed,
					// using Source or, when missing, Target of each object.
					if (e.Error == null && this.Container.IsRegistered<IDbExplorerManager>())
						this.Container.Resolve<IDbExplorerManager>().RefreshNodes(this.documentViewPresenter.Model.Link.GetConnection(), undoItems.Select(item => item.Source ?? item.Target));

					if (!e.Cancelled && e.Error != null)
						this.view.ButtonsEnabled = true;
					backgroundWorker.TryDispose();
				};
			this.documentViewPresenter.BeginWaiting(false);

			this.ShowSourceControlMessage(AlgorithmType.Undo, true);

			backgroundWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Gets the latest versions of the checked rows of the get-latest list, in the same worker
		/// pattern as Undo.
		/// </summary>
		internal void GetLatest()
		{
			ILicenseInfo li = ServiceManager.Shell.ProductInfo as ILicenseInfo;
			if (li != null)
				li.ValidateLicense(true);

			var getLatestItems = this.getLatestList.Where(o => o.Checked).Select(o => o.ComparisonObject);

			if (!getLatestItems.Any())
			{
				ServiceManager.Messages.ShowWarning(ServiceManager.MainWindow, SourceControlSR.NoObjectsMarkedForGetLatest);
				return;
			}
			
			// If any selected object's target is a table, a data loss warning is shown and
			// choosing the second button (Cancel) stops the operation.
			if (getLatestItems.Any(item => item.Target != null && item.Target.ObjectType == "Table") && (ServiceManager.Messages.ShowMessage(ServiceManager.MainWindow, SourceControlSR.WarningOperationCanCauseLossOfData, string.Empty, new string[] { GlossaryRes.OkButton, GlossaryRes.CancelButton }, 0, 1, MessageIcon.Warning) == 1))
				return;

			this.view.ButtonsEnabled = false;

			BackgroundWorker backgroundWorker = new BackgroundWorker();
			backgroundWorker.DoWork += delegate
				{
					ICollection<ISchemaComparisonObject> dependentObjects;
					try
					{
						dependentObjects = this.documentViewPresenter.SourceControl.GetDependentObjects(getLatestItems, AlgorithmType.GetLatest);
					}
					finally
					{
						ServiceManager.SyncInvoke.Invoke(new Action(this.documentViewPresenter.EndWaiting), null);
					}
					// Filled by CheckDependency with accepted dependents that are not rows of the
					// get-latest list.
					List<ComparisonObject> dependentObjectsForCheck = new List<ComparisonObject>();
					if (dependentObjects != null && dependentObjects.Count > 0)
						if (!this.CheckDependency(dependentObjects, this.getLatestList, dependentObjectsForCheck))
							throw new OperationCanceledException();
					
					ServiceManager.SyncInvoke.Invoke(new Action(() => this.documentViewPresenter.BeginWaiting(true)), null);

					// The deferred selection is re-read here, so rows checked by the dependency
					// dialog are included alongside the extra dependents.
					this.documentViewPresenter.SourceControl.GetLatest(getLatestItems.Concat(dependentObjectsForCheck));
				};

			backgroundWorker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
				{
					if (this.view.IsDisposed)
						return;
					this.ShowSourceControlMessage(AlgorithmType.GetLatest, false, e.Error);

					if (e.Error == null && this.Container.IsRegistered<IDbExplorerManager>())
						this.Container.Resolve<IDbExplorerManager>().RefreshNodes(this.documentViewPresenter.Model.Link.GetConnection(), getLatestItems.Select(item => item.Source ?? item.Target));

					if (!e.Cancelled && e.Error != null)
						this.view.ButtonsEnabled = true;
					backgroundWorker.TryDispose();
				};
			this.documentViewPresenter.BeginWaiting(false);

			this.ShowSourceControlMessage(AlgorithmType.GetLatest, true);

			backgroundWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Sets or clears the check mark of every row in one list; the three methods differ only in
		/// the list they change.
		/// </summary>
		internal void CheckAllToCommit(bool include)
		{
			foreach (var item in this.commitList)
			{
				item.Checked = include;
			}
		}

		internal void CheckAllToGetLatest(bool include)
		{
			foreach (var item in this.getLatestList)
			{
				item.Checked = include;
			}
		}

		internal void CheckAllToConflict(bool include)
		{
			foreach (var item in this.conflictList)
			{
				item.Checked = include;
			}
		}

		/// <summary>
		/// Reloads source control state on a worker thread and rebuilds the lists on completion
		/// while keeping check marks.
		/// </summary>
		internal void Refresh()
		{
			this.view.ButtonsEnabled = false;
			var refreshWorker = new BackgroundWorker();
			// BeginRefresh captures the checked rows into the caches before the lists are rebuilt.
			this.documentViewPresenter.BeginWaiting(false);
			this.BeginRefresh();
			refreshWorker.DoWork += (s, e) => this.documentViewPresenter.SourceControl.Refresh();
			// Unlike the other operations, this handler ends the waiting state itself and always
			// re-enables the buttons, even after an error.
			refreshWorker.RunWorkerCompleted += (s, e) =>
			{
				if (this.view.IsDisposed)
					return;

				this.documentViewPresenter.EndWaiting();
				this.EndRefresh();
				refreshWorker.TryDispose();
				this.ShowSourceControlMessage(AlgorithmType.Refresh, false, e.Error);

				this.view.ButtonsEnabled = true;
			};
			this.ShowSourceControlMessage(AlgorithmType.Refresh, true);
			refreshWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Fills the text compare panel for the row at selectedIndex in itemsSource; a negative
		/// index clears captions, images and texts.
		/// </summary>
		internal void SelectedRowChanged(IList itemsSource, int selectedIndex)
		{
			if (selectedIndex < 0)
			{
				view.TextCompareHost.SourceCaption = view.TextCompareHost.TargetCaption = string.Empty;
				view.TextCompareHost.EqualityImage = null;
				view.TextCompareHost.SourceImageIndex = view.TextCompareHost.TargetImageIndex = -1;
				view.TextCompareHost.CompareControl.ShowDifferences = false;
				view.TextCompareHost.CompareControl.SetTexts(string.Empty, string.Empty, null);
				return;
			}
			// Rows that are not source control view models leave the panel unchanged.
			ISourceControlItemViewModel item = itemsSource[selectedIndex] as ISourceControlItemViewModel;
			if (item == null)
				return;
			bool isTextModify;
			string textSource, textTarget, sourceFullName, targetFullName;
			if (!this.GetDiffText(item.ComparisonObject, out textSource, out textTarget, out sourceFullName, out targetFullName, out isTextModify))
				textSource = textTarget = string.Empty;
			string leftText = textSource;
			string rightText = textTarget;
			string leftCaption = CompareSR.ObjectDoesNotExist;
			string rightCaption = CompareSR.ObjectDoesNotExist;
			int imageIndex = -1;
			// Picks the equality image from the comparison state; any other state keeps -1.
			switch (item.ComparisonObject.State)
			{
				case ComparisonState.IdenticalSchemaOnly:
					imageIndex = 1819;
					break;
				case ComparisonState.IdenticalDataOnly:
					imageIndex = 1818;
					break;
				case ComparisonState.Equal:
					imageIndex = 1814;
					break;
				case ComparisonState.Different:
					imageIndex = 1815;
					break;
				default:
					break;
			}
			int leftImageIndex = -1;
			int rightImageIndex = -1;
			// A missing side keeps the "object does not exist" caption and image index -1.
			if (item.ComparisonObject.Source != null)
			{
				// Conflict rows use fixed side images instead of the per-type image.
				if (item.ChangeType == SourceControlSR.ChangeTypeConflictDisplayText)
					leftImageIndex = ServiceManager.Images.GetImageIndex(2711);
				else
					leftImageIndex = ServiceManager.Images.GetImageIndex(SytaTorUtils.GetImageByType(item.ComparisonObject.Source.ObjectType));
				leftCaption = sourceFullName;
			}
			if (item.ComparisonObject.Target != null)
			{
				if (item.ChangeType == SourceControlSR.ChangeTypeConflictDisplayText)
					rightImageIndex = ServiceManager.Images.GetImageIndex(2712);
				else
					rightImageIndex = ServiceManager.Images.GetImageIndex(SytaTorUtils.GetImageByType(item.ComparisonObject.Target.ObjectType));
				rightCaption = targetFullName;
			}

			// swap properties for latest changes
			if (item is GetLatestItemViewModel)
			{
				string tempCaption = leftCaption;
				leftCaption = rightCaption;
				rightCaption = tempCaption;
				string tempText = leftText;
				leftText = rightText;
				rightText = tempText;
				int tempImageIndex = leftImageIndex;
				leftImageIndex = rightImageIndex;
				rightImageIndex = tempImageIndex;
				// The two equality images are exchanged together with the sides, so the image
				// matches the swapped order.
				if (imageIndex == 1819)
					imageIndex = 1818;
				else if (imageIndex == 1818)
					imageIndex = 1819;
			}

			this.view.TextCompareHost.TargetImageIndex = rightImageIndex;
			this.view.TextCompareHost.SourceImageIndex = leftImageIndex;
			this.view.TextCompareHost.SourceCaption = leftCaption;
			this.view.TextCompareHost.TargetCaption = rightCaption;
			this.view.TextCompareHost.EqualityImage = ServiceManager.Images.GetImage(imageIndex);
			// ShowDifferences is turned off before the texts are set and on only after, so
			// differences are highlighted just when GetDiffText reports a text change.
			if (!isTextModify)
				this.view.TextCompareHost.CompareControl.ShowDifferences = false;
			this.view.TextCompareHost.CompareControl.SetTexts(leftText, rightText, this.documentViewPresenter.Model.Options.SchemaComparisonOptions);
			if (isTextModify)
				this.view.TextCompareHost.CompareControl.ShowDifferences = true;
		}

		/// <summary>
		/// Resolves the checked conflicts by keeping the local version, then re-caches check marks
		/// and rebuilds all three lists synchronously.
		/// </summary>
		internal void TakeMine()
		{
			var conflictItems = this.conflictList.Where(o => o.Checked).Select(o => o.ComparisonObject);
			if (!conflictItems.Any())
			{
				ServiceManager.Messages.ShowWarning(ServiceManager.MainWindow, SourceControlSR.NoObjectsMarkedForConflict);
				return;
			}
			this.documentViewPresenter.SourceControl.ResolveConflictMine(conflictItems);
			this.CacheSelectedItems();
			this.Update();
		}

		/// <summary>
		/// Same as TakeMine but keeps the repository version.
		/// </summary>
		internal void TakeTheirs()
		{
			var conflictItems = this.conflictList.Where(o => o.Checked).Select(o => o.ComparisonObject);
			if (!conflictItems.Any())
			{
				ServiceManager.Messages.ShowWarning(ServiceManager.MainWindow, SourceControlSR.NoObjectsMarkedForConflict);
				return;
			}
			this.documentViewPresenter.SourceControl.ResolveConflictTheirs(conflictItems);
			this.CacheSelectedItems();
			this.Update();
		}

		/// <summary>
		/// Passes the link and each row's Source, or Target when Source is null, to the
		/// "ChangesHistory" command of the "SourceControl" group.
		/// </summary>
		internal void ShowItemsHistory(List<ISourceControlItemViewModel> items)
		{
			var param = new KeyValuePair<IDatabaseToVersionControlLink, List<IDbObject>>(this.documentViewPresenter.Model.Link, items.Select(item => item.ComparisonObject.Source ?? item.ComparisonObject.Target).ToList());
			ServiceManager.Commands.InvokeCommand("ChangesHistory", "SourceControl", param);
		}

		internal void ShowSetingsForm()
		{
			this.documentViewPresenter.ShowSettingsForm();
		}

		#region Private Methods

		private void BeginRefresh()
		{
			this.CacheSelectedItems();
			view.BeginRefresh();
		}

		/// <summary>
		/// Replaces each cache's contents with the currently checked rows of its list.
		/// </summary>
		private void CacheSelectedItems()
		{
			CommitSelectionCache.Reset();
			foreach (var item in this.commitList)
				if (item.Checked)
					CommitSelectionCache.AddItem(item);

			GetLatestSelectionCache.Reset();
			foreach (var item in this.getLatestList)
				if (item.Checked)
					GetLatestSelectionCache.AddItem(item);

			ConflictSelectionCache.Reset();
			foreach (var item in this.conflictList)
				if (item.Checked)
					ConflictSelectionCache.AddItem(item);
		}

		/// <summary>
		/// Replaces a cache with objects passed by a command and refreshes, so Update later checks
		/// the matching rows.
		/// </summary>
		private void CacheChanges(SelectionCache cache, IEnumerable<IDbObject> changes)
		{
			// If any object has the type "Database", the cache is flagged as having all items
			// checked.
			bool isAllItemsChecked = changes.Any(dbObject => dbObject.ObjectType == "Database");
			// The cache is unlocked for the reset and refill, then locked again once filled.
			cache.Locked = false;
			cache.Reset();
			cache.IsAllItemsChecked = isAllItemsChecked;
			foreach (var item in changes)
				cache.AddItem(item);
			cache.Locked = true;
			// When an operation is already running, no refresh is started and the cache waits for
			// the next Update.
			if (!this.documentViewPresenter.IsBusy)
				this.Refresh();
		}

		private void EndRefresh()
		{
			this.Update();
			view.EndRefresh();
		}

		/// <summary>
		/// Rebuilds the three lists from the model's locally changed, remotely changed and
		/// conflicted objects.
		/// </summary>
		private void Update()
		{
			// The comparer orders objects by the supported object types of the link's provider.
			ObjectTypesComparer dbObjectsPriority = new ObjectTypesComparer(new List<string>(ServiceManager.GetContainer(this.documentViewPresenter.Model.Link.Provider).Resolve<IComparisonService>().Container.Resolve<ISchemaComparison>().SupportedObjectTypes), false);
			List<ComparisonObject> locallyChanged = new List<ComparisonObject>(this.documentViewPresenter.Model.LocallyChangedObjects);
			List<ComparisonObject> remotelyChanged = new List<ComparisonObject>(this.documentViewPresenter.Model.RemotelyChangedObjects);
			List<ComparisonObject> conflicted = new List<ComparisonObject>(this.documentViewPresenter.Model.ConflictedObjects);
			// Each list is sorted as a copy, so the model's own collections keep their order.
			locallyChanged.Sort(dbObjectsPriority);
			remotelyChanged.Sort(dbObjectsPriority);
			conflicted.Sort(dbObjectsPriority);
			// BeginUpdate/EndUpdate wrap each refill, and the finally block ends the update even
			// if building a row throws.
			this.commitList.BeginUpdate();
			try
			{
				this.commitList.Clear();
				foreach (ComparisonObject comparisonObject in locallyChanged)
				{
					CommitItemViewModel item = new CommitItemViewModel(comparisonObject);
					// Check marks come only from the cache, so rows not cached before the rebuild
					// start unchecked.
					item.Checked = this.CommitSelectionCache.ContainsItem(item);
					this.commitList.Add(item);
				}
			}
			finally
			{
				this.commitList.EndUpdate();
			}

			this.getLatestList.BeginUpdate();
			try
			{
				this.getLatestList.Clear();
				foreach (ComparisonObject comparisonObject in remotelyChanged)
				{
					GetLatestItemViewModel item = new GetLatestItemViewModel(comparisonObject);
					item.Checked = this.GetLatestSelectionCache.ContainsItem(item);
					this.getLatestList.Add(item);
				}
			}
			finally
			{
				this.getLatestList.EndUpdate();
			}
			this.conflictList.BeginUpdate();
			try
			{
				this.conflictList.Clear();
				foreach (ComparisonObject comparisonObject in conflicted)
				{
					ConflictItemViewModel item = new ConflictItemViewModel(comparisonObject);
					item.Checked = this.ConflictSelectionCache.ContainsItem(item);
					this.conflictList.Add(item);
				}
			}
			finally
			{
				this.conflictList.EndUpdate();
			}
		}

		/// <summary>
		/// Returns the DDL of one side of the comparison object using the schema comparison options
		/// and server information of the link's connection; the chosen side must not be null.
		/// </summary>
		private string GetCodeObjectDdl(ComparisonObject comparisonObject, bool isSource)
		{
			IServerInformation serverInformation = documentViewPresenter.Model.Link.GetConnection().ServerInformation;
			IOptionGroup compareOptions = this.documentViewPresenter.Model.Options.SchemaComparisonOptions;
			if (isSource)
			{
				return comparisonObject.Source.GetDdlText(compareOptions, serverInformation);
			}
			else
			{
				return comparisonObject.Target.GetDdlText(compareOptions, serverInformation);
			}
		}

		/// <summary>
		/// Fills names and DDL texts for each side that exists, leaving empty strings for a missing
		/// side, and always returns true.
		/// </summary>
		private bool GetDiffText(ComparisonObject item, out string sourceText, out string targetText, out string sourceFullName, out string targetFullName, out bool isTextModify)
		{
			sourceText = string.Empty;
			targetText = string.Empty;
			sourceFullName = string.Empty;
			targetFullName = string.Empty;
			isTextModify = false;
			// For example, a Modified object with both sides present counts as a text change,
			// while a Modified object with only a Source does not.
			isTextModify = item.State == ComparisonState.Different || (item.State == ComparisonState.Modified && item.Source != null && item.Target != null);

			if (item.Source != null)
				sourceFullName = item.Source.FullName;
			if (item.Target != null)
				targetFullName = item.Target.FullName;
			if (item.Source != null)
				sourceText = GetCodeObjectDdl(item, true);
			if (item.Target != null)
				targetText = GetCodeObjectDdl(item, false);

			return true;
		}

		/// <summary>
		/// Finds dependent objects of the checked rows, checks the matching unchecked rows, asks
		/// the user to confirm, and returns false if they decline.
		/// </summary>
		private bool CheckDependency(IEnumerable<ISchemaComparisonObject> dependentObjects, IEnumerable<ISourceControlItemViewModel> allItems, List<ComparisonObject> autoIncludedItems = null)
		{
			// Despite its name this holds the unchecked rows, the only ones that can be
			// auto-checked.
			IEnumerable<ISourceControlItemViewModel> checkedItems = allItems.Where(o => !o.Checked);
			List<ISourceControlItemViewModel> dependentItems = new List<ISourceControlItemViewModel>();
			// Drops dependents that are already checked rows, comparing Source, or Target when
			// Source is null, by reference.
			dependentObjects = dependentObjects.Where(d => allItems.FirstOrDefault(item => item.Checked && (d.Source ?? d.Target) == (item.ComparisonObject.Source ?? item.ComparisonObject.Target)) == null);
			// The copy fixes the filtered sequence once; CollectItem removes matched entries from
			// it, leaving only dependents without a row.
			List<ISchemaComparisonObject> dependentObjectsCopy = new List<ISchemaComparisonObject>(dependentObjects);
			foreach (ISourceControlItemViewModel checkedItem in checkedItems)
				this.CollectItem(checkedItem, dependentItems, checkedItem.ComparisonObject.Source ?? checkedItem.ComparisonObject.Target, dependentObjectsCopy);

			List<ISourceControlItemViewModel> includedItems = new List<ISourceControlItemViewModel>();
			if (autoIncludedItems != null)
			{
				// Only when the caller collects extra objects are unmatched dependents wrapped as
				// new checked rows and shown in the dialog.
				foreach (ISchemaComparisonObject obj in dependentObjectsCopy)
				{
					GetLatestItemViewModel dependentViewItem = new GetLatestItemViewModel(new ComparisonObject(obj));
					dependentViewItem.Checked = true;
					dependentItems.Add(dependentViewItem);
					includedItems.Add(dependentViewItem);
				}
			}

			// Nothing to confirm: the operation continues with the current selection.
			if (dependentItems.Count <= 0)
				return true;

			DialogResult answer;
			// On the worker thread the dialog is shown through SyncInvoke on the UI thread.
			if (ServiceManager.SyncInvoke.InvokeRequired)
				answer = (DialogResult)ServiceManager.SyncInvoke.Invoke((new Func<DialogResult>(() => new CheckDependencyForm(dependentItems).ShowDialog())), null);
			else
				answer = new CheckDependencyForm(dependentItems).ShowDialog();

			// Declining unchecks every row listed in the dialog, including rows the user had not
			// checked before.
			if (answer != DialogResult.OK)
			{
				foreach (var item in dependentItems)
					item.Checked = false;
				return false;
			}

			// For example, if a checked view depends on an unchecked table row and a procedure
			// without a row, the table row becomes checked and the procedure's object is returned
			// here.
			if (autoIncludedItems != null)
				autoIncludedItems.AddRange(includedItems.Select(item => item.ComparisonObject));
			return true;
		}

		/// <summary>
		/// Checks viewItem and adds it to checkedItems when its object matches a dependent object,
		/// then removes that dependent; a row already collected is skipped.
		/// </summary>
		private void CollectItem(ISourceControlItemViewModel viewItem, List<ISourceControlItemViewModel> checkedItems, IDbObject dbObject, IList<ISchemaComparisonObject> dependentObjects, IEqualityComparer<IDbObject> comparer = null)
		{
			if (checkedItems.Contains(viewItem))
				return;
			// Walking backwards keeps indices valid after RemoveAt; only the first match from the
			// end is removed.
			for (int i = dependentObjects.Count - 1; i >= 0; i--)
			{
				var obj = dependentObjects[i].Source ?? dependentObjects[i].Target;
				// Without a comparer, objects match only by reference.
				if (obj == dbObject || (comparer != null && comparer.Equals(obj, dbObject)))
				{
					viewItem.Checked = true;
					checkedItems.Add(viewItem);
					dependentObjects.RemoveAt(i);
					return;
				}
			}
		}
		#endregion

		#region Logging

		/// <summary>
		/// Writes an output line with the database, connection name, operation and result; the
		/// start call opens the "General" group and the end call closes it.
		/// </summary>
		private void ShowSourceControlMessage(AlgorithmType algorithm, bool start, Exception ex = null)
		{
			string result;
			if (start)
				result = SourceControlSR.SourceControlStarted;
			else
			{
				// An OperationCanceledException is reported as canceled, any other exception as
				// failed, and no exception as done.
				if (ex != null)
					result = ex is OperationCanceledException ? SourceControlSR.SourceControlCanceled : SourceControlSR.SourceControlFailed;
				else
					result = SourceControlSR.SourceControlDone;
			}
			string message = string.Format(CultureInfo.CurrentCulture,
				SourceControlSR.SourceControlOutput,
				this.documentViewPresenter.Model.Link.Database,
				this.documentViewPresenter.Model.Link.ConnectionName,
				UIUtils.AlgorithmTypeToString(algorithm),
				result);

			if (start)
				ServiceManager.Output.StartGroup("General", message, false);
			else
				ServiceManager.Output.EndGroup("General", message, false);
		}

		#endregion

		#endregion

		#region ICommandTarget Members

		public string ShortcutContext
		{
			get { return "SourceControl"; }
		}

		public void RegisterCommandHandlers(string commandName, string commandGroup, Devart.Shell.CommandHandler invoke, Devart.Shell.CommandHandler update)
		{
		}

		/// <summary>
		/// The five listed commands are handled here and enabled only while no operation is
		/// running.
		/// </summary>
		public CommandStatus UpdateCommand(ICommand command, object instance)
		{
			string commandName = command.Name;
			if (commandName == "Refresh" ||
				commandName == "CommitChanges" ||
				commandName == "GetLatestChanges" ||
				commandName == "ObjectCommitChanges" ||
				commandName == "ObjectGetLatestChanges")
			{
				command.Enabled = !documentViewPresenter.IsBusy;
				return CommandStatus.Handled;
			}
			return CommandStatus.Unhandled;
		}

		/// <summary>
		/// Commit and get-latest commands expect instance to be a non-null sequence of IDbObject;
		/// it seeds the matching cache before a refresh.
		/// </summary>
		public CommandStatus InvokeCommand(ICommand command, object instance)
		{
			switch (command.Name)
			{
				case "CommitChanges":
				case "ObjectCommitChanges":
					CacheChanges(CommitSelectionCache, (IEnumerable<IDbObject>)instance);
					return CommandStatus.Handled;
				case "GetLatestChanges":
				case "ObjectGetLatestChanges":
					CacheChanges(GetLatestSelectionCache, (IEnumerable<IDbObject>)instance);
					return CommandStatus.Handled;
				case "Refresh":
					// A refresh requested while busy is handled but ignored.
					if (!this.documentViewPresenter.IsBusy)
						this.documentViewPresenter.Refresh();
					return CommandStatus.Handled;
				default:
					return CommandStatus.Unhandled;
			}
		}

		#endregion
	}
}
