/*
 * Produces a database backup script by chaining a producer to two writers. A worker started in
 * StartedAsync runs WorkerDoBackup, which describes schema objects and reads table rows. It uses a
 * DDL generator, or a describer plus comparison service when IsComparisonServiceUsed is set, and
 * queues each piece as a BackupReaderItem in backupBuffer. ProcessRecord renders each queued item
 * through the script builder into a CharList buffer, which CheckOutputBuffer hands to
 * AsyncFileOutput for writing to FileName, zipped if compression is on. Progress and errors pass
 * through OnProgress and OnError, marshalled to Target when not on the main thread. OnFinish waits
 * for both writers, turns a recorded failure into a BackupException, prunes old timestamped
 * backups and reports requested objects that were never found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Wizard;
using Wintellect.PowerCollections;
using OperationAbortedException = Devart.Shell.OperationAbortedException;

namespace Devart.SytaTor
{
	/// <summary>
	/// Extracts data from a datatabse to the specified output.
	/// </summary>
	public abstract class Backup : BufferAsyncOperation<BackupReaderItem>, IDisposable
	{
		/// <summary>
		/// Describes the maximum output buffer size in bytes.
		/// </summary>
		public const int MaxOutputBufferSize = 8388608; // 8 mb

		#region Private Class Methods

		/// <summary>
		/// Builds the extension part of a backup name: ".zip" when compressed, otherwise ".sql".
		/// With extensionOnly, originalText has its extension replaced. With appendTime, the result
		/// is a space, an 8-digit date, a space, a 4-digit time and the extension, 17 chars in all
		/// for ".sql" or ".zip". The old-file cleanup below parses exactly that tail.
		/// </summary>
		public static string GenerateExtension(bool extensionOnly, bool compressed, bool appendTime, string originalText)
		{
			string extension = compressed ? ".zip" : ".sql";
			if (extensionOnly)
			{
				return Path.ChangeExtension(originalText, extension);
			}
			if (appendTime)
			{
				return " " + DateTime.Now.ToString("yyyyMMdd' 'HHmm", CultureInfo.InvariantCulture) + extension;
			}
		    return extension;
		}

		/// <summary>
		/// Maps the two export flags to a mode: structure and data give All, structure alone gives
		/// Metadata, data alone gives Data. Asking for neither throws ArgumentException, so callers
		/// must ensure at least one flag is set.
		/// </summary>
		public static BackupMode CalculateMode(bool exportStructure, bool exportData)
		{
			if (exportStructure)
			{
				if (exportData)
				{
					return BackupMode.All;
				}
				return BackupMode.Metadata;
			}
			if (exportData)
			{
				return BackupMode.Data;
			}
			throw new ArgumentException("Both parameters cannot be false");
		}

		/// <summary>
		/// Turns a progress event into display text written through progressMessage. For data
		/// progress ("Table Data" or "OnProgressOutputData") the text is always rebuilt. For every
		/// other group the first matching case wins, and when none matches, progressMessage is left
		/// unchanged from the previous call.
		/// </summary>
		public static void GenerateProgress(BackupProgressEventArgs e, ref string progressMessage, string exportingSchemaText, IFormatProvider progressFormat)
		{
			if (e.GroupName != "Table Data" && e.GroupName != "OnProgressOutputData")
			{
				string operationDescription = SR.Exporting;
				if (ServiceManager.UIShell != null && ServiceManager.UIShell.GUIMode == GUIMode.Console)
				{
					operationDescription = SR.ExportingConsole;
				}
				// An owner with no object or subgroup means a whole schema is being started, so
				// only the schema-level text is shown.
				if (!string.IsNullOrEmpty(e.OwnerName) && string.IsNullOrEmpty(e.ObjectName) && string.IsNullOrEmpty(e.SubGroupName))
				{
					progressMessage = string.Format(progressFormat, exportingSchemaText, new object[] { e.OwnerName });
					return;
				}
				if (e.GroupName == "OnProgressOutputDbObject" && !string.IsNullOrEmpty(e.ObjectName))
				{
					progressMessage = string.Format(progressFormat, operationDescription, new object[] { SR.ExportingGenerateDdl, e.ObjectName, e.GlobalProgress });
					return;
				}
				if (!string.IsNullOrEmpty(e.GroupName))
				{
					progressMessage = string.Format(progressFormat, operationDescription, new object[] { SR.ExportingGetMetadata, SytaTorUtils.GetStringResourceByType(e.GroupName, true), e.GlobalProgress });
					return;
				}
				if (e.GlobalProgress == 100)
				{
					progressMessage = string.Format(progressFormat, operationDescription, new object[] { SR.DoneText, string.Empty, e.GlobalProgress });
					return;
				}
			}
			else
			{
				progressMessage = string.Format(progressFormat, SR.BackupProgressPage_lbCurrentOperation, e.ObjectName);


				// Appends the row counter: " (from / to)" when a total row count is known (IndexTo
				// above zero), else just " (from)", both with N0 digit grouping from
				// progressFormat.
				progressMessage += e.IndexTo > 0 ? string.Format(progressFormat, " ({0} / {1})", e.IndexFrom.ToString("N0", progressFormat), e.IndexTo.ToString("N0", progressFormat)) : string.Format(progressFormat, " ({0})", e.IndexFrom.ToString("N0", progressFormat));
			}
		}

		/// <summary>
		/// Builds the full output path from the template: expanded output directory, base name
		/// without its extension, an optional " yyyyMMdd HHmm" stamp, then the base name's own
		/// extension. Only when the base name has no extension does compression decide between
		/// ".zip" and ".sql". For example, base "db" with compression and a stamp gives
		/// "&lt;dir&gt;\db &lt;8 digits&gt; &lt;4 digits&gt;.zip".
		/// </summary>
		private static string GenerateFileName(BackupTemplate backupTemplate)
		{
			bool compress = false;			
			compress = backupTemplate.CompressionInfo.Compress;

			string fullFileName = Path.Combine(backupTemplate.OutputDirectoryExpanded, Path.GetFileNameWithoutExtension(backupTemplate.BaseFileName));
			
			if (backupTemplate.AppendTimestamp)
            {
				fullFileName = fullFileName + " " + DateTime.Now.ToString("yyyyMMdd' 'HHmm", CultureInfo.InvariantCulture);
            }

           fullFileName += Path.HasExtension(backupTemplate.BaseFileName)
                                ? Path.GetExtension(backupTemplate.BaseFileName)
                                : GenerateExtension(false, compress, false, string.Empty);

            return fullFileName;
		}

		/// <summary>
		/// Starts the buffered operation; the base class then calls OnStart and StartedAsync below.
		/// </summary>
		public void StartBackup()
		{
			base.Start(false);
		}

		#endregion
		#region Private Members
		/// <summary>
		/// Captured in the constructor from the shell; chooses console output versus the output
		/// service for warnings and timing.
		/// </summary>
		private Devart.Shell.GUIMode GUIMode = Devart.Shell.GUIMode.Standard;
		/// <summary>
		/// Only the Lite build measures and reports total backup time in StartedAsync and OnFinish.
		/// </summary>
		private Devart.Shell.BuildType buildType = Devart.Shell.BuildType.Standard;
		#region Private Fields
		private IDataConnectionSupport connectionSupport;
		/// <summary>
		/// Lazily created by DmlGeneratorReader; used only to build SELECT statements for table
		/// data.
		/// </summary>
		private IDmlGenerator dmlGeneratorReader;
		/// <summary>
		/// Created lazily under ddlGeneratorCreatingLocker, so DoCancel can abort it without racing
		/// its creation.
		/// </summary>
		private IDdlGenerator ddlGenerator;
		private Devart.SytaTor.Data.IDbCommandExtension command;
		/// <summary>
		/// Full path of the output file. Set once by StartLogging or StartedAsync, whichever runs
		/// first, and excluded from the old-file cleanup.
		/// </summary>
		private string absoluteFileName;
		/// <summary>
		/// Threshold for currentBufferSize; once the estimate passes it, EnsureBackupBufferLock
		/// hands the filled backupBuffer on and starts a new one.
		/// </summary>
		private int maxBufferCacheSize = 5242880; // 5 mb
		private BackupTemplate backupTemplate;
		private Guid providerId;
		protected const string commentString = "-- ";
		private IScriptBuilder scriptBuilder;
		private ISchemaObjectNameConverter nameConverter;
		private Devart.SytaTor.CodeDom.ICodeFormatter formatter;
		private AsyncFileOutput fileOutput;
		private AsyncStarter worker;
		private DmlGeneratorTextWriter writer;
		/// <summary>
		/// Indexed by reader field ordinal; RetrieveAsString and RetrieveAsBinGetVal look up each
		/// field here, so it must hold an entry for every field they read.
		/// </summary>
		protected List<bool> isVarLengthColumn = new List<bool>();
		protected List<RetrieveDataMethod> retrieveDataMethods = new List<RetrieveDataMethod>();
		/// <summary>
		/// First failure reported by the worker or the file writer; OnFinish rethrows it wrapped in
		/// a BackupException.
		/// </summary>
		private Exception abortException;
		private LogFile logFile;

		/// <summary>
		/// Output char buffer that ProcessRecord fills and CheckOutputBuffer swaps for a fresh one
		/// from fileOutput; the script builder writes into whichever buffer is current.
		/// </summary>
		private CharList buffer;
		/// <summary>
		/// Columns of the table whose data is being rendered, set by PrepareForTable and used for
		/// every following Data item.
		/// </summary>
		private List<IDbColumn> currentColumns;
		private DmlParameters currentDmlParams;
		private IList<DmlColumnInfo> currentDmlColumninfos;
		/// <summary>
		/// Columns selected for the table currently being read, refilled by DataReader before each
		/// SELECT and passed to AnalyzeRowSize.
		/// </summary>
		private IList<IDbColumn> columns = new List<IDbColumn>();
		/// <summary>
		/// Per data-type counts of written values, only reported inside the out-of-memory message
		/// built by WriteRowData.
		/// </summary>
		private List<StatisticEntry> statistics = new List<StatisticEntry>(20);
		private SubTaskTypes currentSubTask;
		private int currentMaxPercent;
		private int currentTableIndex;
		private int errorsCount;
		private long startTime;
		private object ddlGeneratorCreatingLocker = new object();

		/// <summary>
		/// Tables whose data will be exported, filled either from DDL-generator events or from the
		/// schema describer; their count drives table progress.
		/// </summary>
		private IList<IDbObject> describedTables;
		/// <summary>
		/// Current producer buffer of reader items, obtained from LockNextBuffer and replaced when
		/// the size estimate grows too large.
		/// </summary>
		private IList<BackupReaderItem> backupBuffer;
		/// <summary>
		/// DDL held back until PostBackup, such as trigger scripts, so it appears after the table
		/// data.
		/// </summary>
		private IList<string> ddlToWriteAfter;
		private bool commitStarted;
		private int warningsCount;
		/// <summary>
		/// Rough byte estimate of what is queued in backupBuffer: two bytes per queued char, the
		/// AnalyzeRowSize value per row, plus variable-length value sizes.
		/// </summary>
		protected long currentBufferSize;
		/// <summary>
		/// TickCount of the last data-progress report, used to throttle reports to about one per
		/// second.
		/// </summary>
		private int dataLastTick;
		
		/// <summary>
		/// Used only when foreign keys are created after data: tables as described (with keys) and
		/// clones without keys, compared after data to emit the key DDL.
		/// </summary>
		private List<IDbObject> tablesWithForeignKeys;
		private List<IDbObject> tablesWithoutForeignKeys;
		/// <summary>
		/// Names explicitly requested per object type that have not yet been seen in generated DDL;
		/// whatever remains is reported as a warning at the end.
		/// </summary>
		private Dictionary<string, IList<string>> objectsNotFound;
		private EventHandler<BackupProgressEventArgs> ProgressEvent;
		private EventHandler<BackupErrorEventArgs> ErrorEvent;
		/// <summary>
		/// Maps each current column position to its entry in statistics, built once per table so
		/// rows need no lookup.
		/// </summary>
		private int[] statisticsColumnsIndexes;

		private long rowsCount;
		private long currentRowsCount;
		private long totalProcessedObjects;
		private IDbObjectDescriber serverDatabaseDescriber;
		private bool isComparisonServiceUsed;
		private ISchemaComparisonOptions comparisonOptions;
		private long totalProcessedRows;
		/// <summary>
		/// Number of rows per commit block; zero disables commit blocks.
		/// </summary>
		private long placeCommitAfterOption;
		#endregion
		#endregion
		#region Private Constructors
		/// <summary>
		/// Wires the file writer's failure and this operation's own Progress and Done events, and
		/// reads the shell's GUI mode and build type. ServiceManager.UIShell and
		/// ServiceManager.Shell must be available at construction.
		/// </summary>
		protected Backup(Guid providerId)
		{
			this.providerId = providerId;

			this.currentBufferSize = 0;

			this.fileOutput = new AsyncFileOutput();
			this.fileOutput.Failed += new EventHandler<AsyncExceptionEventArgs>(OnFileOutputFailed);

			this.Progress += new EventHandler<BackupProgressEventArgs>(this.OnLogProgress);
			this.Done += new EventHandler<AsyncOperationEventArgs>(Backup_Done);
			GUIMode = ServiceManager.UIShell.GUIMode;
			buildType = ServiceManager.Shell.ProductInfo.BuildType;
		}
		#endregion

		/// <summary>
		/// Returns the per-row byte estimate added to currentBufferSize for every row read from a
		/// table with the given columns.
		/// </summary>
		protected abstract long AnalyzeRowSize(IList<IDbColumn> supportedColumns);

		public IDataConnectionSupport ConnectionSupport
		{
			get { return connectionSupport; }
			set { connectionSupport = value; }
		}

		public string FileName
		{
			get { return absoluteFileName; }
		}

		public BackupTemplate BackupTemplate
		{
			get { return backupTemplate; }
			set { backupTemplate = value; }
		}

		public int ErrorsCount
		{
			get { return errorsCount; }
		}
		public int WarningsCount
		{
			get { return warningsCount; }
		}
		public Encoding FileEncoding
		{
			get
			{
				// Uses the system default encoding only when the connection reports exactly that
				// encoding; every other case writes UTF-8.
				return ConnectionSupport.GetProperty("Encoding") == Encoding.Default ? Encoding.Default : Encoding.UTF8;
			}
		}
		#region Protected Properties
		/// <summary>
		/// Resolved once per instance from the provider's container and then cached.
		/// </summary>
		protected virtual ISchemaObjectNameConverter NameConverter
		{
			get
			{
				if (nameConverter == null)
				{
					nameConverter = ServiceManager.GetContainer(providerId).Resolve<ISchemaObjectNameConverter>();
				}
				return nameConverter;
			}
		}
		protected virtual bool ScriptBuilderControlsTransaction
		{
			get { return true; }
		}
		protected IScriptBuilder ScriptBuilderOutput
		{
			// Created on first use and configured for direct writing with the template options.
			// Transaction handling is left to the caller when ScriptBuilderControlsTransaction is
			// overridden to false.
			get
			{
				if (scriptBuilder == null)
				{
					scriptBuilder = CreateScriptBuilder();
					scriptBuilder.DirectWrite = true;
					scriptBuilder.Options = backupTemplate.Options;
					scriptBuilder.ExternalTransactionHandling = !ScriptBuilderControlsTransaction;
				}
				return scriptBuilder;
			}
		}

		protected DmlParameters CurrentDmlParameters
		{
			get
			{
				if (currentDmlParams == null)
				{
					currentDmlParams = CreateDmlParameters();
				}
				return currentDmlParams;
			}
		}

		protected IList<DmlColumnInfo> CurrentDmlColumnInfos
		{
			get
			{
				if (currentDmlColumninfos == null)
				{
					currentDmlColumninfos = new List<DmlColumnInfo>();
				}
				return currentDmlColumninfos;
			}
		}
		/// <summary>
		/// Occurs when error during backup is detected.
		/// </summary>
		public event EventHandler<BackupErrorEventArgs> Error
		{
			// Lock-free subscription: the new delegate chain is only stored if ErrorEvent still
			// holds the value it was built from, otherwise the loop rebuilds it from the newer
			// value and tries again.
			add
			{
				EventHandler<BackupErrorEventArgs> original, toCompare;
				do
				{
					original = ErrorEvent;
					EventHandler<BackupErrorEventArgs> value2 = (EventHandler<BackupErrorEventArgs>)Delegate.Combine(original, value);
					toCompare = Interlocked.CompareExchange<EventHandler<BackupErrorEventArgs>>
						(ref ErrorEvent, value2, original);
				} while ((object)toCompare != (object)original);
			}

			remove
			{
				EventHandler<BackupErrorEventArgs> original, toCompare;
				do
				{
					original = ErrorEvent;
					EventHandler<BackupErrorEventArgs> value2 = (EventHandler<BackupErrorEventArgs>)Delegate.Remove(original, value);
					toCompare = Interlocked.CompareExchange<EventHandler<BackupErrorEventArgs>>(ref ErrorEvent, value2, original);
				} while ((object)toCompare != (object)original);
			}
		}

		/// <summary>
		/// Picks an object-specific message when the error concerns exactly one object, otherwise a
		/// generic one. forOutput selects the resource variant meant for output text rather than
		/// for a prompt.
		/// </summary>
		public static string FormatErrorMessage(BackupErrorEventArgs e, bool forOutput)
		{
			IDbObject errorObject = e.DbObjects != null && e.DbObjects.Length == 1 ? e.DbObjects[0] : null;
			if (errorObject != null)
			{
				if (!forOutput)
					return String.Format(CultureInfo.CurrentCulture, SR.ImportObjectError, errorObject.Name, e.Exception.Message);
				return String.Format(CultureInfo.CurrentCulture, SR.ImportObjectErrorLine, errorObject.Name, e.Exception.Message);
			}
			else
			{
				if (!forOutput)
					return String.Format(CultureInfo.CurrentCulture, DbErrorsRes.AskIgnoreError, e.Exception.Message);
				return String.Format(CultureInfo.CurrentCulture, DbErrorsRes.AskIgnoreErrorLine, e.Exception.Message);
			}
		}

		/// <summary>
		/// Returns true for system collections and, whatever the item, for the Udf, SymmetricKey,
		/// AsymmetricKey and Certificate groups. IsBackuped calls it with a null item, so for that
		/// caller only the four group names matter.
		/// </summary>
		public bool SkipCollectionItem(string objectType, DbObjectCollection item)
		{
			if (item == null || !item.IsSystem)
			{
				if (objectType == "Udf" || objectType == "SymmetricKey" || objectType == "AsymmetricKey" || objectType == "Certificate")
				{
					return true;
				}
				return false;
			}
			return true;
		}

		public virtual bool SkipChildrenItem(string objectType, IDbObject item)
		{
			return false;
		}
		#endregion
		#region Protected Methods

		protected ErrorAction OnError(BackupErrorEventArgs e)
		{
			return OnError(e, false);
		}

		private delegate ErrorAction OnErrorHandler(BackupErrorEventArgs e,bool fatal);

		/// <summary>
		/// Handles errors raised off the main thread by invoking OnError2 synchronously on Target.
		/// If that invocation throws, the exception is swallowed and the action already stored in
		/// e.DialogResult is returned.
		/// </summary>
		private ErrorAction OnError(BackupErrorEventArgs e, bool fatal)
		{
			if (inMainThread)
			{
				return OnError2(e, fatal);
			}
			else
			{
				try
				{
					object res = Target.Invoke(new OnErrorHandler(OnError2), new object[] { e, fatal });
					return (ErrorAction)res;
				}
				catch (Exception)
				{
			
				}
				return e.DialogResult;
			}
		}

		/// <summary>
		/// Overrides the <see cref="BufferAsyncOperation{TRecord}.OnStart"/> method
		/// and sets the initial data to start the backup.
		/// </summary>
		/// <param name="e">In this parameter, you can cancel the start of the backup.</param>
		protected override void OnStart(CancelEventArgs e)
		{
			// StartLogging may already set absoluteFileName so the log path can be placed relative
			// to the backup file.
			base.OnStart(e);
			warningsCount = 0;
			StartLogging();
			WarnAlterDataInBackupStructure();
		}
		/// <summary>
		/// Overrides the <see cref="BufferAsyncOperation{TRecord}.StartedAsync"/> method, inheriting from <see cref="AsyncOperation"/>, and sets the start of the asynchronous backup.
		/// </summary>
		protected override void StartedAsync()
		{
			base.StartedAsync();
			if (buildType == Devart.Shell.BuildType.Lite)
			{
				startTime = MiscUtils.StartTiming();
			}

			// Opens the connection and resets per-run state before the worker starts, since
			// WorkerDoBackup relies on it.
			InitializeBackup();

			if (string.IsNullOrEmpty(absoluteFileName))
			{
				absoluteFileName = GenerateFileName(backupTemplate);
			}

			// The worker produces reader items; a worker failure cancels the whole operation
			// through OnWorkerFailed.
			worker = new AsyncStarter(this, WorkerDoBackup);
			worker.Failed += new EventHandler<AsyncExceptionEventArgs>(OnWorkerFailed);
			worker.Start(false);

			fileOutput.FileName = FileName;
			fileOutput.Encoding = FileEncoding;
			fileOutput.CompressionInfo = this.BackupTemplate.CompressionInfo;
			// buffer is still null here, so this call takes the first output buffer from
			// fileOutput and points the script builder at it before the writer starts.
			CheckOutputBuffer();
			fileOutput.Start(false);
		}

		/// <summary>
		/// Overrides the <see cref="BufferAsyncOperation{TRecord}.OnFinish"/> method and performs finishing work of backup.
		/// </summary>
		protected override void OnFinish()
		{
			base.OnFinish();

			// Releases the last, partly filled output buffer so the file writer can write it and
			// finish.
			if (!fileOutput.IsDone) fileOutput.UnlockLastBuffer();


			// After a failure the waits below are skipped; the exception is reported by the
			// failure handlers instead.
			if (State == BufferAsyncOperationState.Failed) return;

			bool result = worker.WaitUntilDone();

			bool fileOutputDone = fileOutput.WaitUntilDone();



			if (buildType == Devart.Shell.BuildType.Lite)
			{
				if (GUIMode == Devart.Shell.GUIMode.Console)
				{
					Console.WriteLine(String.Format("Backup finished in {0} s", Math.Round(MiscUtils.FinishTiming(startTime), 3)));
				}
				else
				{
					IOutputService outputService = ServiceManager.TryGetService<IOutputService>();
					if (outputService != null)
						outputService.OutputString("General", String.Format("Backup finished in {0} s", Math.Round(MiscUtils.FinishTiming(startTime), 3)), false);
				}
			}


			if (abortException != null)
			    GenerateWorkerError();

            // A false result from either wait means that part did not complete normally. The code
            // polls every 100 ms until a failure handler has stored abortException, then throws
            // it.
            if (!result || !fileOutputDone)
            {
                while (abortException==null)
                {
                    Thread.Sleep(100);
                }
                GenerateWorkerError();
            }

			if (fileOutput.Zip64Used)
				AddWarning(ProviderSR.WarningZip64Used);
		
			
			// Reached only when no failure was thrown above; cleanup and the not-found report run
			// only for successful backups.
			backupTemplate.LastUsedDate = DateTime.Now;

			DeleteOldFiles();
			ShowNotFoundObjects();


		}
		/// <summary>
		/// Stops whichever describer the active mode uses, then the worker and the file writer,
		/// before the base cancellation.
		/// </summary>
		protected override void DoCancel()
		{
            if (isComparisonServiceUsed)
            {
                if (serverDatabaseDescriber != null && !serverDatabaseDescriber.IsDone)
                    serverDatabaseDescriber.Cancel();
            }
            else
            {
                // Same lock as DdlGenerator creation, so a generator being created right now is
                // either seen and aborted or not yet created; after cancellation its creation
                // fails in CheckCanceled.
                lock (ddlGeneratorCreatingLocker)
                {
                    if (ddlGenerator != null)
                        ddlGenerator.Abort();
                }
            }

			if (worker != null)
				worker.Cancel();

			if (fileOutput != null)
				fileOutput.Cancel();

			base.DoCancel();
		}
		protected virtual IDmlGenerator CreateDmlGenerator()
		{
			return ServiceManager.GetContainer(providerId).Resolve<IDmlGenerator>();
		}
		protected virtual IScriptBuilder CreateScriptBuilder()
		{
			return ServiceManager.GetContainer(providerId).Resolve<IScriptBuilder>("ScriptBuilder", (object[])null);
		}
		protected virtual DmlParameters CreateDmlParameters()
		{
			return ServiceManager.GetContainer(providerId).Resolve<DmlParameters>();
		}
		/// <summary>
		/// Renders one data row through the script builder. An OutOfMemoryException is rethrown
		/// with per-type value counts in its message, keeping the original as the inner exception.
		/// </summary>
		protected void WriteRowData(object[] values, IList<IDbColumn> columns, CharList builder)
		{
			GatherStatistics(columns);
			try
			{
				ScriptBuilderOutput.ProcessDmlValues(values);
			}
			catch (OutOfMemoryException e)
			{
				StringBuilder builder1 = new StringBuilder(512);
				builder1.AppendLine("Out Of Memory");

				foreach (StatisticEntry pair in statistics)
				{
					builder1.AppendLine(pair.TypeName + " appeared " + pair.Count);
				}

				throw new OutOfMemoryException(builder1.ToString(), e);
			}
			CheckOutputBuffer();
		}
		/// <summary>
		/// Consumer side: turns each queued item into output text. Items must arrive in producer
		/// order, because Data items use the columns set by the last NewTableDataInfo and
		/// EndOfTableData closes that block.
		/// </summary>
		protected override void ProcessRecord(BackupReaderItem record)
		{
			switch (record.ItemType)
			{
				case ReaderItemType.Statement:
					// Reference comparison: a statement that is the Environment.NewLine instance
					// itself gets no extra newline, so newline items are not doubled. Equal but
					// separate strings still get one.
					if (!isComparisonServiceUsed && (object)record.TextData != (object)Environment.NewLine)
						WriteOutputBuffer(Environment.NewLine);
					WriteOutputBuffer(record.TextData);
					break;
				case ReaderItemType.Char:
					WriteOutputBuffer(record.Char);
					break;
				case ReaderItemType.Data:
					WriteRowData(record.Data, currentColumns, buffer);
					break;
				case ReaderItemType.NewTableDataInfo:
					PrepareForTable(record);
					break;
				case ReaderItemType.EndOfTableData:
					FinishTableDataBlock(buffer);
					break;
				case ReaderItemType.BeginScript:
					WriteSessionParameters();
					break;
				case ReaderItemType.EndOfDml:
					ScriptBuilderOutput.EndDml();
					break;
				case ReaderItemType.EndScript:
					ScriptBuilderOutput.EndScript();
					break;
				case ReaderItemType.ScriptHeader:
					WriteOutputBuffer(record.TextData);
					break;
				default:
					throw new InvalidOperationException(string.Format("Unknown backup reader item '{0}'.", record.ItemType));
			}
		}
		protected virtual void WriteSessionParameters()
		{
			WriteOutputBuffer(Environment.NewLine);
			// Starts a DML script for the server. The flag is true for Data mode and whenever the
			// DDL-generator path is used.
			ScriptBuilderOutput.BeginScript(ScriptType.Dml, ConnectionSupport.ServerInformation, BackupTemplate.Mode == BackupMode.Data || !isComparisonServiceUsed);
		}
		protected virtual void FinishTableDataBlock(CharList buffer)
		{
			ScriptBuilderOutput.EndDmlForObject();
		}
		/// <summary>
		/// Sets the name used in the INSERT statements: the full name when UseSchemaNamePrefix is
		/// on, otherwise the validated, quoted short name. A column count is set when column names
		/// are requested or when some table columns were filtered out, so the statements must list
		/// columns.
		/// </summary>
		protected virtual void PrepareDmlParameters(IDbTable table, IList<IDbColumn> columns)
		{
			var name = BackupTemplate.Options.GetValue<bool>("UseSchemaNamePrefix")
				? table.FullName
				: NameConverter.Validate(table.Name, ValidateOptions.Cut | ValidateOptions.Quote);
			CurrentDmlParameters.ObjectFullName = name;
			if ((BackupTemplate.Options.IsOptionSupported("IncludeColumnNames") && BackupTemplate.Options.GetValue<bool>("IncludeColumnNames"))
			    || table.Columns.Count != columns.Count)
			{
				CurrentDmlParameters.ObjectColumnsCount = columns.Count;
			}
		}

		/// <summary>
		/// Rebuilds the column descriptions for the current table. ColumnIndex is the position in
		/// the filtered list, matching the value order in each row. The cast means every column
		/// must be a DbObjects.DbColumn, otherwise an InvalidCastException is thrown.
		/// </summary>
		protected virtual void PrepareDmlColumnInfos(IList<IDbColumn> columns)
		{
			CurrentDmlColumnInfos.Clear();
			
			for (int i = 0; i < columns.Count; i++)
			{
				IDbColumn column = columns[i];
				var dmlColumnInfo = new DmlColumnInfo(NameConverter.Validate(column.Name, ValidateOptions.Cut | ValidateOptions.Quote), column.DataType.Name,
				                                      column.DataType.Name, null);
				dmlColumnInfo.ColumnIndex = i;
				dmlColumnInfo.IsAlreadyFormatted = IsColumnValuePreFormatted(column);

				DbObjects.DbColumn col = (DbObjects.DbColumn)column;

				dmlColumnInfo.ColumnPrecision = col.Precision;
				dmlColumnInfo.ColumnLength = col.Length;
				dmlColumnInfo.ColumnScale = col.Scale;

				CurrentDmlColumnInfos.Add(dmlColumnInfo);
			}
		}
		protected virtual bool IsColumnValuePreFormatted(IDbColumn column)
		{
			return true;
		}
		protected void WriteOutputBuffer(string text)
		{
			WriteOutputBuffer(text, false);
		}
		protected void WriteOutputBuffer(string text, bool useFormatter)
		{
			if (useFormatter)
				text = Formatter.FormatText(text);
			buffer.AddRange(text);
			CheckOutputBuffer();
		}
		protected void WriteOutputBuffer(char c)
		{
			buffer.Add(c);
			CheckOutputBuffer();
		}
		/// <summary>
		/// Runs when the buffer does not exist yet or holds more than MaxOutputBufferSize chars.
		/// The full buffer goes to fileOutput, a fresh one comes back, and the script builder is
		/// redirected to it; without that last step the builder would keep writing into the
		/// handed-off buffer.
		/// </summary>
		protected virtual void CheckOutputBuffer()
		{
			if (buffer == null || buffer.Count > 0 && buffer.Count > MaxOutputBufferSize)
			{
				buffer = (CharList)fileOutput.LockNextBuffer(buffer);
				GC.WaitForPendingFinalizers();
				GC.Collect();
				ScriptBuilderOutput.Output = new CharListWriter(buffer);
			}

		}
		/// <summary>
		/// Runs a script unless an earlier call in the same chain already failed. failed is set
		/// before executing and cleared only on success, so after a non-fatal error the caller
		/// chooses to continue past, later calls sharing the flag are skipped. Fatal connection
		/// errors are rethrown as-is, and Abort throws a MessageException.
		/// </summary>
		protected void ExecuteScript(string script, string failMessage, ref bool failed)
		{
			if (!failed)
			{
				try
				{
					failed = true;
					Command.ExecuteNonQuery(script);
					failed = false;
				}
				catch (DbException e)
				{
					if (ConnectionSupport.IsFatalError(e))
					{
						throw;
					}
					MessageException ex = new MessageException(string.Format(CultureInfo.CurrentCulture, failMessage, e.Message), e);
					ErrorAction errorAction = OnError(new BackupErrorEventArgs("OperationDdlGenerate", new IDbObject[0], ex, ErrorAction.Abort));
					if (errorAction == ErrorAction.Abort)
						throw ex;
				}
			}
		}
		
		#region Private Methods
		/// <summary>
		/// Adds one to the statistics entry of each column's data type; relies on
		/// statisticsColumnsIndexes having been built by PrepareForTable for the same columns.
		/// </summary>
		private void GatherStatistics(IList<IDbColumn> columns)
		{
			for (int i = 0; i < columns.Count; i++)
			{
				statistics[statisticsColumnsIndexes[i]].Count++;
			}
		}

		private void GenerateWorkerError()
		{
			throw new BackupException(abortException);
		}

		/// <summary>
		/// Counts and logs every error. Fatal errors and StopOnError mode abort without asking.
		/// Otherwise Error subscribers may change e.DialogResult, which is returned; with no
		/// subscribers the preset action stands.
		/// </summary>
		private ErrorAction OnError2(BackupErrorEventArgs e, bool fatal)
		{
			errorsCount++;

            if ((bool)this.BackupTemplate.Options.GetValue("WriteLog"))
			{
				logFile.Write(Environment.NewLine);
				logFile.WriteError(e.Exception.Message);
			}
			if (fatal)
				return ErrorAction.Abort;

			if ((ErrorHandlingMode)this.BackupTemplate.Options.GetValue("ErrorHandlingMode") == ErrorHandlingMode.StopOnError)
			{
				return ErrorAction.Abort;
			}

			if (ErrorEvent == null)
			{
				return e.DialogResult;
			}

			ErrorEvent(this, e);
			return e.DialogResult;
		}
		/// <summary>
		/// Creates the log only when WriteLog is set. LogFileName is resolved against the backup
		/// file's directory, so absoluteFileName is generated here if still unset. A failed start
		/// leaves logFile null and rethrows.
		/// </summary>
		private void StartLogging()
		{
			IOptionGroup options = this.BackupTemplate.Options;
            if (!(bool)options.GetValue("WriteLog"))
				return;

			string fn = (string)options.GetValue("LogFileName");
			if (string.IsNullOrEmpty(absoluteFileName))
			{
				absoluteFileName = GenerateFileName(backupTemplate);
			}
			fn = FileUtils.EvaluateAbsolutePath(Path.GetDirectoryName(absoluteFileName), fn);

			logFile = new LogFile(fn, Encoding.UTF8);
			try
			{
				logFile.Start();
			}
			catch
			{
				logFile = null;
				throw;
			}

			IShell shell = ServiceManager.TryGetService<IShell>();
			if (shell != null)
				logFile.WriteLine(string.Format(CultureInfo.CurrentCulture, StringsRes.Log_AppNameFormat, shell.ApplicationName));
		}
		private void FinishLogging()
		{
			if (!(bool)this.BackupTemplate.Options.GetValue("WriteLog"))
				return;

			logFile.WriteLine(string.Empty);
			logFile.WriteLine(string.Format(CultureInfo.CurrentCulture, SR.Log_ErrorCountFormat, errorsCount));
			logFile.WriteLine(string.Format(CultureInfo.CurrentCulture, SR.Log_WarningCountFormat, warningsCount));
		}
		/// <summary>
		/// Counts a warning and shows it on the console or the General output pane; the log write
		/// is marshalled to Target.
		/// </summary>
		private void AddWarning(string warningText)
		{
			warningsCount++;
			if ((bool)this.BackupTemplate.Options.GetValue("WriteLog"))
				Target.Invoke(new System.Windows.Forms.MethodInvoker(delegate
					{
						logFile.WriteLine(string.Empty);
						logFile.WriteLine(warningText);
					}), null);

			if (GUIMode == Devart.Shell.GUIMode.Console)
			{
				Console.WriteLine(warningText);
			} else
			{
				IOutputService outputService = ServiceManager.TryGetService<IOutputService>();
				if (outputService != null)
					outputService.OutputString("General", warningText, false);
			}
		}
		
		/// <summary>
		/// Resets per-run counters and state, then prepares the describing path. Comparison mode
		/// only adjusts comparison options and skips the DDL generator entirely.
		/// </summary>
		protected virtual void InitializeBackup()
		{
			connectionSupport.Open();

			if (logFile != null)
			{
				// Logs the connection's display string when a data connection object exists,
				// otherwise the raw connection string.
				string connectionString = ConnectionSupport.DataConnection == null ? ConnectionSupport.ConnectionString : ConnectionSupport.DataConnection.DisplayConnectionString;
				logFile.WriteLine(string.Format(CultureInfo.CurrentCulture, DbStringsRes.Log_ConnectionString, connectionString));
			}


			currentSubTask = SubTaskTypes.None;
			errorsCount = 0;
			currentMaxPercent = 0;
			currentTableIndex = 0;
			currentRowsCount = 0;
			rowsCount = 0;
			ddlToWriteAfter = null;
			objectsNotFound = null;
			// Commit blocks are used only when the provider supports InsertCommit and it is
			// switched on; the block size then comes from InsertCommitAfter, otherwise zero turns
			// them off.
			PlaceCommitAfterOption = backupTemplate.Options.IsOptionSupported("InsertCommit")
			                         && (bool) backupTemplate.Options.GetValue("InsertCommit")
			                         	? (int) backupTemplate.Options.GetValue("InsertCommitAfter")
			                         	: 0;
			describedTables = tablesWithForeignKeys = null;
			tablesWithoutForeignKeys = null;

			writer = null;
			DmlGeneratorReader.Options = backupTemplate.Options;
			if (isComparisonServiceUsed)
			{
				ComparisonOptions.SetValue("IsPartOfScript", true);
				ComparisonOptions.SetValue("ExcludeDependencies", false); // do not add dependent objects which exists on the server but removed in backup structure scope 
				ComparisonOptions.SetValue("CompareSystemObjects", false);
				ComparisonOptions.SetValue("ExecuteAsSingleTransaction", false);
				return;
			}
			InitializeDdlGenerator();
		}
		/// <summary>
		/// Selects the exportable columns and caches, per column, the index of the statistics entry
		/// for its data type, adding new entries for types not seen yet. It then opens an INSERT
		/// block in the script builder for the table.
		/// </summary>
		protected virtual void PrepareForTable(BackupReaderItem record)
		{
			currentColumns = new List<IDbColumn>();
			for (int i = 0; i < record.Table.Columns.Count; i++)
			{
				if (IncludeColumnInBackupTableData(record.Table.Columns[i]))
				{
					currentColumns.Add(record.Table.Columns[i]);
				}
			}

			// generate lookup for statistics entries here
			// in order to avoid lookups for every datarow
			statisticsColumnsIndexes = new int[currentColumns.Count];

			for (int colIndex = 0; colIndex < currentColumns.Count; colIndex++)
			{
				int index = Algorithms.FindFirstIndexWhere(statistics,
					delegate(StatisticEntry pair) { return pair.TypeName == currentColumns[colIndex].DataType.Name; });

				if (index < 0)
				{
					index = statistics.Count;
					statistics.Add(new StatisticEntry(currentColumns[colIndex].DataType.Name, 0));
				}
				statisticsColumnsIndexes[colIndex] = index;
			}
			PrepareDmlParameters(record.Table, currentColumns);
			PrepareDmlColumnInfos(currentColumns);

			ScriptBuilderOutput.BeginDmlForObject(DmlType.Insert, CurrentDmlParameters, CurrentDmlColumnInfos, record.Table);
		}
		/// <summary>
		/// Lists previous timestamped backups of the same base name that should be removed, or
		/// returns null when neither a file-count nor an age limit is set. The newly written file
		/// is never in the list.
		/// </summary>
		private List<string> GetBackupFilesToDelete(BackupTemplate template)
		{
			if (template.MaxFilesCount == 0 && template.MaxDays == 0)
			{
				return null;
			}

			// all backup files
			string[] expanded = Directory.GetFiles(template.OutputDirectoryExpanded, string.Format(CultureInfo.InvariantCulture, "{0} ???????? ????.???", Path.GetFileNameWithoutExtension(template.BaseFileName)));

			// add backup files to list
			List<string> files = new List<string>(expanded);

			files.RemoveAll(delegate(string s) { return string.Compare(s, FileName, StringComparison.OrdinalIgnoreCase) == 0; });
			RemoveNameMismatchedCandidates(files);

			SortFilesByDateDescending(files);
			IdentifyOldFilesAndDates(files, template.MaxDays, template.MaxFilesCount, DateTime.Now);

			return files;
		}
		/// <summary>
		/// Keeps only names ending in a space, 8 digits, a space, 4 digits and ".sql" or ".zip".
		/// The i-- after RemoveAt keeps the index on the item that moved into the removed slot.
		/// </summary>
		static void RemoveNameMismatchedCandidates(List<string> files)
		{
			for (int i = 0; i < files.Count; i++)
			{
				if (!Regex.IsMatch(files[i], @". [0-9]{8} [0-9]{4}\.(sql|zip)\Z"))
				{
					files.RemoveAt(i--);
				}
			}
		}
		/// <summary>
		/// Compares the 13-char timestamp taken 17 chars from the end. Because left is compared
		/// with right, the list ends up oldest first, which is the order IdentifyOldFilesAndDates
		/// relies on.
		/// </summary>
		static void SortFilesByDateDescending(List<string> files)
		{
			files.Sort(delegate(string left, string right)
			           	{
			           		return String.CompareOrdinal(
			           			left.Substring(left.Length - 17, 13),
			           			right.Substring(right.Length - 17, 13));
			           	});
		}
		/// <summary>
		/// Leaves in files only those to delete. Files at or before now minus maxDays are always
		/// deleted. Of the rest, one slot is reserved for the new backup and the newest
		/// maxFilesCount-1 are kept. For example, maxFilesCount 3 with five remaining files keeps
		/// the two newest and deletes three. With maxFilesCount 0, no file is deleted for count.
		/// </summary>
		static void IdentifyOldFilesAndDates(List<string> files, int maxDays, int maxFilesCount, DateTime now)
		{
			List<string> toDate = null;

			if (maxDays > 0)
			{
				DateTime toDateValue = now.AddDays(-maxDays);
				string strToDate =
					toDateValue.ToString("yyyyMMdd' 'HHmm", CultureInfo.InvariantCulture);

				for (int i = 0; i < files.Count; i++)
				{
					string item = files[i];
					// The timestamps share the same fixed-width format, so an ordinal string
					// comparison orders them like the dates they encode.
					if (string.CompareOrdinal(item.Substring(item.Length - 17, 13), strToDate) <= 0)
					{
						files.RemoveAt(i--);
						if (toDate == null)
							toDate = new List<string>();

						toDate.Add(item);
					}
				}
			}

			// files already sorted; just delete files in a row
			if (maxFilesCount > 0)
			{
				maxFilesCount--;

				if (files.Count > maxFilesCount)
				{
					// The list is oldest first, so removing the last maxFilesCount entries keeps
					// the newest ones out of the delete list. With maxFilesCount 1 the range is
					// empty and every remaining file is deleted.
					files.RemoveRange(files.Count - maxFilesCount, maxFilesCount);
				}
				else
				{
					files.Clear();
				}
			}
			else
			{
				files.Clear();
			}

			if (toDate != null)
				files.AddRange(toDate);
		}
		/// <summary>
		/// Deletes each listed file and reports it to the console or output pane and the log. Only
		/// an IOException is turned into a warning; other exceptions stop the loop and propagate.
		/// </summary>
		private void DeleteOldFiles()
		{
			List<string> files = GetBackupFilesToDelete(backupTemplate);
			if (files != null)
			{
				foreach (string fileName in files)
				{
					try
					{
						// Directory.GetFiles returned full paths, so Path.Combine returns fileName
						// unchanged here.
						string fn = Path.Combine(backupTemplate.OutputDirectoryExpanded, fileName);
						File.Delete(fn);

						if (GUIMode == Devart.Shell.GUIMode.Console)
						{
							Console.WriteLine(string.Format(CultureInfo.CurrentCulture, SR.Log_AutoDeleteFile, fn));
						}
						else
						{
							IOutputService outputService = ServiceManager.TryGetService<IOutputService>();
							if (outputService != null)
								outputService.OutputString("General", string.Format(CultureInfo.CurrentCulture, SR.Log_AutoDeleteFile, fn), false);
						}

						if (logFile != null)
							logFile.WriteLine(string.Format(CultureInfo.CurrentCulture, SR.Log_AutoDeleteFile, fn));
					}
					catch (IOException e)
					{
						AddWarning(e.Message);
					}
				}
			}
		}
		/// <summary>
		/// Reports names that were asked for explicitly but never produced DDL, grouped by type, as
		/// one warning: a header, then lines of the form " Type: a, b".
		/// </summary>
		private void ShowNotFoundObjects()
		{
			StringBuilder message = null;

			if (objectsNotFound != null)
			{
				foreach (KeyValuePair<string, IList<string>> pair in objectsNotFound)
				{
					if (pair.Value.Count > 0)
					{
						if (message == null)
							message = new StringBuilder(SR.BackupObjectsNotFoundLogHeader);
						else
							message.Append(Environment.NewLine);

						message.AppendFormat(CultureInfo.CurrentCulture, " {0}: {1}", SytaTorUtils.GetStringResourceByType(pair.Key, true), pair.Value[0]);
						for (int i = 1; i < pair.Value.Count; i++)
						{
							message.Append(", ");
							message.Append(pair.Value[i]);
						}
					}

				}
			}

			if (message != null)
				AddWarning(message.ToString());
		}
		/// <summary>
		/// Data mode only exports table data, so any other selected object type triggers a single
		/// warning.
		/// </summary>
		private void WarnAlterDataInBackupStructure()
		{
			if (this.BackupTemplate.Mode == BackupMode.Data && this.BackupTemplate.DatabaseObjects != null)
			{
				foreach (var item in this.BackupTemplate.DatabaseObjects)
				{
					if (item.Key != "Table")
					{
						AddWarning(SR.BackupWarningObjectsCannotContaintData);
						return;
					}
				}
			}
		}

		#endregion
		/// <summary>
		/// A writer failure cancels everything, reports a fatal error, and records the exception if
		/// none was recorded earlier.
		/// </summary>
		private void OnFileOutputFailed(object sender, AsyncExceptionEventArgs e)
		{
			Cancel();
			OnError(new BackupErrorEventArgs("OperationDataBackup", null, e.Exception, ErrorAction.Abort), true);
			if (abortException == null)
			    abortException = e.Exception;
        }
		private void OnWorkerFailed(object sender, AsyncExceptionEventArgs e)
		{
			Cancel();
			if (abortException == null)
			    abortException = e.Exception;
		}
		/// <summary>
		/// Runs when the operation is done: writes the error and warning totals and closes the log.
		/// </summary>
		private void Backup_Done(object sender, AsyncOperationEventArgs e)
		{
			if (logFile != null)
			{
				FinishLogging();
				logFile.Dispose();
				logFile = null;
			}
		}
		/// <summary>
		/// Writes a log line for each generated object and each finished table's row total; other
		/// progress events are not logged.
		/// </summary>
		private void OnLogProgress(object sender, BackupProgressEventArgs e)
		{
			if (logFile == null)
				return;

			string message = string.Empty;
			if (e.GroupName == "OnProgressOutputDbObject")
			{
				message = string.Format(SR.ExportObject, SytaTorUtils.GetStringResourceByType(e.SubGroupName, false), e.ObjectName);
				logFile.WriteLine(message);
			}
			if (e.GroupName == "OnProgressOutputData")
			{
				message = string.Format(SR.ExportedData, e.ObjectName, e.IndexFrom);
				logFile.WriteLine(message);
			}
		}
		private void ddlGenerator_ObjectDdlGenerated(object sender, ObjectDdlGeneratedEventArgs e)
		{
			if (CancelRequested)
				return;
			OnObjectDdlGenerated(e);
		}
		/// <summary>
		/// Marks the error handled so the generator does not apply its own handling, and returns
		/// the action chosen through OnError.
		/// </summary>
		private void ddlGenerator_Error(object sender, DbObjectErrorEventArgs e)
		{
			e.Handled = true;
			e.Action = OnError(new BackupErrorEventArgs("OperationDataBackup", e.DbObjects, e.Exception, ErrorAction.Abort));
		}
		private void ddlGenerator_Progress(object sender, DescribeProgressEventArgs e)
		{
			// Checking cancellation here stops the generator from inside its own progress
			// callback.
			if (CancelRequested)
			{
				DdlGenerator.Abort();
				return;
			}
			currentMaxPercent = e.Position;
			OnProgress(e.OwnerName, e.ObjectName, e.GroupName, e.SubGroupName, BackupProgressCalculator(), 0, e.IndexFrom, e.IndexTo);
		}


		#endregion
		#region Events
		/// <summary>
		/// Occurs when backup process completes the next step in backup progress.
		/// </summary>
		public event EventHandler<BackupProgressEventArgs> Progress
		{
			// Same lock-free compare-and-swap subscription as the Error event, applied to
			// ProgressEvent.
			add
			{
				EventHandler<BackupProgressEventArgs> original, toCompare;
				do
				{
					original = ProgressEvent;
					EventHandler<BackupProgressEventArgs> value2 = (EventHandler<BackupProgressEventArgs>)Delegate.Combine(original, value);

					toCompare = Interlocked.CompareExchange<EventHandler<BackupProgressEventArgs>>(
						ref ProgressEvent, value2, original);
				} while ((object)toCompare != (object)original);
			}

			remove
			{
				EventHandler<BackupProgressEventArgs> original, toCompare;
				do
				{
					original = ProgressEvent;
					EventHandler<BackupProgressEventArgs> value2 = (EventHandler<BackupProgressEventArgs>)Delegate.Remove(original, value);
					toCompare = Interlocked.CompareExchange<EventHandler<BackupProgressEventArgs>>(ref ProgressEvent, value2, original);
				} while ((object)toCompare != (object)original);
			}
		}
		#endregion
		#region Fields

		public long TotalProcessedObjects
		{
			get { return totalProcessedObjects; }
			private set { totalProcessedObjects = value; }
		}
		public long TotalProcessedRows
		{
			get { return totalProcessedRows; }
			private set { totalProcessedRows = value; }
		}
		#endregion
		#region Protected .

		protected bool IsComparisonServiceUsed
		{
			get { return isComparisonServiceUsed; }
			set { isComparisonServiceUsed = value; }
		}


		protected virtual ISchemaComparisonOptions ComparisonOptions
		{
			get { return comparisonOptions; }
			set { comparisonOptions = value; }
		}
		protected long PlaceCommitAfterOption
		{
			get { return placeCommitAfterOption; }
			set { placeCommitAfterOption = value; }
		}
		#endregion Protected .
		#region DdlGnerator

		/// <summary>
		/// Only valid on the DDL-generator path; comparison mode throws. Created once under the
		/// lock, with its progress, error and generated-DDL events wired to this backup.
		/// </summary>
		protected IDdlGenerator DdlGenerator
		{
			get
			{
				if (isComparisonServiceUsed)
				{
					throw new InvalidOperationException();
				}

                lock (ddlGeneratorCreatingLocker)
					if (ddlGenerator == null)
					{
						CheckCanceled();
						ddlGenerator = CreateDdlGenerator();
						ddlGenerator.UseDefaultErrorHandler = false;
						ddlGenerator.ForceRefresh = true;
						ddlGenerator.Progress += new EventHandler<DescribeProgressEventArgs>(ddlGenerator_Progress);
						ddlGenerator.Error += new EventHandler<DbObjectErrorEventArgs>(ddlGenerator_Error);
						ddlGenerator.ObjectDdlGenerated += new EventHandler<ObjectDdlGeneratedEventArgs>(ddlGenerator_ObjectDdlGenerated);
					}
				return ddlGenerator;
			}
		}
		#endregion
		#region Private Properties
		/// <summary>
		/// Only valid in comparison mode. Created once from the provider's container with caching
		/// off and forced refresh, bound to the template's database, and with its errors routed
		/// through OnError.
		/// </summary>
		protected IDbObjectDescriber DbObjectDescriber
		{
			get
			{
				if (!isComparisonServiceUsed)
				{
					throw new InvalidOperationException();
				}

				if (serverDatabaseDescriber == null)
				{
					serverDatabaseDescriber = ServiceManager.GetContainer(providerId).Resolve<IDbObjectDescriber>();
					serverDatabaseDescriber.CacheObjects = false;
					serverDatabaseDescriber.ConnectionSupport = ConnectionSupport;
					serverDatabaseDescriber.DatabaseName = BackupTemplate.Database;
					serverDatabaseDescriber.ForceRefresh = true;
					serverDatabaseDescriber.Error += delegate(object sender, DbObjectErrorEventArgs e)
					{
						e.Action = OnError(new BackupErrorEventArgs("OperationDdlGenerate", e.DbObjects, e.Exception, ErrorAction.Abort));
					};
				}
				return serverDatabaseDescriber;
			}
		}
		protected IDmlGenerator DmlGeneratorReader
		{
			get
			{
				if (dmlGeneratorReader == null)
				{
					dmlGeneratorReader = CreateDmlGenerator();
					dmlGeneratorReader.Formatter = Formatter;
				}
				return dmlGeneratorReader;
			}
		}

		protected virtual Devart.SytaTor.CodeDom.ICodeFormatter Formatter
		{
			get
			{
				if (formatter == null)
				{
					formatter = ServiceManager.GetContainer(providerId).Resolve<IDbLanguageService>().CreateFormatter();
				}
				return formatter;
			}
		}
		protected Devart.SytaTor.Data.IDbCommandExtension Command
		{
			get
			{
				if (command == null)
				{
					command = connectionSupport.CreateCommand(null);
				}
				return command;
			}
		}
		#endregion
		#region Protected Properties
		/// <summary>
		/// Gets value indicating whether foreign keys are created after the table data.
		/// Default is <see langword="false"/>.
		/// </summary>
		protected virtual bool CreateForeignKeysAfterDml
		{
			get { return false; }
		}

		/// <summary>
		/// Maps sub-task progress to an overall percentage. In All mode schema work before data
		/// takes the first 25% (comparison) or 30%, data the next 70%, and work after data 95 to
		/// 100. For example, comparison mode at 50% of tables gives 25 + 35 = 60.
		/// </summary>
		private int BackupProgressCalculator()
		{
			switch (this.BackupTemplate.Mode)
			{
				case BackupMode.Metadata:
					return currentMaxPercent;
				case BackupMode.All:
					switch (currentSubTask)
					{
						case SubTaskTypes.Schema:
							return (int)(currentMaxPercent * 0.3f);
						case SubTaskTypes.SchemaBeforeData:
							return (int)(currentMaxPercent * 0.25f);
						case SubTaskTypes.Data:
							return (isComparisonServiceUsed ? 25 : 30) + (int)(TablesProgressCalculator() * 0.7f);
						case SubTaskTypes.SchemaAfterData:
							return 95 + (int)(currentMaxPercent * 0.05f);
						default:
							return 0;
					}
				case BackupMode.Data:
					return TablesProgressCalculator();
				default:
					return 0;
			}
		}
        /// <summary>
        /// Percent of rows read from the current table, capped at 100. It is zero when the total is
        /// unknown, which is the default from GetRowsCount.
        /// </summary>
        int RowsProgressCalculator()
		{
			if (rowsCount == 0)
			{
				return 0;
			}

			int percent = (int)((float)currentRowsCount / (float)rowsCount * 100);
			if (percent > 100)
				return 100;
			return percent;
		}
        /// <summary>
        /// Finished tables plus the current table's row share. For example, 4 tables, index 1 and
        /// half of its rows done give 25 + 50 / 4 = 37.
        /// </summary>
        int TablesProgressCalculator()
		{
			int count = describedTables == null ? 0 : describedTables.Count;
			if (count == 0)
				return 0;
			float perTable = count == 0 ? 0 : (float)currentTableIndex / (float)count * 100;
			if (rowsCount == 0)
				return (int)perTable;

			return (int)((float)perTable + (float)RowsProgressCalculator() / (float)count);
		}
		#endregion
		#region Private Fields

		#region Private Properties
		private bool IsSinglePageExport
		{
			// A null object selection means the whole database is exported rather than chosen
			// object types.
			get { return backupTemplate.DatabaseObjects == null; }
		}
		#endregion
		#endregion
		#region IDisposable Members
		~Backup()
		{
			Dispose(false);
		}

		/// <summary>
		/// Releases all resources used by Backup.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the resources used by Backup.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (ddlGenerator != null)
				{
					ddlGenerator.Progress -= new EventHandler<DescribeProgressEventArgs>(ddlGenerator_Progress);
					ddlGenerator.Error -= new EventHandler<DbObjectErrorEventArgs>(ddlGenerator_Error);
					ddlGenerator.ObjectDdlGenerated -= new EventHandler<ObjectDdlGeneratedEventArgs>(ddlGenerator_ObjectDdlGenerated);
					ddlGenerator = null;
				}

				if (worker != null)
				{
					worker.Dispose();
					worker = null;
				}

				if (logFile != null)
				{
					logFile.Dispose();
					logFile = null;
				}
			}
		}
		#endregion
		#region Protected Methods
		protected virtual IDdlGenerator CreateDdlGenerator()
		{
			return ServiceManager.GetContainer(providerId).Resolve<IDdlGenerator>();
		}
		/// <summary>
		/// Locks a connection into Command and hands it, the options and the connection support to
		/// the generator. Data mode turns off dependency analysis, and on the concrete generator
		/// type DDL output too, and passes a cloned option set with IncludeColumnsOnly so the
		/// template's own options stay unchanged.
		/// </summary>
		protected virtual void InitializeDdlGenerator()
		{
			InitializeConnection();
			DdlGenerator.Options = backupTemplate.Options;
			DdlGenerator.ConnectionSupport = ConnectionSupport;
			DdlGenerator.Command = Command;
			if (backupTemplate.Mode == BackupMode.Data)
			{
				if (ddlGenerator is Devart.SytaTor.Wizards.DdlGenerator)
				{
					((Devart.SytaTor.Wizards.DdlGenerator)ddlGenerator).NoDdlGenerate = true;
				}
				DdlGenerator.AnalyseDependencies = false;
				IOptionGroup options = (IOptionGroup)backupTemplate.Options.Clone();
				options.SetValue("IncludeColumnsOnly", true);
				DdlGenerator.Options = options;
			}
			else
			{
				DdlGenerator.AnalyseDependencies = true;
			}

			// A whole-database export needs the database to exist, and in Data mode asks only for
			// the Table group. Otherwise each selected group is added; an empty name list becomes
			// null, meaning every object of that type.
			if (IsSinglePageExport)
			{
				IDbObject selectedDb = ConnectionSupport.FindDatabase(backupTemplate.Database, null);
				if (selectedDb == null)
				{
					throw new NotExistedException(backupTemplate.Database);
				}
				if (backupTemplate.Mode == BackupMode.Data)
				{
					DdlGenerator.AddObjectInfo(backupTemplate.Database, "Table", null, (ICollection<string>)null);
				}
				else
				{
					DdlGenerator.AddObjectInfo(backupTemplate.Database, null, null, (ICollection<string>)null);
				}
			}
			else
			{
				foreach (KeyValuePair<string, IList<string>> pair in backupTemplate.DatabaseObjects)
				{
					IList<string> dbObjects = pair.Value;
					if (dbObjects != null)
					{
						if (dbObjects.Count == 0)
						{
							dbObjects = null;
						}
					}
					DdlGenerator.AddObjectInfo(backupTemplate.Database, pair.Key, null, dbObjects);

					// Only explicitly named objects are tracked, so they can be reported if never
					// found.
					if (dbObjects != null)
					{
						if (objectsNotFound == null)
							objectsNotFound = new Dictionary<string, IList<string>>();
						objectsNotFound.Add(pair.Key, new List<string>(dbObjects));
					}
				}
			}
		}

		/// <summary>
		/// Override this method to perform pre-backup work.
		/// </summary>
		protected virtual void PreBackup()
		{
			if (IsComparisonServiceUsed)
			{
				WriteBackupBuffer(SytaTorUtils.GenerateScriptHeader(ConnectionSupport, false), false);
			}
		}

		/// <summary>
		/// Override this method to perform post-backup work.
		/// </summary>
		protected virtual void PostBackup()
		{
			if (ddlToWriteAfter != null)
			{
				for (int i = 0; i < ddlToWriteAfter.Count; i++)
				{
					WriteBackupBuffer(Environment.NewLine, false);
					WriteBackupBuffer(ddlToWriteAfter[i], false);
				}
			}
			if (TotalProcessedObjects == 0)
			{
				WriteBackupBuffer(string.Format(CultureInfo.CurrentCulture, "{0}{1}", commentString, DbStringsRes.NoObjectsToExport), false);
			}
            WriteBackupBuffer(new BackupReaderItem(ReaderItemType.EndScript, null));
		}
		#region Data Generation specific methods
		/// <summary>
		/// Override this method to check whether you wnat to include column in dml.
		/// </summary>
		protected virtual bool IncludeColumnInBackupTableData(IDbColumn column)
		{
			return true;
		}
		/// <summary>
		/// Override this method to perform pre-backup work for each table.
		/// </summary>
		protected virtual void PreBackupTableData(IDbTable table)
		{
		}

		/// <summary>
		/// Override this method to perform post-backup work for each table.
		/// </summary>
		protected virtual void PostBackupTableData(IDbTable table)
		{
		}

		protected virtual long GetRowsCount(IDbTable table)
		{
			return 0;
		}
		#endregion
		#endregion
		#region Private Methods
		protected void AddDdlToWriteAfter(string ddl)
		{
			if (ddlToWriteAfter == null)
				ddlToWriteAfter = new List<string>();
			ddlToWriteAfter.Add(ddl);
		}
		/// <summary>
		/// Trigger DDL is held back until PostBackup so it lands after the table data in the
		/// script. All other DDL is queued at once after a newline.
		/// </summary>
		protected virtual void WriteDdlText(ObjectDdlGeneratedEventArgs e)
		{
			if (e.DbObject != null && e.DbObject.ObjectType == "Trigger")
			{
				AddDdlToWriteAfter(e.Ddl);
			}
			else
			{
				WriteBackupBuffer(Environment.NewLine, false);
				WriteBackupBuffer(e.Ddl, false);
			}
		}
		/// <summary>
		/// Handles each piece of generated DDL on the DDL-generator path. It counts successful
		/// objects and removes them from the not-found lists. In Data mode only failures and USE
		/// statements are written. Successfully described tables with at least one exportable
		/// column are queued for data export.
		/// </summary>
		protected virtual void OnObjectDdlGenerated(ObjectDdlGeneratedEventArgs e)
		{
			if (CancelRequested)
			{
				ddlGenerator.Abort();
				return;
			}

			// BeginScript is queued while no object has yet been counted as processed, so the
			// script is opened before the first object's DDL.
			if (TotalProcessedObjects == 0 && e.DbObject != null)
			{
                WriteBackupBuffer(new BackupReaderItem(ReaderItemType.BeginScript, null));
			}
			if (e.ObjectType == "ScriptCommentGeneral")
			{
				string s =e.Ddl;
                WriteBackupBuffer(new BackupReaderItem(ReaderItemType.ScriptHeader, s));
				return;
			}
			IDbObject dbObject = e.DbObject;
			if (dbObject != null && e.Exception == null)
			{
				TotalProcessedObjects++; // success

				if (objectsNotFound != null && objectsNotFound.ContainsKey(dbObject.ObjectType))
				{
					IList<string> foundObjectsList = objectsNotFound[dbObject.ObjectType];
					int foundItemIndex = foundObjectsList.IndexOf(dbObject.Name);
					if (foundItemIndex != -1)
					{
						foundObjectsList.RemoveAt(foundItemIndex);
					}
				}
			}

			IDbTable table = dbObject as IDbTable;
			if (backupTemplate.Mode == BackupMode.Data)
			{

				// A table that failed to describe is written as a commented error, optionally
				// preceded by the usual table-data comment.
				if (e.Exception != null && dbObject is IDbTable)
				{
					StringBuilder buf = new StringBuilder();
					bool genComment = backupTemplate.Options.GetValue<bool>("GenerateComments");
					if (genComment)
					{
						buf.Append(Environment.NewLine);
						string objectName = backupTemplate.Options.GetValue<bool>("UseSchemaNamePrefix")
						  ? table.FullName : NameConverter.Validate(table.Name, ValidateOptions.Cut | ValidateOptions.Quote);
						buf.Append(string.Format(CultureInfo.CurrentCulture, SR.CommentTableData, SytaTorUtils.TrimObjectName(objectName)));
					}
					buf.AppendLine();
					buf.Append(MiscUtils.CommentString(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.GenerateDataBackupError, table.Name, e.Exception.Message), commentString));
					WriteBackupBuffer(buf.ToString(), false);
				}
				else if (e.ObjectType == "UseStatement")
				{
					WriteDdlText(e);
				}

			}
			else
			{
				WriteDdlText(e);


				if (e.Exception == null && dbObject != null)
				{
					OnProgress(this.BackupTemplate.Database,
							e.DbObject.Name,
							"OnProgressOutputDbObject",
							dbObject.ObjectType,
							BackupProgressCalculator(),
							0,
							0,
							0);
				}

			}

			// analyse dbObj
			if (table != null && e.Exception == null && e.ObjectType.IndexOf("Table", StringComparison.Ordinal) >= 0)
			{
				// check backup option now
				if (backupTemplate.Mode != BackupMode.Metadata)
				{
					// A table without exportable columns only gets a note in the script.
					if (GetColumnsCount(table, null) == 0)
					{
						StringBuilder buf = new StringBuilder();
						buf.Append(Environment.NewLine);
						buf.Append(SR.NoSupportedColumns);
						WriteBackupBuffer(buf.ToString(), false);
					}
					else
					{
						if (describedTables == null)
						{
							describedTables = new List<IDbObject>();
						}
						describedTables.Add(table);
					}
				}
			}
		}
		protected void WriteBackupBuffer(string text, bool useFormatter)
		{
			if (useFormatter)
				text = Formatter.FormatText(text);

			// Two bytes per char feed the size estimate that decides when backupBuffer is handed
			// on.
			currentBufferSize += text.Length * 2;
            WriteBackupBuffer(new BackupReaderItem(text));
		}
		protected void WriteBackupBuffer(char c)
		{
			currentBufferSize += 2;
            WriteBackupBuffer(new BackupReaderItem(c));
		}
		/// <summary>
		/// Every queued item passes through here, so the buffer size check runs before each add.
		/// </summary>
		protected void WriteBackupBuffer(BackupReaderItem item)
		{
            EnsureBackupBufferLock();
            backupBuffer.Add(item);
		}
		
		/// <summary>
		/// Does nothing without subscribers. Off the main thread the event is posted with
		/// BeginInvoke without waiting, and any error from posting is ignored.
		/// </summary>
		protected void OnProgress(string ownerName, string objectName, string groupName, string subGroupName, int globalPos, int localPos, long indexFrom, long indexTo)
		{
			if (ProgressEvent == null)
				return;

			BackupProgressEventArgs args = new BackupProgressEventArgs(ownerName, objectName, groupName, subGroupName, globalPos, localPos, indexFrom, indexTo);
			if (inMainThread)
			{
				ProgressEvent(this, args);
				return;
			}
			try
			{
				Target.BeginInvoke(ProgressEvent, new object[] { this, args });
			}
			catch (Exception)
			{
			}
		}
		#endregion
		#region External Backup Procedure
		protected virtual object RetrieveProviderSpecificValue(IList<IDbColumn> supportedColumns, DbDataReader reader, int field)
		{
			return reader.GetProviderSpecificValue(field);
		}
		/// <summary>
		/// Only non-empty values of variable-length columns add to the size estimate, two bytes per
		/// char.
		/// </summary>
		protected object RetrieveAsString(DbDataReader reader, int field)
		{
			string value = reader.GetString(field);

			if (!string.IsNullOrEmpty(value))
			{
				if (isVarLengthColumn[field])
				{
					currentBufferSize += value.Length * 2;
				}
            }
                return value;


		}

		protected object RetrieveAsBinGetVal(DbDataReader reader, int field)
		{
			byte[] buffer = (byte[])reader.GetValue(field);
			if (isVarLengthColumn[field])
			{
				currentBufferSize += buffer.Length;
			}
			return buffer;
		}
		/// <summary>
		/// The first GetBytes call, with a null buffer, returns the field length; the second copies
		/// the data. A length above Int32.MaxValue makes Convert.ToInt32 throw an
		/// OverflowException.
		/// </summary>
		protected object RetrieveAsBytes(DbDataReader reader, int field)
		{
			int bufferSize = Convert.ToInt32(reader.GetBytes(field, 0, null, 0, 0));
			byte[] buffer = new byte[bufferSize];
            if (bufferSize > 0)
            {
                reader.GetBytes(field, 0, buffer, 0, bufferSize);
            }

			return buffer;
		}
		protected object RetrieveAsNonSpecific(DbDataReader reader, int field)
		{
			return reader.GetValue(field);
		}
		protected object RetrieveNumberAsString(DbDataReader reader, int field)
		{
			// Normalizes a comma decimal separator to a dot, so "3,14" becomes "3.14".
			return reader.GetString(field).Replace(',', '.');
		}


		protected virtual void InitializeConnection()
		{
			Command.Connection = (IDbConnection)connectionSupport.LockIDbConnection(null);
		}
		/// <summary>
		/// Returns the connection taken by InitializeConnection; relies on Command having been
		/// created there.
		/// </summary>
		protected virtual void ReleaseConnection()
		{
			if (command.Connection != null)
				connectionSupport.UnlockIDbConnection(command.Connection, false);
		}
		/// <summary>
		/// Stops a running read: kills and detaches the connection when the provider supports it,
		/// cancels the command, and closes the reader. Errors from closing are ignored.
		/// </summary>
		protected virtual void AbortReader(IDataReader reader, Devart.SytaTor.Data.IDbCommandExtension command)
		{
			try
			{
				if (ConnectionSupport.SupportKillIDbConnection)
				{
					ConnectionSupport.KillIDbConnectionAsync(command.Connection, null, null);
					command.Connection = null;
				}
				command.Cancel();
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
				{
					try
					{
						reader.Close();
					}
					catch
					{ }
				}
			}
		}
		/// <summary>
		/// Yields exactly one criteria pair for the schema; a null list means no name filter.
		/// </summary>
		protected virtual IEnumerable<KeyValuePair<string, string[]>> GetCriteria(string groupName, IList<string> list, string schemaName)
		{
			if (list == null)
				yield return new KeyValuePair<string, string[]>(schemaName, null);
			else
			{
				string[] criteria = new string[list.Count];
				list.CopyTo(criteria, 0);
				yield return new KeyValuePair<string, string[]>(schemaName, criteria);
			}
		}

		protected virtual IList<string> GetSchemaInfoGroups(IDbObject dbDatabase, SubTaskTypes subTaskType)
		{
			List<string> result =
				new List<string>(((IDbObjectDescriberHost)dbDatabase).GetSchemaInfoGroups(null));

			result.RemoveAll(delegate(string group) { return !IsBackuped(group, subTaskType); });
			return result;
		}

		protected virtual void OnDescribeCompleted()
		{
		}

		protected virtual void OnGroupDescribeCompleted(string group, IList<IDbObject> describedObjects)
		{
		}
		/// <summary>
		/// Writes the database creation script and then server-scope objects such as logins. USE
		/// DATABASE output is suppressed during this and restored afterwards. The database counts
		/// as one processed object.
		/// </summary>
		protected virtual void BackupSchemaCreateDatabase(SubTaskTypes subTaskType, IComparisonService comparisonService, IDbObject dbDatabase, List<IDbObject> serverScopeDescribedObjects)
		{
			dbDatabase.Describe(subTaskType == SubTaskTypes.SchemaBeforeData, null);


			object includeUseDatabase = ComparisonOptions.GetValue("IncludeUseDatabase");
			ComparisonOptions.SetValue("IncludeUseDatabase", false);
			comparisonService.WriteAlterScript(writer, new List<IDbObject>(new[] { dbDatabase }), null, ComparisonOptions, false);
			if (serverScopeDescribedObjects.Count > 0)
			{
				comparisonService.WriteAlterScript(writer, serverScopeDescribedObjects, null, ComparisonOptions, false);	
			}
			ComparisonOptions.SetValue("IncludeUseDatabase", includeUseDatabase);
			TotalProcessedObjects++;
		}
		#endregion


        /// <summary>
        /// Producer entry point run by the worker. The comparison path takes a connection itself
        /// and runs before-data schema, data and, except in Data mode, after-data schema. The other
        /// path runs the DDL generator and then the data. Any failure cancels the whole operation
        /// and rethrows.
        /// </summary>
        void WorkerDoBackup()
		{
			backupBuffer = LockNextBuffer(backupBuffer);
			if (isComparisonServiceUsed)
			{
				InitializeConnection();
			}

			try
			{
				PreBackup();
				if (isComparisonServiceUsed)
				{
					BackupSchemaObjects(SubTaskTypes.SchemaBeforeData);
					DataBackup2();
					if (backupTemplate.Mode != BackupMode.Data)
					{
						BackupSchemaObjects(SubTaskTypes.SchemaAfterData);
					}
				}
				else
				{

					BackupSchemaObjectsByDdlGenerator();
					DataBackup2();
				}

                PostBackup();
			}
			catch
			{
				Cancel();
				throw;
			}
			finally
			{
				currentSubTask = SubTaskTypes.None;
				try
				{
					ReleaseConnection();
				}
				finally
				{
					// The last buffer is always released so items already queued still reach
					// ProcessRecord, even after a failure.
					UnlockLastBuffer();
				}
			}
		}
        /// <summary>
        /// Exports every queued table in order and closes DML with EndOfDml; Metadata mode returns
        /// before writing anything. In Data mode the tables are first reordered by dependencies.
        /// </summary>
        void DataBackup2()
		{
			currentSubTask = SubTaskTypes.Data;
			CheckCanceled();
			if (backupTemplate.Mode == BackupMode.Metadata)
			{
				return;
			}

			if (backupTemplate.Mode == BackupMode.Data)
			{
				describedTables = GetSortedDependencies(describedTables);
			}

			currentTableIndex = 0;

			while (describedTables != null && currentTableIndex < describedTables.Count)
			{
				DataBackup((IDbTable)describedTables[currentTableIndex]);
				currentTableIndex++;

			}

            WriteBackupBuffer(new BackupReaderItem(ReaderItemType.EndOfDml, null));
        }

        /// <summary>
        /// Groups tables by object type and lets the provider's sorter order them. Lists of fewer
        /// than two tables, or a null table list, are returned unchanged. Every table must
        /// implement IDependencySortProvider.
        /// </summary>
        IList<IDbObject> GetSortedDependencies(IList<IDbObject> dbTables)
		{
			if (describedTables == null || dbTables.Count < 2)
			{
				return dbTables;
			}

			Dictionary<string, IList<IDependencySortProvider>> sortingTypes = new Dictionary<string, IList<IDependencySortProvider>>();
			foreach (IDbTable dbTable in dbTables)
			{
				if (!sortingTypes.Keys.Contains(dbTable.ObjectType))
				{
					sortingTypes[dbTable.ObjectType] = new List<IDependencySortProvider>();
				}
				sortingTypes[dbTable.ObjectType].Add((IDependencySortProvider)dbTable);
			}

			IIocContainer container = ServiceManager.Container[providerId];

			IDependencySorter sorter = container.Resolve<IDependencySorter>(new object[] { container, null });

			List<IDependencySortProvider> sortResults = sorter.SortByDependencies(sortingTypes);

			List<IDependencySortProvider> sortedEntities =
                sortResults.ConvertAll((IDependencySortProvider dep) => dep);

			List<IDbObject> sdbtables = new List<IDbObject>();

			foreach (IDependencySortProvider d in sortedEntities)
			{
				sdbtables.Add(d.SortEntity);
			}

			return sdbtables;
		}

		/// <summary>
		/// For each group to back up in this sub-task, pairs the group with its selected names, or
		/// null when the whole group is selected or nothing is listed for it.
		/// </summary>
		private IDictionary<string, IList<string>> GetSchemaInfoGroups(SubTaskTypes subTaskType)
		{
			IDictionary<string, IList<string>> schemaInfoGroups = new Dictionary<string, IList<string>>();
			IDbObject dbDatabase = ConnectionSupport.FindDatabase(this.BackupTemplate.Database, null);

			if (dbDatabase == null)
			{
				throw new NotExistedException(this.BackupTemplate.Database);
			}

			foreach (string group in GetSchemaInfoGroups(dbDatabase, subTaskType))
			{
				IList<string> list = this.BackupTemplate.DatabaseObjects != null
				&& this.BackupTemplate.DatabaseObjects.ContainsKey(group) ? this.BackupTemplate.DatabaseObjects[group] : null;

				schemaInfoGroups.Add(new KeyValuePair<string, IList<string>>(group, list));
			}
			return schemaInfoGroups;
		}

		/// <summary>
		/// Decides which object groups each comparison sub-task describes. Before data: everything
		/// except triggers in All mode, triggers with the rest in Metadata mode, and only tables in
		/// Data mode. After data: DDL triggers, plus DML triggers in All mode. DML triggers follow
		/// the Table selection and IgnoreDMLTriggers.
		/// </summary>
		private bool IsBackuped(string group, SubTaskTypes subTaskType)
		{
			if (SkipCollectionItem(group, null))
				return false;

			switch (backupTemplate.Mode)
			{
				case BackupMode.All:
					if (subTaskType == SubTaskTypes.SchemaBeforeData)
					{
						return group != "Trigger"
						       && group != "DdlTrigger"
						       && (this.BackupTemplate.DatabaseObjects == null || this.BackupTemplate.DatabaseObjects.ContainsKey(group));
					}
					if (subTaskType == SubTaskTypes.SchemaAfterData)
					{
						if (group == "Trigger")
						{
							return !ComparisonOptions.GetValue<bool>("IgnoreDMLTriggers")
							       && (this.BackupTemplate.DatabaseObjects == null || this.BackupTemplate.DatabaseObjects.ContainsKey("Table"));
						}
						return group == "DdlTrigger" && (this.BackupTemplate.DatabaseObjects == null || this.BackupTemplate.DatabaseObjects.ContainsKey(group));
					}
					break;
				case BackupMode.Metadata:
					if (subTaskType == SubTaskTypes.SchemaBeforeData)
					{
						if (group == "Trigger")
						{
							return !ComparisonOptions.GetValue<bool>("IgnoreDMLTriggers")
							       && (this.BackupTemplate.DatabaseObjects == null || this.BackupTemplate.DatabaseObjects.ContainsKey("Table"));
						}
						if (group == "DdlTrigger")
						{
							return false;
						}
						return this.BackupTemplate.DatabaseObjects == null || this.BackupTemplate.DatabaseObjects.ContainsKey(group);
					}
					if (subTaskType == SubTaskTypes.SchemaAfterData)
					{
						return group == "DdlTrigger" && (this.BackupTemplate.DatabaseObjects == null || this.BackupTemplate.DatabaseObjects.ContainsKey(group));
					}
					break;
				case BackupMode.Data:
					if (subTaskType == SubTaskTypes.SchemaBeforeData)
					{
						return group == "Table";
					}
					break;
			}
			return false;
		}

		/// <summary>
		/// Describes the groups for one sub-task and writes their scripts through the comparison
		/// service. Before data it also opens the script and writes the database and logins. After
		/// data it emits the foreign keys held back earlier by comparing tables with and without
		/// them.
		/// </summary>
		private void BackupSchemaObjects(SubTaskTypes subTaskType)
		{
			currentSubTask = subTaskType;
			IComparisonService comparisonService = ServiceManager.GetContainer(providerId).Resolve<IComparisonService>();
			
			// prepare
			IDbObject dbDatabase = null;
			if (this.BackupTemplate.Mode != BackupMode.Data)
			{
				dbDatabase = ConnectionSupport.FindDatabase(this.BackupTemplate.Database, null);

				if (dbDatabase == null)
				{
					throw new NotExistedException(this.BackupTemplate.Database);
				}
			}

			if (this.writer == null)
			{
				// Script text written by the comparison service goes through WriteBackupBuffer
				// into the producer queue like any other text.
				writer = new DmlGeneratorTextWriter(fileOutput.Encoding, new Action<string, bool>(WriteBackupBuffer), new Action<char>(WriteBackupBuffer));
			}

			List<IDbObject> describedObjects = new List<IDbObject>();
			List<IDbObject> serverScopeDescribedObjects = new List<IDbObject>();

			this.TotalProcessedObjects += BackupSchemaObjectsInternal(subTaskType, describedObjects, serverScopeDescribedObjects);

			if (subTaskType == SubTaskTypes.SchemaBeforeData)
			{
                WriteBackupBuffer(new BackupReaderItem(ReaderItemType.BeginScript, null));
				if (this.BackupTemplate.Mode != BackupMode.Data)
				{
					BackupSchemaCreateDatabase(subTaskType, comparisonService, dbDatabase, serverScopeDescribedObjects);
					serverScopeDescribedObjects = null;
					
				}
			}
			else
			{
				if (tablesWithForeignKeys != null)
				{
					if (tablesWithForeignKeys.Count > 0 || tablesWithoutForeignKeys.Count > 0)
					{
						// The database object is added to both lists, presumably as the script
						// target; the comparison of keyed tables against their key-less clones
						// produces only the foreign key DDL.
						tablesWithForeignKeys.Add(dbDatabase);
						tablesWithoutForeignKeys.Add(dbDatabase);
						comparisonService.WriteAlterScript(writer, tablesWithForeignKeys, tablesWithoutForeignKeys, ComparisonOptions, false);
                        tablesWithForeignKeys = tablesWithoutForeignKeys = null;
					}
				}
			}
			if (describedObjects.Count == 0)
			{
				return;
			}
			if (this.BackupTemplate.Mode == BackupMode.Metadata || this.BackupTemplate.Mode == BackupMode.All)
			{
				// The database object is placed first so the alter script covers the described
				// objects within it.
				describedObjects.Insert(0, dbDatabase);
				List<IDbObject> databasesList = new List<IDbObject>(new[] { dbDatabase });
				if (CancelRequested)
				{
					throw new OperationAbortedException();
				}
				comparisonService.WriteAlterScript(writer, describedObjects, databasesList, ComparisonOptions, false);


			}
		}
		
		/// <summary>
		/// True when triggers need no per-table filtering: the whole database is selected, or the
		/// Table group is selected without naming tables.
		/// </summary>
		private bool IsDatabaseObjects
		{
			get
			{
				return this.BackupTemplate.DatabaseObjects == null ||
				       (this.BackupTemplate.DatabaseObjects.ContainsKey("Table") &&
				        (this.BackupTemplate.DatabaseObjects["Table"] == null ||
				         this.BackupTemplate.DatabaseObjects["Table"].Count == 0));
			}
		}

		/// <summary>
		/// Describes each group with the server describer and routes the results: key-less table
		/// clones, triggers, logins to server scope, and everything else to describedObjects.
		/// Returns how many objects were collected. Tables described before data also become
		/// describedTables for the data step.
		/// </summary>
		private int BackupSchemaObjectsInternal(SubTaskTypes subTaskType, List<IDbObject> describedObjects, List<IDbObject> serverScopeDescribedObjects)
		{
			IDictionary<string, IList<string>> schemaInfoGroups = GetSchemaInfoGroups(currentSubTask);
			// now iterate the groups.
			int localDescribedObjectsCount = 0;
			int grpsCount = schemaInfoGroups.Count;
			int grp = 0;
			EventHandler<DescribeProgressEventArgs> describeProgressHandler = delegate(object sender, DescribeProgressEventArgs e)
			{
				// Each group gets an equal share of 100. For example, with 4 groups, group index 1
				// at position 50 gives 25 + 50 / 4 = 37.
				this.currentMaxPercent = (int)((float)grp / (float)grpsCount * 100 + (float)e.Position / (float)grpsCount);
				OnProgress(e.OwnerName, e.ObjectName, e.GroupName, e.SubGroupName, BackupProgressCalculator(), 0, e.IndexFrom, e.IndexTo);
			};
			DbObjectDescriber.Progress += describeProgressHandler;
			foreach (KeyValuePair<string, IList<string>> pair in schemaInfoGroups)
			{
				IList<string> schemaInfoGroup = null;

				if (pair.Value != null && pair.Value.Count > 0)
				{
					schemaInfoGroup = pair.Value;
				}

				int forCount = 0;

				foreach (KeyValuePair<string, string[]> criteria in GetCriteria(pair.Key, schemaInfoGroup, null))
				{
					// Extra criteria sets for one group count as extra groups so the progress
					// shares stay below 100.
					if (forCount++ > 0)
					{
						grpsCount++;
					}
					DbObjectDescriber.CacheObjects = false;
					DbObjectDescriber.GroupName = pair.Key;
					this.serverDatabaseDescriber.SchemaCriteria = criteria.Key;
					this.serverDatabaseDescriber.Criteria = criteria.Value;
					this.serverDatabaseDescriber.Invoke();

					grp++;

					if (this.serverDatabaseDescriber.CancelRequested)
					{
						throw new OperationAbortedException();
					}

					OnGroupDescribeCompleted(pair.Key, serverDatabaseDescriber.DescribedObjects);
					if (this.serverDatabaseDescriber.SchemaCriteria == null)
					{
						// The loop runs backwards so RemoveAt does not shift items still to be
						// checked.
						for (int i = serverDatabaseDescriber.DescribedObjects.Count - 1; this.serverDatabaseDescriber.SchemaCriteria == null && i >= 0; i--)
						{
							if (SkipChildrenItem(pair.Key, serverDatabaseDescriber.DescribedObjects[i]))
							{
								serverDatabaseDescriber.DescribedObjects.RemoveAt(i);
							}
						}
					}

					bool isTriggersStep = this.BackupTemplate.Mode == BackupMode.All && currentSubTask == SubTaskTypes.SchemaAfterData
						|| this.BackupTemplate.Mode == BackupMode.Metadata && currentSubTask == SubTaskTypes.SchemaBeforeData;

					// With foreign keys created after data, the tables are described twice over:
					// clones without keys go to the script now, the originals wait for the
					// after-data step.
					if (this.BackupTemplate.Mode == BackupMode.All && subTaskType == SubTaskTypes.SchemaBeforeData && CreateForeignKeysAfterDml && pair.Key == "Table")
					{
						this.tablesWithForeignKeys = new List<IDbObject>();
						this.tablesWithoutForeignKeys = new List<IDbObject>();
						GenerateForeignKeys(this.serverDatabaseDescriber.DescribedObjects, this.tablesWithForeignKeys, this.tablesWithoutForeignKeys);

						describedObjects.AddRange(this.serverDatabaseDescriber.DescribedObjects);
						localDescribedObjectsCount += this.serverDatabaseDescriber.DescribedObjects.Count;
					} else
					if (isTriggersStep && pair.Key == "Trigger")
					{
						if (this.describedTables != null)
						{
							if (IsDatabaseObjects)
							{
								describedObjects.AddRange(serverDatabaseDescriber.DescribedObjects);
								localDescribedObjectsCount += serverDatabaseDescriber.DescribedObjects.Count;
							} else
							{
								// In Metadata mode triggers are attached to their tables' trigger
								// lists; otherwise the matching triggers are scripted as a
								// separate list.
								bool associateWithTables = this.BackupTemplate.Mode == BackupMode.Metadata && currentSubTask == SubTaskTypes.SchemaBeforeData;
								List<IDbObject> associatedTriggers = new List<IDbObject>();
								localDescribedObjectsCount += AddTriggersToCollections(this.serverDatabaseDescriber.DescribedObjects, this.describedTables, associatedTriggers, associateWithTables);
								describedObjects.AddRange(associatedTriggers);
							}
						}
					}
					else
					{
						if (pair.Key == "Login")
						{
							serverScopeDescribedObjects.AddRange(this.serverDatabaseDescriber.DescribedObjects);
						}
						else
						{
							describedObjects.AddRange(serverDatabaseDescriber.DescribedObjects);
						}
						localDescribedObjectsCount += serverDatabaseDescriber.DescribedObjects.Count;
					}
					if (currentSubTask == SubTaskTypes.SchemaBeforeData && pair.Key == "Table")
					{
						describedTables = serverDatabaseDescriber.DescribedObjects;
					}
				}
			}
			OnDescribeCompleted();
			DbObjectDescriber.Progress -= describeProgressHandler;
			return localDescribedObjectsCount;
		}

		/// <summary>
		/// Matches triggers to tables by name and schema, ignoring case, for table triggers only.
		/// It either attaches each one to its table once or collects it, and returns the number of
		/// matches.
		/// </summary>
		private int AddTriggersToCollections(IList<IDbObject> triggers, IList<IDbObject> tables, IList<IDbObject> associatedTriggers, bool associateWithTables)
		{
			int count = 0;
			for (int i = 0; i < tables.Count; i++)
			{
				IDbTable table = (IDbTable)tables[i];
				for (int j = 0; j < triggers.Count; j++)
				{
					DbTrigger trigger = (DbTrigger)triggers[j];
					bool equals = trigger != null && trigger.TableObjectType == "Table" && String.Compare(table.Name, trigger.TableName, StringComparison.OrdinalIgnoreCase) == 0 && String.Compare(table.SchemaName, trigger.SchemaName, StringComparison.OrdinalIgnoreCase) == 0;

					if (equals)
					{
						count++;
						if (associateWithTables)
						{
							if (table.Triggers.IndexOf(trigger) == -1)
							{
								table.Triggers.Add(trigger);
							}
						} else
						{
							associatedTriggers.Add(trigger);
						}
					}
				}
			}
			return count;
		}

		/// <summary>
		/// For each table with foreign keys, swaps in a clone without them and records the pair. k
		/// tracks the clone's list position: after each removal it steps back so the next
		/// constraint is found at the right index. For constraints [PK, FK1, FK2], both keys are
		/// removed from clone index 1.
		/// </summary>
		private void GenerateForeignKeys(IList<IDbObject> sourceDbObjects, IList<IDbObject> tablesWithForeignKeys, IList<IDbObject> tablesWithoutForeignKeys)
		{
			for (int j = 0; j < sourceDbObjects.Count; j++)
			{
				IDbObject currentObject = sourceDbObjects[j];
				if (currentObject.ObjectType != "Table")
				{
					continue;
				}
				DbTable source = (DbTable)currentObject;
				DbTable dest = null;

				for (int i = 0, k = 0; i < source.Constraints.Count; i++, k++)
				{
					IDbObject cons = source.Constraints[i];
					if (cons.ObjectType == "ForeignKey")
					{
						if (dest == null)
						{
							dest = (DbTable)source.Clone();
						}
						dest.Constraints.RemoveAt(k--);
					}
				}
				if (dest != null)
				{
					tablesWithoutForeignKeys.Add(dest);
					tablesWithForeignKeys.Add(source);
					sourceDbObjects[j] = dest;
				}
			}
		}
		/// <summary>
		/// A database error during DDL generation either aborts the backup or, when the user
		/// chooses to continue, is skipped so data export still runs.
		/// </summary>
		private void BackupSchemaObjectsByDdlGenerator()
		{
			try
			{
				DdlGenerator.GenerateDdl();
			}
			catch (DbException e)
			{
				ErrorAction errorAction = OnError(new BackupErrorEventArgs("OperationDdlGenerate", new IDbObject[0], e, ErrorAction.Abort));
				if (errorAction == ErrorAction.Abort)
					throw;
			}

		}


        /// <summary>
        /// Queues the table header and a NewTableDataInfo item, then reads the rows. A database
        /// error may restart the read; Abort rethrows, and any other choice ends this table.
        /// </summary>
        private void DataBackup(IDbTable table)
		{
			string srcTableName = NameConverter.Validate(table.Name, ValidateOptions.Cut | ValidateOptions.Quote);

			WriteBackupBuffer(Environment.NewLine, false);

			if (backupTemplate.Options.GetValue<bool>("GenerateComments"))
			{
				WriteBackupBuffer(string.Format(CultureInfo.CurrentCulture, SR.CommentTableData, SytaTorUtils.TrimObjectName(
						 backupTemplate.Options.GetValue<bool>("UseSchemaNamePrefix") ? table.FullName : srcTableName)), false);
			}

            WriteBackupBuffer(new BackupReaderItem(table, srcTableName));

			while (true)
			{
				CheckCanceled();
                IDataReader dataReader = DataReader(table);
                try
				{
					if (dataReader != null)
					{
						try
						{
							ReadData(table, (DbDataReader)dataReader);
						}
						catch (OperationAbortedException)
						{
							// On cancellation the connection is killed and the reader dropped so
							// the finally block does not close it again.
							AbortReader(dataReader, Command);
							dataReader = null;
							throw;
						}
						finally
						{
							if (dataReader != null && !dataReader.IsClosed)
							{
								dataReader.Close();
							}
						}
					}
				}
				catch (DbException e)
				{
					ErrorAction errorAction = OnError(new BackupErrorEventArgs("OperationDataBackup", new[] { table }, e, ErrorAction.Retry));
					if (errorAction == ErrorAction.Abort)
						throw;
					if (errorAction == ErrorAction.Retry)
						continue;
				}

				break;
			}
		}

		/// <summary>
		/// Queues every row of an open reader, firing throttled progress and commit-block
		/// boundaries. EndOfTableData is queued even after cancellation. An empty result removes
		/// the table's NewTableDataInfo item from the current buffer and writes a no-data note
		/// instead.
		/// </summary>
		private void ReadData(IDbTable table, DbDataReader dataReader)
		{
			if (dataReader.Read())
			{
				try
				{
					CheckCanceled();
					// pre backup event for table data
					PreBackupTableData(table);

					// get total rows count in table
					rowsCount = GetRowsCount(table);
					currentRowsCount = 0;

					int percent = 0;
					long averageMaxRowSize = AnalyzeRowSize(columns);

					retrieveDataMethods.Clear();
					do
					{
						CheckCanceled();

						// A block opens before a row whenever the count is a multiple of the block
						// size. With 100, blocks open before rows 1 and 101 and close after rows
						// 100 and 200.
						if (PlaceCommitAfterOption != 0 && currentRowsCount % PlaceCommitAfterOption == 0)
						{
							BeginCommit();
						}

						object[] values = new object[dataReader.FieldCount];

						for (int i = 0; i < dataReader.FieldCount; i++)
						{
							values[i] = RetrieveProviderSpecificValue(columns, dataReader, i);
						}

						currentBufferSize += averageMaxRowSize;

						WriteBackupBuffer(new BackupReaderItem(values));

						currentRowsCount++;

						int newPercent = BackupProgressCalculator();
						int tickCount = Environment.TickCount;
						// Reports when the percentage changed or every 100th row, but no more than
						// once per 1000 ms of TickCount.
						if (((percent != newPercent) || (currentRowsCount % 100 == 0)) && Math.Abs(tickCount - dataLastTick) >= 1000)
						{
							OnProgress(this.BackupTemplate.Database,
										table.Name,
										"Table Data",
										string.Empty,
										newPercent,
										RowsProgressCalculator(),
										currentRowsCount,
										rowsCount);

							dataLastTick = tickCount;
							percent = newPercent;
						}

                        if (PlaceCommitAfterOption != 0 && currentRowsCount % PlaceCommitAfterOption == 0)
                        {
                            EndCommit();
                        }

						CheckCanceled();
					} while (dataReader.Read());

					OnProgress(this.BackupTemplate.Database,
								table.Name,
								"OnProgressOutputData",
								string.Empty,
								BackupProgressCalculator(),
								100,
								currentRowsCount,
								rowsCount);

					// PostBackupTableData below checks this running total over all tables, not the
					// row count of this table alone.
					TotalProcessedRows += currentRowsCount;
				}
				finally
				{
					WriteBackupBuffer(new BackupReaderItem(ReaderItemType.EndOfTableData, null));


					// Closes a commit block left open by a row count that is not a multiple of the
					// block size.
					if (commitStarted)
					{
						EndCommit();
					}

					// post backup event for table data
                    if (TotalProcessedRows > 0)
                    {
                        PostBackupTableData(table);
                    }
				}
			}
            else{
                if (backupBuffer!=null) {	
                    for (int i=backupBuffer.Count-1;i>=0;i--) {
                      var t = backupBuffer[i];
                      if (t.ItemType == ReaderItemType.NewTableDataInfo) {
                            backupBuffer.RemoveAt(i);
                          break;
                      }	
                    }	
                }
                const bool useFormatter = false;
                WriteBackupBuffer(string.Format(CultureInfo.CurrentCulture, SR.NoData, table.FullName), useFormatter);
            }
		}

		/// <summary>
		/// The base versions only track whether a block is open; overrides decide what a block
		/// writes.
		/// </summary>
		protected virtual void BeginCommit()
		{
			commitStarted = true;
		}

		protected virtual void EndCommit()
		{
			commitStarted = false;
		}

		/// <summary>
		/// Refills columns with the table's exportable ones and runs the SELECT. Abort turns into
		/// OperationAbortedException, and Retry tries again. Resume or Ignore write an error
		/// comment and return null so the table is skipped. Any other action writes the comment and
		/// retries.
		/// </summary>
		private IDataReader DataReader(IDbTable table)
		{
			columns.Clear();
			GetColumnsCount(table, columns);

			while (true)
			{
				CheckCanceled();
				try
				{
					return Command.ExecuteReader(GetSelectStatement(table.FullName, columns, table), table.ServerInformation);
				}

				catch (Exception e)
				{
					BackupErrorEventArgs args = new BackupErrorEventArgs("OperationDataBackup", new[] { table }, e, ErrorAction.Retry);
					ErrorAction errorAction = OnError(args);

					if (errorAction == ErrorAction.Abort)
					{
						throw new OperationAbortedException();
					}

					if (errorAction == ErrorAction.Retry)
					{
						continue;
					}
					else
					{
						WriteBackupBuffer(Environment.NewLine, false);
						WriteBackupBuffer(MiscUtils.CommentString(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.GenerateDataBackupError, table.Name, e.Message), commentString), false);
						if (errorAction == ErrorAction.Resume || errorAction == ErrorAction.Ignore)
						{
							break;
						}
						else
						{
							continue;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Uses a fresh parameter set. The column count is set only when some columns were filtered
		/// out, so the SELECT lists columns explicitly.
		/// </summary>
		private string GetSelectStatement(string tableName, IList<IDbColumn> columns, IDbTable table)
		{
			DmlParameters param = CreateDmlParameters();
			if (columns.Count != table.Columns.Count)
			{
				param.ObjectColumnsCount = table.Columns.Count;
			}
			param.ObjectFullName = tableName;
			List<DmlColumnInfo> dmlColumnInfo = new List<DmlColumnInfo>(columns.Count);
			foreach (IDbColumn column in columns)
			{
				dmlColumnInfo.Add(new DmlColumnInfo(
										NameConverter.Validate(column.Name, ValidateOptions.Cut | ValidateOptions.Quote),
										column.DataType.Name,
										column.DataType.Name,
										null));
			}
			return DmlGeneratorReader.GenerateSelect(param, dmlColumnInfo);
		}

		/// <summary>
		/// Counts the columns that pass IncludeColumnInBackupTableData and, when a list is given,
		/// also collects them.
		/// </summary>
		private int GetColumnsCount(IDbTable table, IList<IDbColumn> columns)
		{
			int columnCount = 0;
			for (int i = 0; i < table.Columns.Count; i++)
			{
				if (IncludeColumnInBackupTableData(table.Columns[i]))
				{
					columnCount++;
					if (columns != null)
					{
						columns.Add(table.Columns[i]);
					}
				}
			}
			return columnCount;
		}
		protected void CheckCanceled()
		{
			if (CancelRequested)
			{
				throw new OperationAbortedException();
			}
		}
		/// <summary>
		/// Takes the first buffer on demand. Once the size estimate exceeds maxBufferCacheSize, it
		/// hands the current buffer on and restarts the estimate at zero.
		/// </summary>
		private void EnsureBackupBufferLock()
		{
			if (backupBuffer == null)
			{
				backupBuffer = LockNextBuffer(backupBuffer);
			}
			else if (currentBufferSize > maxBufferCacheSize)
			{
				backupBuffer = LockNextBuffer(backupBuffer);
				currentBufferSize = 0;
			}
		}

		/// <summary>
		/// Mutable count of values written per data type name, kept only for the out-of-memory
		/// report.
		/// </summary>
		protected class StatisticEntry
		{
			public string TypeName;
			public ulong Count;

			public StatisticEntry(string typeName, ulong count)
			{
				TypeName = typeName;
				Count = count;
			}
		}
	}
}
