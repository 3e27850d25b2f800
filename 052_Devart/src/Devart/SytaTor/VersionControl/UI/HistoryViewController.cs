/*
 * Drives a version-control history view: it keeps a table of revisions and a table of changed
 * items, both bound to the view, and fills them from a leased repository client. SetInputPaths
 * must run first, because until it sets Initialized the public operations return without doing
 * anything. SetSchema loads the history into the revisions table, UpdateRevisionItemsTable turns
 * the view's selected revisions into item rows, and setting SelectedItem fills the shared
 * PathTranslationData and fetches both file texts. Each asynchronous step runs between StartTask
 * and EndTask, which share one cancellation source and a busy count, so starting a request cancels
 * the one before it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.ComponentModel;
using Devart.Shell .UI ;
using Devart.Shell .Drawing;

namespace Devart.SytaTor.VersionControl.UI
{
	internal class HistoryViewController : IDisposable
	{
		#region Private data

		/// <summary>
		/// Resolved from the service container when the controller is built; every request leases
		/// its client from here.
		/// </summary>
		private readonly IVersionControlClientManager _clientManager = ServiceManager.Container.Resolve<IVersionControlClientManager>();
		private readonly IHistoryView _view;
		/// <summary>
		/// Revision items items model.
		/// </summary>
		private System.Data.DataTable _modelRevisions = null;
		private System.Data.DataColumn _colRevisionId = null;
		private System.Data.DataColumn _colDatetime = null;
		private System.Data.DataColumn _colOwner = null;
		private System.Data.DataColumn _colComment = null;
		private System.Data.DataColumn _colInstance = null;
		/// <summary>
		/// Revision item list model.
		/// </summary>
		private System.Data.DataTable _modelItems = null;
		private System.Data.DataColumn _colOperation = null;
		private System.Data.DataColumn _colNativeOperation = null;
		private System.Data.DataColumn _colPath = null;
		private System.Data.DataColumn _colOldPath = null;
		private System.Data.DataColumn _colSource = null;
		private System.Data.DataColumn _colTarget = null;
		/// <summary>
		/// Always null or a row of _modelItems; the SelectedItem setter enforces this.
		/// </summary>
		private System.Data.DataRow _selectedItem = null;
		private IRepositoryInfo _repository;
		private IVersionControlPath _translationPath;
		/// <summary>
		/// Shared between the SelectedItem setter, which writes the operation, revisions and paths,
		/// and GetFilesText, which reads them and stores the fetched texts.
		/// </summary>
		private readonly PathTranslationData _translationData;

		/// <summary>
		/// Allows to cancel getting revisions and changesets.
		/// </summary>
		private CancellationTokenSource _cancellationTokenSource = null;
		/// <summary>
		/// Number of running requests.
		/// </summary>
		private ushort _busyCount = 0;
		/// <summary>
		/// Null means no filtering; SetInputPaths turns an empty sequence into null.
		/// </summary>
		private IEnumerable<string> _targetPaths;
		private bool _initialized;
		private IErrorProvider _historyErrorProvider;
		#endregion

		#region Public members

		public HistoryViewController(IHistoryView view)
		{
			_translationData = new PathTranslationData();
			_view = view;
			SetModel();
		}

		internal IErrorProvider HistoryErrorProvider
		{
			get { return _historyErrorProvider; }
			set { _historyErrorProvider = value; }
		}

		public bool IsIdle
		{
			get { return _busyCount == 0; }
		}

		public bool Initialized
		{
			get { return _initialized; }
			private set { _initialized = value; }
		}

		public DataRow SelectedItem
		{
			get { return _selectedItem; }
			set
			{
				if (!Initialized || _selectedItem == value)
					return;

				// IndexOf returns -1 for a row from another table, so only rows built by
				// LoadingData are accepted.
				if (value != null && _modelItems.Rows.IndexOf(value) < 0)
					throw new ArgumentException("Row must belong to revision items table");

				_selectedItem = value;
				ClearError();

				if (_selectedItem == null)
				{
					_view.SourceCaption = _view.TargetCaption = string.Empty;
					_view.SourceImageIndex = _view.TargetImageIndex = -1;
					_view.EqualityImage = null;
					_view.CleanFilesText();
					return;
				}

				// The Operation column is typed as ChangeType, so this unboxing cast matches what
				// LoadingData stored.
				_translationData.Operation = (ChangeType)_selectedItem[_colOperation.ColumnName];
				_translationData.Target = _selectedItem[_colTarget.ColumnName] as IRevision;
				_translationData.Source = _selectedItem[_colSource.ColumnName] as IRevision;
				_translationData.CurrentPath = (string)_selectedItem[_colPath.ColumnName];
				// Only a rename has a distinct old path. For any other operation the old path is
				// set to the current path.
				_translationData.OldPath = _translationData.Operation == ChangeType.Rename
					? (string)_selectedItem[_colOldPath.ColumnName]
					: _translationData.CurrentPath;

				IEnumerable<IRevision> revisions = _view.GetSelectedRevisions(true);
				_view.SourceImageIndex = ServiceManager.Images.GetImageIndex(StandardIconId.SvnRevision, StandardIconId.Minus);
				_view.TargetImageIndex = ServiceManager.Images.GetImageIndex(StandardIconId.SvnRevision);
				_view.EqualityImage = new ImageDescriptor(ImageId.CoesCompare);

				// With no Source and a single selected revision there is no left side to name.
				// With several revisions, the caption falls back to the last selected one.
				if (_translationData.Source == null)
				{
					_view.SourceCaption = revisions.Count() == 1
						? SourceControlSR.ChangesHistoryNoRevision
						: string.Format(System.Globalization.CultureInfo.CurrentCulture,
										SourceControlSR.ChangesHistorySourceTargetCaption,
										revisions.Last().RevisionId);
				}
				else
				{
					_view.SourceCaption = string.Format(System.Globalization.CultureInfo.CurrentCulture,
														SourceControlSR.ChangesHistorySourceTargetCaption,
														_translationData.Source.RevisionId);
				}
				// With no Target, as for a deleted file, the right caption names the first
				// selected revision.
				if (_translationData.Target == null)
				{
					_view.TargetCaption = string.Format(System.Globalization.CultureInfo.CurrentCulture,
														SourceControlSR.ChangesHistorySourceTargetCaption,
														revisions.First().RevisionId);
				}
				else
				{
					_view.TargetCaption = string.Format(System.Globalization.CultureInfo.CurrentCulture,
														SourceControlSR.ChangesHistorySourceTargetCaption,
														_translationData.Target.RevisionId);
				}

				// Getting selected revision files.

				GetFilesText();
			}
		}

		/// <summary>
		/// Loads the repository history for the target paths into the revisions table. The view's
		/// OnGetRevisionsDone is called in every case, with the exception (a cancellation included)
		/// or with null.
		/// </summary>
		public async void SetSchema()
		{
			if (!Initialized)
				return;

			ClearError();

			var cancellationToken = StartTask();
			Exception capturedException = null;

			try
			{
				// Disposing the lease at the end of the using block releases the client even when
				// the history call throws.
				using (var client = await _clientManager.LeaseClientAsync(_repository, true, cancellationToken))
				{
					IRevision[] revisions = await client.Value.GetHistoryAsync(cancellationToken, _targetPaths);

					// A newer StartTask cancels this token, so this check stops stale results from
					// replacing the tables.
					cancellationToken.ThrowIfCancellationRequested();
					SetPath(revisions);
				}
			}
			catch (Exception ex)
			{
				// A cancelled request is not reported, but its exception still reaches the view.
				if (!cancellationToken.IsCancellationRequested)
					HandleError(ex);
				capturedException = ex;
			}
			finally
			{
				EndTask();
				_view.OnGetRevisionsDone(capturedException);
			}
		}

		/// <summary>
		/// Updates revision items list by selected revisions.
		/// </summary>
		public async void UpdateRevisionItemsTable()
		{
			if (!Initialized)
				return;

			ClearError();
			// Cancels whatever is running before the item table is cleared, so an older request
			// cannot add rows afterwards.
			_cancellationTokenSource?.Cancel();

			IEnumerable<IRevision> revisions = _view.GetSelectedRevisions(true);
			_view.Comment = string.Empty;
			_view.CleanFilesText();
			_modelItems.Clear();

			if (revisions == null || revisions.Count() == 0)
			{
				_view.OnGetRevisionItemsDone(null);
				return;
			}
			_view.Comment = revisions.First().Comment;

			// If revisions have loaded 
			if (revisions.All(r => r.Changeset != null))
			{
				LoadingData(revisions.ToArray());
				_view.OnGetRevisionItemsDone(null);
				return;
			}

			Exception capturedException = null;
			var cancellationToken = StartTask();

			try
			{
				using (var client = await _clientManager.LeaseClientAsync(_repository, true, cancellationToken))
				{
					// Changesets are described one at a time on the same leased client, with a
					// cancellation check before each call.
					foreach (IRevision revision in revisions)
					{
						cancellationToken.ThrowIfCancellationRequested();
						await client.Value.DescribeChangesetAsync(cancellationToken, revision);
					}
				}

				cancellationToken.ThrowIfCancellationRequested();

				LoadingData(revisions.ToArray());
			}
			catch (Exception ex)
			{
				capturedException = ex;
				if (!cancellationToken.IsCancellationRequested)
					HandleError(ex);
			}
			finally
			{
				EndTask();
				// If a newer request is still running, the view is told only when that one ends.
				if (IsIdle)
					_view.OnGetRevisionItemsDone(capturedException);
			}
		}

		/// <summary>
		/// Fills the item table from the selected revisions. Several revisions are merged by
		/// ConcatItems only when their count equals GetSelectedRevisions(false); otherwise
		/// ReverseChangeSet reads the first revision against the second. BeginLoadData suspends
		/// notifications and constraint checks while rows are added, and the finally block always
		/// restores them.
		/// </summary>
		private void LoadingData(IRevision[] selectedRevisions)
		{
			_modelItems.BeginLoadData();
			try
			{
				IEnumerable<RevisionItem> itemsToLoad;

				if (selectedRevisions.Length > 1 && selectedRevisions.Length == _view.GetSelectedRevisions(false).Count())
				{
					itemsToLoad = ConcatItems(selectedRevisions).Values.Cast<RevisionItem>();
				}
				else
				{
					itemsToLoad = ReverseChangeSet(selectedRevisions).Values.Cast<RevisionItem>();
				}

				// With target paths set, only items whose translated path is one of them are kept.
				if (_targetPaths != null)
				{
					itemsToLoad = itemsToLoad.Where(IsTargetRevisionItem);
				}

				foreach (RevisionItem item in itemsToLoad)
				{
					// ConcatItems marks the old-path entry of a merged rename as invalid, so the
					// rename shows as one row.
					if (item.IsValid)
					{
						DataRow row = _modelItems.NewRow();
						row[_colOperation.ColumnName] = (ChangeType)item.Operation;
						// ConcatItems never sets native text, so its rows get an empty string
						// here.
						row[_colNativeOperation.ColumnName] = item.NativeOperationText ?? string.Empty;
						row[_colPath.ColumnName] = item.Path;
						row[_colOldPath.ColumnName] = item.OldPath;
						row[_colSource.ColumnName] = item.Source;
						row[_colTarget.ColumnName] = item.Target;
						_modelItems.Rows.Add(row);
					}
				}
			}
			finally
			{
				_modelItems.EndLoadData();
			}
		}

		/// <summary>
		/// Removes only the errors this controller's provider added to the error list.
		/// </summary>
		private void ClearError()
		{
			if (HistoryErrorProvider != null)
				ServiceManager.ErrorList.RemoveErrors(HistoryErrorProvider);
		}

		/// <summary>
		/// Gets the texts of files based on the selected row.
		/// </summary>
		private async void GetFilesText()
		{
			// The left text is fetched from Source and the right text from Target, and only when
			// that revision is set. A missing side stays an empty string.
			bool isFileAdded = _translationData.Target != null;
			bool isFileDeleted = _translationData.Source != null;

			CancellationToken cancellationToken = StartTask();

			try
			{
				// Each call leases its own client, so both sides can be fetched at the same time.
				// A file missing at that revision gives an empty text.
				Func<string, string, Task<string>> getContent = async (path, rev) =>
				{
					using (var client = await _clientManager.LeaseClientAsync(_repository, true, cancellationToken))
					{
						try
						{
							return await client.Value.GetFileTextAsync(cancellationToken, path, rev);
						}
						catch (RevisionItemNotFoundException)
						{
							return string.Empty;
						}
					}
				};

				Task<string> oldFileContentTask = isFileDeleted ? getContent(_translationData.LeftPath, _translationData.Source?.RevisionId) : Task.FromResult(string.Empty);
				Task<string> newFileContentTask = isFileAdded ? getContent(_translationData.CurrentPath, _translationData.Target?.RevisionId) : Task.FromResult(string.Empty);

				await Task.WhenAll(oldFileContentTask, newFileContentTask);
				// The texts are stored only if no newer request has cancelled this one.
				cancellationToken.ThrowIfCancellationRequested();

				_translationData.SetOldFileText(oldFileContentTask.Result);
				_translationData.SetNewFileText(newFileContentTask.Result);

				oldFileContentTask = null;
				newFileContentTask = null;
			}
			catch (Exception ex)
			{
				// Not cancelled
				if (!cancellationToken.IsCancellationRequested)
					HandleError(ex);
			}
			finally
			{
				// Runs even after an error or cancellation and passes whatever formatted content
				// the translation data holds. EndTask comes after, so IsIdle is still false during
				// this callback.
				_view.OnGetFilesTextDone(_translationData.OldFormattedContent, _translationData.NewFormattedContent);
				EndTask();
			}
		}

		#endregion

		#region Private members

		/// <summary>
		/// Builds one item per non-directory entry of the first revision, keyed by path. Example
		/// with [r5, r4]: a modified file gets Source r4 and Target r5, an added file gets Source
		/// null and Target r5, and a deleted file gets Source r4 and Target null. With a single
		/// revision, Source is always null. Hashtable.Add throws if a path repeats within the
		/// changeset.
		/// </summary>
		private Hashtable ReverseChangeSet(IList<IRevision> changeset)
		{
			if (changeset == null || changeset.Count == 0)
				throw new NotImplementedException("No revisions");

			Hashtable map = new Hashtable();
			IRevision revision2 = changeset.Count == 1 ? null : changeset[1];
			IRevision revision1 = changeset[0];

			foreach (IRevisionItem revisionItem in revision1.Changeset)
			{
				if (revisionItem.ItemType != RevisionItemType.Directory)
				{
					RevisionItem value = new RevisionItem(revisionItem.Path, null, null)
					{
						Source = revisionItem.ChangeType == ChangeType.Add ? null : revision2,
						Target = revisionItem.ChangeType == ChangeType.Delete ? null : revision1,
						Operation = revisionItem.ChangeType,
						NativeOperationText = revisionItem.NativeChangeTypeText,
						OldPath = revisionItem.ChangeType == ChangeType.Rename ? revisionItem.OldPath : null
					};
					map.Add(revisionItem.Path, value);
				}
			}

			return map;
		}

		/// <summary>
		/// Merges several changesets into one item per path. Example with [r3, r2, r1], reversed to
		/// [r1, r2, r3]: a file in r1 and r3 gets Source r1 and Target r3, so Modify. A file only
		/// in r1 keeps Source r1 with no Target, so Delete. A file only in r2 has Target r2 and no
		/// Source, so Add.
		/// </summary>
		private Hashtable ConcatItems(IList<IRevision> revisionList)
		{
			if (revisionList == null || revisionList.Count == 0)
				throw new ArgumentException("Empty revisions list");

			// After reversing, index 0 supplies the Source side, and each later revision
			// overwrites Target, so the last one in this order wins.
			revisionList = revisionList.Reverse().ToList();

			Hashtable map = new Hashtable();
			IRevision revisionTarget = revisionList[0];
			foreach (var item in revisionTarget.Changeset)
			{
				if (item.ItemType == RevisionItemType.File)
				{
					// This first pass keeps only files, and Add throws if a path repeats in this
					// changeset.
					map.Add(item.Path, new RevisionItem(item.Path, revisionTarget, null));
				}
			}

			for (int i = 1; i < revisionList.Count; i++)
			{
				IRevision revisionSource = revisionList[i];
				foreach (IRevisionItem item in revisionSource.Changeset)
				{
					if (item.ItemType != RevisionItemType.Directory)
					{
						if (map.ContainsKey(item.Path))
						{
							var value = (RevisionItem)map[item.Path];
							value.Target = revisionSource;
						}
						else
						{
							RevisionItem value = new RevisionItem(item.Path, null, revisionSource);
							map.Add(item.Path, value);
							if (item.ChangeType == ChangeType.Rename)
							{
								value.Operation = ChangeType.Rename;
								value.OldPath = item.OldPath;
							}
							else
								value.Operation = null;
						}
					}
				}
			}

			// With one revision, every item becomes an Add whose Target is that revision.
			if (revisionList.Count == 1)
			{
				foreach (RevisionItem item in map.Values)
				{
					item.Operation = ChangeType.Add;
					item.Target = item.Source;
					item.Source = null;
				}

				return map;
			}

			foreach (RevisionItem item in map.Values)
			{
				// A rename whose old path is also in the map takes its Source from the old-path
				// entry, and that entry is hidden. A rename whose old path is not in the map falls
				// through to the Add/Delete/Modify choice.
				if (item.Operation != null
					&& item.Operation == ChangeType.Rename
					&& !String.IsNullOrEmpty(item.OldPath)
					&& map.ContainsKey(item.OldPath))
				{
					RevisionItem itemToErase = (RevisionItem)map[item.OldPath];
					itemToErase.IsValid = false;
					item.Source = itemToErase.Target ?? itemToErase.Source;
				}
				else
				{
					if (item.Source == null)
					{
						item.Operation = ChangeType.Add;
					}
					else if (item.Target == null)
					{
						item.Operation = ChangeType.Delete;
					}
					else
					{
						item.Operation = ChangeType.Modify;
					}
				}
			}

			return map;
		}

		#region Model Infractructure

		/// <summary>
		/// Sets model
		/// </summary>
		private void SetModel()
		{
			// Initialize columns.
			_colRevisionId = new DataColumn("ColId");
			_colRevisionId.Caption = SourceControlSR.ChangesHistoryRevision;
			_colDatetime = new DataColumn("ColDate");
			_colDatetime.Caption = SourceControlSR.ChangesHistoryDate;
			_colOwner = new DataColumn("ColAuthor");
			_colOwner.Caption = SourceControlSR.ChangesHistoryAuthor;
			_colComment = new DataColumn("ColComment");
			_colComment.Caption = SourceControlSR.ChangesHistoryComment;
			_colInstance = new DataColumn("ColRevisionInstance");
			_colInstance.DataType = typeof(IRevision);

			_modelRevisions = new DataTable();
			_modelRevisions.Columns.AddRange(
					new [] { _colRevisionId, _colDatetime, _colOwner, _colComment, _colInstance});

			_colOperation = new DataColumn("ColOperation");
			_colOperation.Caption = SourceControlSR.ChangesHistoryOperation;
			_colOperation.DataType = typeof(ChangeType);
			_colNativeOperation = new DataColumn("ColNativeOperation");
			_colPath = new DataColumn("ColPath");
			_colPath.Caption = SourceControlSR.ChangesHistoryPath;
			_colOldPath = new DataColumn("ColOldPath");
			_colSource = new DataColumn("ColSource");
			_colSource.DataType = typeof(IRevision);
			_colTarget = new DataColumn("ColTarget");
			_colTarget.DataType = typeof(IRevision);

			_modelItems = new DataTable();
			_modelItems.Columns.AddRange(
					new[] {_colOperation, _colNativeOperation, _colPath, _colOldPath, _colSource, _colTarget });

			// Both tables are bound here, in the constructor, so the view is bound before any data
			// arrives.
			_view.RevisionsDataSource = _modelRevisions;
			_view.RevisionItemsDataSource = _modelItems;
		}

		/// <summary>
		/// Switches the controller to a repository and an optional set of paths, cancelling any
		/// running request. It must be called before the other operations do anything.
		/// </summary>
		public void SetInputPaths(IRepositoryInfo repository, IEnumerable<string> paths = null)
		{
			_cancellationTokenSource?.Cancel();

			_repository = repository;
			_translationPath = VersionControlFactory.CreatePath(repository, null);
			_targetPaths = paths != null && paths.Any() ? paths : null;
			
			_translationPath = VersionControlFactory.CreatePath(repository, null);
			Initialized = true;
		}

		private void HandleError(Exception ex)
		{
			// Cancelling here stops the other steps that share the current token.
			_cancellationTokenSource?.Cancel();
			// Errors the report service treats as message exceptions go to the error list as plain
			// text; all others go to the general exception handler.
			if (HistoryErrorProvider != null && ServiceManager.GetService<IErrorReportService>().IsMessageException(this, ex))
				HistoryErrorProvider.AddError(ErrorCategory.Error, ex.Message, null, TextSpan.Empty);
			else
				ServiceManager.HandleException(this, ex);
		}

		private void SetPath(IRevision[] revisions)
		{
			// Resets the translation data and both tables before the new revisions are added. A
			// null or empty result leaves the tables empty.
			_translationData.Clear(revisions);

			_modelRevisions.Clear();
			_modelItems.Clear();
			_view.CleanFilesText();

			if (revisions == null || revisions.Count() == 0)
			{
				return;
			}

			foreach (IRevision c in revisions)
			{
				DataRow row = _modelRevisions.NewRow();
				row[_colRevisionId.ColumnName] = c.RevisionId;
				row[_colDatetime.ColumnName] = c.DateTime;
				row[_colOwner.ColumnName] = c.UserName;
				row[_colComment.ColumnName] = c.Comment;
				// Storing the revision object in its row lets the view return the selected
				// revisions as objects.
				row[_colInstance.ColumnName] = c;
				_modelRevisions.Rows.Add(row);
			}
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Cancels any running request. A later StartTask creates a new source, so the controller
		/// still works after this call.
		/// </summary>
		public void Dispose()
		{
			_cancellationTokenSource?.Cancel();
			_cancellationTokenSource?.Dispose();
			_cancellationTokenSource = null;
		}

		#endregion

		/// <summary>
		/// Starts task
		/// </summary>
		private CancellationToken StartTask()
		{
			// Each StartTask must be matched by one EndTask; every caller puts EndTask in a
			// finally block.
			++_busyCount;

			// Replacing the source cancels the token held by any earlier request, so only the
			// newest request keeps running.
			_cancellationTokenSource?.Cancel();
			_cancellationTokenSource?.Dispose();
			_cancellationTokenSource = new CancellationTokenSource();

			return _cancellationTokenSource.Token;
		}

		/// <summary>
		/// Ends task
		/// </summary>
		private void EndTask()
		{
			// Calling EndTask more often than StartTask is a pairing error and throws instead of
			// wrapping the unsigned count.
			if (_busyCount == 0)
				throw new InvalidOperationException();

			--_busyCount;
		}
		#endregion

		private bool IsTargetRevisionItem(RevisionItem item)
		{
			// Translates the item's path with RepositoryPathType.Repository and checks whether the
			// result is one of the target paths.
			return _targetPaths.Contains(_translationPath.TranslatePath(item.Path, RepositoryPathType.Repository));
		}

		/// <summary>
		/// Mutable working record for the merge methods. Operation stays null while ConcatItems
		/// builds the map, and IsValid false keeps a row out of the table.
		/// </summary>
		private class RevisionItem
		{
			public RevisionItem(string path, IRevision source, IRevision target)
			{
				Path = path;
				Source = source;
				Target = target;
				Operation = null;
				IsValid = true;
			}

			public string Path { get; private set; }

			public string OldPath { get; set; }

			public IRevision Source { get; set; }

			public IRevision Target { get; set; }

			public ChangeType? Operation { get; set; }

			public string NativeOperationText { get; set; }

			public bool IsValid { get; set; }
		}
	}
}
