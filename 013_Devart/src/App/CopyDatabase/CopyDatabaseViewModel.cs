/*
 * Drives a database copy between two connections. Setting the source connection lists that
 * server's non-system databases as bindable items, and setting the target connection gives each
 * item a target name that does not clash. RunCopyAsync hands the included items to a lazily
 * created CopyWorkflow. The workflow reports back through OnProgress and ReportError, and those
 * updates reach the items and GeneralProgress on the thread of ServiceManager.SyncInvoke. A saved
 * choice of databases in DatabasesToSelect is applied once, after the source list is read, and is
 * then cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using App.Progress;
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.SchemaTools.CopyDatabase;
using Devart.Shell;
using Devart.Shell.Common;

namespace App.CopyDatabase
{
	internal class CopyDatabaseViewModel : ViewModelBase, IProgressListener, IProgressReporter
	{
		/// <summary>
		/// Engine that runs the copy. Its connections are clones of the public ones. Its options
		/// are a clone of the "CopyDatabase" option group, refreshed on construction, in
		/// LoadDatabases and after OK in the options dialog.
		/// </summary>
		readonly CopyDatabaseEngine settings;
		readonly BindingList<DatabaseItemViewModel> copyDatabaseItems = new BindingList<DatabaseItemViewModel>();
		/// <summary>
		/// Schemas skipped when the source list is read. "sys" is added per read when the server
		/// supports SupportsSysDatabase.
		/// </summary>
		private static string[] ignoredDatabases = new []{ "information_schema", "mysql", "performance_schema" };
		private CopyWorkflow copyWorkflow;
		private IDataConnection source;
		private IDataConnection target;
		/// <summary>
		/// One-shot choice of databases: ApplyDatabasesSelection applies it to the items and then
		/// sets it back to null.
		/// </summary>
		private IEnumerable<DatabaseSelection> databasesToSelect;
		private int generalProgress;
		private bool copyDatabasesInProgress;
		private TimeSpan copyDatabasesTime;
		private int itemProgress;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CopyDatabaseViewModel()
		{
			settings = new CopyDatabaseEngine();
			settings.Options = (CopyDatabaseOptions)((ICloneable)ServiceManager.Options.GetOptionGroup("CopyDatabase")).Clone();
		}

		public IDataConnection SourceConnection
		{
			get => source;
			set
			{
				if (SetPropertyValue(ref source, value, ReferenceEquals))
				{
					// The engine gets the ConnectionSupport of a clone, so the Open calls in this
					// class work on the clone, not on the caller's object. The source list is then
					// read again, and target names are recomputed if a target is set.
					settings.SourceConnection = getClone(source).ConnectionSupport;
					UpdateData(true);
				}
			}
		}

		public IDataConnection TargetConnection
		{
			get => target;
			set
			{
				if (SetPropertyValue(ref target, value, ReferenceEquals))
				{
					settings.TargetConnection = getClone(target).ConnectionSupport;
					// A new target only recomputes target names; the source list and its
					// checkboxes stay.
					UpdateData(false);
				}
			}
		}

		/// <summary>
		/// Copy DatabasesInProgress
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GetIsBusy()
		{
			return copyDatabasesInProgress;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SetIsBusy(bool value)
		{
			copyDatabasesInProgress = value;
		}

		/// <summary>
		/// Copy Databases Time
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public TimeSpan GetElapsed()
		{
			return copyDatabasesTime;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SetElapsed(TimeSpan value)
		{
			copyDatabasesTime = value;
		}

		/// <summary>
		/// Databases To Copy
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BindingList<DatabaseItemViewModel> GetItems()
		{
			return copyDatabaseItems;
		}

		/// <summary>
		/// Databases To Select
		/// </summary>
		public IEnumerable<DatabaseSelection> DatabasesToSelect
		{
			get => databasesToSelect;
			set
			{
				// Setting null from inside ApplyDatabasesSelection re-enters this setter, but the
				// empty check stops it from recursing.
				if (SetPropertyValue(ref databasesToSelect, value, ReferenceEquals) && !databasesToSelect.IsNullOrEmpty())
					ApplyDatabasesSelection();
			}
		}

		/// <summary>
		/// Общий прогресс
		/// </summary>
		public int GeneralProgress
		{
			get => generalProgress;
			set => SetPropertyValue(ref generalProgress, value);
		}

		/// <summary>
		/// Progress of each item
		/// </summary>
		private int ItemProgress
		{
			get => itemProgress;
			// Each database's share of the 500 progress points, set in RunCopyAsync.
			set => itemProgress = value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private CopyWorkflow getWorkflow()
		{
			// Created once and reused by RunCopyAsync and StartWorkflow. This instance is passed
			// as both the progress listener and the error reporter.
			if (copyWorkflow == null)
				copyWorkflow = new CopyWorkflow(this, this);
			return copyWorkflow;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private ISchemaObjectNameConverter getSchemaObjectNameConverter()
		{
			// The converter is resolved by the source provider, so name comparisons follow that
			// provider's identifier-case rules.
			Guid providerGuid = Guard.ArgumentNotNull(SourceConnection, nameof(SourceConnection)).Provider;
			return ServiceManager.GetContainer(providerGuid).Resolve<ISchemaObjectNameConverter>();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public async Task RunCopyAsync()
		{
			settings.SetDatabases(GetItems().Where(vm => vm.Included).Select(vm => vm.GetModel()).ToList());
			// Nothing is included, so the run returns without marking busy or touching progress.
			if (0 == settings.GetDatabases().Count)
				return;

			SetIsBusy(true);
			// Progress runs from 50 to 550. For example, 3 databases give (int)(500/3) = 166 each,
			// so the finished items reach only 548; the finally block then sets 550 exactly.
			ItemProgress = (int)(500.0 / settings.GetDatabases().Count);
			GeneralProgress = 50;
			var start = DateTime.Now;

			try
			{
				// Both engine connections are opened before the workflow starts.
				settings.SourceConnection.Open();
				settings.TargetConnection.Open();

				var workflow = getWorkflow();
				await workflow.CopyAsync(settings);
			}
			finally
			{
				// The finally block runs even if opening or copying throws. Clearing the list
				// means the next run rebuilds it from the items.
				GeneralProgress = 50 + 500;
				settings.GetDatabases().Clear();
				SetElapsed(TimeSpan.FromTicks(DateTime.Now.Ticks - start.Ticks));
				SetIsBusy(false);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void StartWorkflow()
		{
			getWorkflow().Start();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void LoadDatabases()
		{
			GeneralProgress = 0;
			// Snapshots the checked items and their flags into the field, bypassing the setter so
			// nothing is applied yet. UpdateData then clears the items, reads them again and
			// restores these choices through ApplyDatabasesSelection.
			databasesToSelect = GetItems().Where(itemVm => itemVm.Included).Select(itemVm => new DatabaseSelection()
			{
				SourceDatabase = itemVm.SourceDatabase,
				IncludeData = itemVm.IncludeData,
				DropIfExists = itemVm.DropIfExists
			}).ToArray();

			UpdateData(true);

			settings.Options = (CopyDatabaseOptions)((ICloneable)ServiceManager.Options.GetOptionGroup("CopyDatabase")).Clone();
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ShowOptions(IWin32Window owner)
		{
			using (CopyDatabaseOptionsForm form = new CopyDatabaseOptionsForm())
			{
				if (form.ShowDialog(owner) == DialogResult.OK)
					settings.Options = (CopyDatabaseOptions)((ICloneable)ServiceManager.Options.GetOptionGroup("CopyDatabase")).Clone();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private IDataConnection getClone(IDataConnection source)
		{
			IDataConnection conn = (IDataConnection)((ICloneable)source).Clone();

			// For an open connection set to prompt for a password, the clone gets the live
			// connection string and its connect form is suppressed.
			if (source.ConnectionSupport.IsOpen && source.ConnectionSupport.PromptForPassword)
			{
				conn.ConnectionSupport.ConnectionString = source.ConnectionSupport.ConnectionString;
				conn.SuppressConnectForm = true;
			}

			return conn;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateData(bool updateSourceData)
		{
			// Without a source there are no items, and target names are derived from the items, so
			// there is nothing to do.
			if (SourceConnection == null)
				return;

			if (updateSourceData)
				ReadDatabasesFromSourceConnection();
			if (TargetConnection != null)
				ReadDatabasesFromTargetConnection();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ReadDatabasesFromSourceConnection()
		{
			// Clearing drops all checkbox state. It comes back only through DatabasesToSelect.
			GetItems().Clear();

			settings.SourceConnection.Open();

			var ignored = new List<string>(ignoredDatabases);
			if (settings.SourceConnection.ServerInformation.IsPropertySupported("SupportsSysDatabase"))
				ignored.Add("sys");
			string[] databases = settings.SourceConnection.GetDatabaseNames(true);
			foreach (string database in databases)
			{
				if (ignored.Contains(database))
					continue;

				var copyDatabaseItemViewModel = new DatabaseItemViewModel(new CopyDatabaseItemDescription() { SourceDatabase = database });
				GetItems().Add(copyDatabaseItemViewModel);
			}

			ApplyDatabasesSelection();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ApplyDatabasesSelection()
		{
			Guard.ArgumentNotNull(SourceConnection, nameof(SourceConnection));

			// An empty selection leaves the items' flags as they are.
			if (DatabasesToSelect.IsNullOrEmpty())
				return;

			ISchemaObjectNameConverter schemaObjectNameConverter = getSchemaObjectNameConverter();

			foreach (DatabaseItemViewModel itemVm in GetItems())
			{
				// Matches with the provider's case-aware comparison and takes the first matching
				// selection.
				DatabaseSelection selected = DatabasesToSelect.FirstOrDefault(selection => schemaObjectNameConverter.Compare(itemVm.SourceDatabase, selection.SourceDatabase, ValidateOptions.ValidateIdentifierCase) == 0);
				if (selected != null)
				{
					itemVm.Included = true;
					itemVm.IncludeData = selected.IncludeData;
					itemVm.DropIfExists = selected.DropIfExists;
				}
				else
					itemVm.Included = itemVm.IncludeData = itemVm.DropIfExists = false;
			}

			// The selection is consumed, so later reads of the list do not apply it again.
			DatabasesToSelect = null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ReadDatabasesFromTargetConnection()
		{
			settings.TargetConnection.Open();
			string[] targetDatabaseNames = settings.TargetConnection.GetDatabaseNames(true);
			ISchemaObjectNameConverter nameConverter = getSchemaObjectNameConverter();
			foreach (DatabaseItemViewModel copyDatabaseItemViewModel in GetItems())
			{
				string suffix = null;
				int? suffixCount = null;
				string targetName = copyDatabaseItemViewModel.SourceDatabase;
				// A name is taken if it matches a database on the target or the TargetDatabase of
				// another item. Items are handled in list order.
				while (targetDatabaseNames.Any(targetDatabase => nameConverter.Compare(targetName, targetDatabase, ValidateOptions.ValidateIdentifierCase) == 0)
					|| GetItems()
						.Where(itemVm => itemVm != copyDatabaseItemViewModel)
						.Any(itemVm => nameConverter.Compare(targetName, itemVm.TargetDatabase, ValidateOptions.ValidateIdentifierCase) == 0))
				{
					// The first clash gives "_copy", because a null count concatenates as empty.
					// Later clashes give "_copy1", "_copy2" and so on. For example, "shop" with
					// "shop" and "shop_copy" on the target becomes "shop_copy1".
					if (!string.IsNullOrEmpty(suffix))
						suffixCount = (suffixCount == null ? 1 : suffixCount + 1);
					suffix = "_copy" + suffixCount;
					targetName = copyDatabaseItemViewModel.SourceDatabase + suffix;
				}
				// The suffix stays null when the source name is free.
				copyDatabaseItemViewModel.SetTargetSuffix(suffix);
				// Every item goes back to Waiting at 0 after the target names are recomputed.
				copyDatabaseItemViewModel.Progress = new CopyProgress(ProgressState.Waiting, 0);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void OnProgress(CopyDatabaseItemDescription sender, CopyProgress progress)
		{
			Action action = () =>
			{
				// Finds the item by model reference. First throws if no item wraps the sender.
				DatabaseItemViewModel copyItem = GetItems().First(vm => vm.GetModel() == sender);
				copyItem.Progress = progress;
				// Only a Finished or Cancelled stage adds the item's share to the overall
				// progress.
				if (progress.GetStage() == ProgressState.Finished || progress.GetStage() == ProgressState.Cancelled)
					GeneralProgress += ItemProgress;
			};
			// When called off the UI thread, the update is queued with BeginInvoke, and this
			// method returns without waiting for it.
			var syncInvoke = (ISynchronizeInvoke)ServiceManager.SyncInvoke;
			if (syncInvoke.InvokeRequired)
			{
				syncInvoke.BeginInvoke(action, null);
				return;
			}
			action();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ReportError(CopyDatabaseItemDescription sender, ErrorCategory category, string message)
		{
			Action action = () =>
			{
				DatabaseItemViewModel copyItem = GetItems().First(vm => vm.GetModel() == sender);
				// Errors build up on the item, with no clearing here.
				copyItem.Errors.Add(new Tuple<ErrorCategory, string>(category, message));
			};
			var syncInvoke = (ISynchronizeInvoke)ServiceManager.SyncInvoke;
			if (syncInvoke.InvokeRequired)
			{
				syncInvoke.BeginInvoke(action, null);
				return;
			}
			action();
		}
	}
}
