/*
 * Runs a schema export from the command line for the argument held in schemaExportArgument
 * ("backup"). ReadOption collects the database, output file and project file. BeforeDoWork builds
 * a SchemaExportTemplate from either the project file or the connection string. DoWorkInternal
 * then calls Export, which resolves SchemaExport, works out the output file, runs the export and
 * waits while events report progress, warnings and errors to the console. Outcomes become exit
 * codes: 0 on success, 103 after an abort on warning, 108 for a missing object, and 30 or 105 for
 * project file problems.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Interfaces.SchemaTools;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Core.CommandLine;
using System.Collections.Concurrent;

namespace Devart.SytaTor.SchemaTools
{
	public abstract class SchemaExportCommandLineProvider : ConnectableCommandLineProvider
	{
		/// <summary>
		/// Handlers are attached to this export for one run and detached in Export's finally block.
		/// </summary>
		private SchemaExport _schemaExport;
		/// <summary>
		/// Set by SchemaExportError. Export throws it after the run.
		/// </summary>
		private Exception _exception;
		/// <summary>
		/// A copy of the current culture, possibly with a changed group separator, used for
		/// progress text.
		/// </summary>
		private CultureInfo _culture;
		/// <summary>
		/// Set when a warning aborts the run. Export then returns 103.
		/// </summary>
		private bool _errored;
		/// <summary>
		/// Cancelled by CancelAsync. Its token is passed to ExecuteAsync.
		/// </summary>
		private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

		public const string ProjectFileKey = "projectfile";
		public const string ProjectFileShortKey = "pf";

		private string _database;

		protected string executeDatabaseProgressText;
		protected string executeCompletedText;
		protected string executeFailedText;
		protected string executeMoniker;
		protected string schemaExportProgress;
		protected string executeToDatabase;
		protected string outputFile;

		protected string projectFile;
		protected Encoding encoding;
		protected SchemaExportTemplate schemaExportTemplate;
		protected string schemaExportArgument;

		protected abstract string SchemaExportOptionGroupName { get; }

		protected string Database
		{
			get { return _database; }
			set { _database = value; }
		}

		public SchemaExportCommandLineProvider(Guid providerId)
			: base(providerId, false)
		{
			this.schemaExportArgument = "backup";

			RegShortOptionName(ProjectFileShortKey, ProjectFileKey);
		}

		/// <summary>
		/// The lock keeps the flag and the token in step. Export checks CancelRequested before
		/// starting, and the token stops an export that is already running.
		/// </summary>
		public override void CancelAsync()
		{
			lock (this)
			{
				this.CancelRequested = true;
				_cancellationTokenSource.Cancel();
			}
		}

		/// <summary>
		/// Any other argument returns 0 without work. This comparison is ordinal and
		/// case-sensitive, unlike the one in BeforeDoWork.
		/// </summary>
		protected override int DoWorkInternal(ICommandLine commandLine)
		{
			if (this.Argument != this.schemaExportArgument)
			{
				return 0;
			}

			return this.Export();
		}

		/// <summary>
		/// Option names and the argument are lowercased first, so "PF" matches "pf". An unnamed
		/// value becomes inputfile under execute and outputfile otherwise. Inputfile and unknown
		/// names go to the base class. Outputfile and projectfile are accepted only with the backup
		/// argument.
		/// </summary>
		public override void ReadOption(string argument, ICommandLineOption option)
		{
			var optionName = option.Name.ToLowerInvariant();
			argument = argument.ToLowerInvariant();
			this.ValidateOption(argument, optionName);
			if (optionName == string.Empty && argument == "execute")
				optionName = "inputfile";

			if (string.IsNullOrEmpty(optionName))
			{
				optionName = "outputfile";
			}

			switch (optionName)
			{
				case "database":
				case "db":
					{
						this.Database = option.Value;
						break;
					}
				case "outputfile":
				case "of":
					{
						if (argument != this.schemaExportArgument)
							throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.IncompatibleCommandLineOption, "outputfile", argument));
						this.outputFile = option.Value;
						break;
					}
				case ProjectFileKey:
				case ProjectFileShortKey:
					{
						if (argument != this.schemaExportArgument)
							throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.IncompatibleCommandLineOption, ProjectFileKey, this.schemaExportArgument));
						this.projectFile = option.Value;
						break;
					}

				default:
					{
						base.ReadOption(argument, option);
						break;
					}
			}
		}

		/// <summary>
		/// Export and CreateSchemaExportTemplate raise codes 30, 103, 105 and 108 themselves.
		/// </summary>
		public override List<ExitCodeInfo> GetExitCodes()
		{
			return new List<ExitCodeInfo>()
			{
				new ExitCodeInfo(0, ShellSR.ErrorCodesSuccess),
				new ExitCodeInfo(1, ShellSR.ErrorCodesUnhandledException),
				new ExitCodeInfo(2, ShellSR.ErrorCodesCtrlBreak),
				new ExitCodeInfo(3, ShellSR.ErrorCodesFailed),
				new ExitCodeInfo(10, ShellSR.ErrorCodesUsageError),
				new ExitCodeInfo(11, ShellSR.ErrorCodesIllegalArgumentDuplication),
				new ExitCodeInfo(20, ShellSR.ErrorCodesTrialExpired),
				new ExitCodeInfo(12, ConsoleSR.ErrorCodesUnsatisfiedArgumentDependecy),
				new ExitCodeInfo(30, ConsoleSR.ErrorCodesProjectFileCorrupted),
				new ExitCodeInfo(40, ConsoleSR.ErrorCodesServerConnectionFail),
				new ExitCodeInfo(103, ConsoleSR.ErrorCodesExecutionError),
				new ExitCodeInfo(105, ConsoleSR.ErrorCodesResourceUnavailable),
				new ExitCodeInfo(108, ConsoleSR.ErrorCodesNoObjectToPerformOperation)
			};
		}

		public override string OperationDescription
		{
			get { return ConsoleSR.CommandLineProvider_DatabaseBackupOperationDescription; }
		}

		/// <summary>
		/// Returns "connection" as the missing requirement when no connection string, project
		/// connection string or project file is set. A null result means nothing is missing.
		/// </summary>
		protected override string CheckForRequiredOptions(string argument)
		{
			if (string.IsNullOrEmpty(this.ConnectionString) &&
				string.IsNullOrEmpty(this.ProjectConnectionString) &&
				string.IsNullOrEmpty(this.projectFile))
				return "connection";

			return null;
		}

		protected override void BeforeDoWork(ICommandLine commandLine)
		{

			// The case-insensitive match builds the template before base.BeforeDoWork runs.
			bool isSchemaExport = string.Compare(commandLine.Argument, this.schemaExportArgument, StringComparison.OrdinalIgnoreCase) == 0;
			if (isSchemaExport)
				this.CreateSchemaExportTemplate();

			base.BeforeDoWork(commandLine);
		}


		protected virtual string NormalizeDatabaseName(string databaseName)
		{
			var nameConverter = this.Container.Resolve<ISchemaObjectNameConverter>();
			// The name is validated with bracket quoting and then normalized by the resolved
			// ISchemaObjectNameConverter.
			return nameConverter.NormalizeObjectName(nameConverter.Validate(databaseName, ValidateOptions.BracketQuote, null));
		}

		/// <summary>
		/// Needs schemaExportTemplate from CreateSchemaExportTemplate, since it is used here
		/// without a null check.
		/// </summary>
		protected int Export()
		{
			// Reset so that a previous run's state does not affect this run's result.
			_errored = false;
			_exception = null;

			_culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
			// A single non-ASCII group separator, such as U+00A0, becomes a plain space in the
			// copy only. The current culture itself is unchanged.
			if (_culture.NumberFormat.NumberGroupSeparator.Length == 1 &&
				_culture.NumberFormat.NumberGroupSeparator[0] > 127)
				_culture.NumberFormat.NumberGroupSeparator = " ";

			if (!string.IsNullOrEmpty(this.schemaExportTemplate.Database))
			{
				this.schemaExportTemplate.Database = this.NormalizeDatabaseName(this.schemaExportTemplate.Database);
			}

			// The resolved ISchemaExport must be a SchemaExport, otherwise the cast throws
			// InvalidCastException.
			_schemaExport = (SchemaExport)this.Container.Resolve<ISchemaExport>();
			_schemaExport.Template = this.schemaExportTemplate;

			// An outputfile option is split into the template's directory and file name, and an
			// ArgumentException from that becomes a usage error. Otherwise outputFile is built
			// from the expanded directory (or none) and the base name, plus the extension from
			// GenerateExtension with the compression and timestamp flags.
			if (!string.IsNullOrEmpty(this.outputFile))
			{
				try
				{
					FillFileInfo(this.schemaExportTemplate, ref this.outputFile);
				}
				catch (ArgumentException ex)
				{
					throw new CommandLineUsageException(string.Format(CompareSR.CmdLineInvalidArgument, this.outputFile), ex);
				}
			}
			else
				this.outputFile = (string.IsNullOrEmpty(this.schemaExportTemplate.OutputDirectoryExpanded) ?
					this.schemaExportTemplate.BaseFileName :
					Path.Combine(this.schemaExportTemplate.OutputDirectoryExpanded, this.schemaExportTemplate.BaseFileName)) +
					SchemaExport.GenerateExtension(false, this.schemaExportTemplate.CompressionInfo.Compress,
					this.schemaExportTemplate.AppendTimestamp,
					String.Empty);

			this.CheckConnection();
			_schemaExport.ConnectionSupport = ConnectionSupport;
			// Export errors are routed through ServiceManager.SyncInvoke before
			// OnSchemaExportError sees them.
			_schemaExport.ErrorTarget = ServiceManager.SyncInvoke;
			_schemaExport.Error += OnSchemaExportError;
			_schemaExport.Warning += OnWarning;
			try
			{
				// A cancel that arrives before start throws here. Only AggregateException is
				// caught below, so this exception leaves Export.
				if (CancelRequested)
					throw new OperationCanceledException();

				Task task = _schemaExport.ExecuteAsync(_cancellationTokenSource.Token,
					new Progress<SchemaExportProgressEventArgs>(SchemaExportProgress));
                task.Wait();
                if (task.IsFaulted || task.IsCanceled)
					this.SchemaExportError(task.Exception?.Flatten().InnerException);
				else
					this.SchemaExportCompleted(_schemaExport);
			}
			catch (AggregateException ae)
			{
				// Flattens the aggregate and unwraps one TargetInvocationException layer.
				// NotExistedException becomes exit code 108 with its message. Anything else is
				// rethrown unchanged.
				Exception e = ae.Flatten().InnerException;
				e = ((e as TargetInvocationException)?.InnerException) ?? e;
				if (e is NotExistedException)
					throw new CommandLineException(108, e.Message, e);

				throw;
			}
			finally
			{
				_schemaExport.Error -= OnSchemaExportError;
				_schemaExport.Warning -= OnWarning;
			}

			// Without an abort on warning, returns 0 unless SchemaExportError recorded an
			// exception, which is then thrown.
			if (!_errored)
			{
				if (_exception == null)
					return 0;
				else
					throw _exception;
			}

			return 103;
		}

		/// <summary>
		/// Example: for "out\db.sql" the template gets OutputDirectory "out" and BaseFileName
		/// "db.sql". With AppendTimestamp set, only the ref outputFile changes: "db" goes through
		/// FileUtils.AppendTimestamp with pattern yyyyMMddHHmm and ".sql" is added back.
		/// BaseFileName stays "db.sql".
		/// </summary>
		protected static void FillFileInfo(SchemaExportTemplate schemaExportTemplate, ref string outputFile)
		{
			schemaExportTemplate.OutputDirectory = Path.GetDirectoryName(outputFile);
			schemaExportTemplate.BaseFileName = Path.GetFileName(outputFile);

			if (schemaExportTemplate.AppendTimestamp)
			{
				string fileName = Path.GetFileNameWithoutExtension(outputFile);
				string path = Path.GetDirectoryName(outputFile);
				string fileExtension = Path.GetExtension(outputFile);

				fileName = FileUtils.AppendTimestamp(fileName, true, "yyyyMMddHHmm") + fileExtension;
				outputFile = Path.Combine(path, fileName);
			}
		}

		/// <summary>
		/// The blank line ends an open progress line before the object and row totals are printed.
		/// </summary>
		protected virtual void SchemaExportCompleted(SchemaExport sender)
		{
			if (this.ProgressBegun)
				Console.WriteLine();

			WriteLineFormat(SR.DatabaseBackupResults, sender.TotalProcessedObjects, sender.TotalProcessedRows);
		}

		/// <summary>
		/// Returns null here. When there is no project file, CreateSchemaExportTemplate uses the
		/// result as both the base file name and the database.
		/// </summary>
		protected virtual string GetDatabaseName(string connectionString)
		{
			return null;
		}

		/// <summary>
		/// Case-sensitive mapping. Any argument other than "execute" or "restore", including
		/// "backup", gives null.
		/// </summary>
		protected virtual string GetFinishedOutputMessage(string argument)
		{
			switch (argument)
			{
				case "execute":
					return ProviderSR.ExecutionFinished;

				case "restore":
					return ProviderSR.SchemaImportFinished;

				default:
					return null;
			}
		}

		/// <summary>
		/// Needs a project file or a connection string. A named project file must exist, otherwise
		/// exit code 105. Options come from Clone of the global group named by
		/// SchemaExportOptionGroupName, not from the group itself.
		/// </summary>
		protected void CreateSchemaExportTemplate()
		{
			if (string.IsNullOrEmpty(this.projectFile) && string.IsNullOrEmpty(this.ConnectionString))
			{
				throw new CommandLineUsageException(ProviderSR.RequiredCmdLineOptionBackupOrConnection);
			}
			if (!string.IsNullOrEmpty(this.projectFile) && !File.Exists(this.projectFile))
			{
				throw new CommandLineException(105, string.Format(ErrorsRes.FileNotExists, this.projectFile));
			}

			schemaExportTemplate = new SchemaExportTemplate();
			schemaExportTemplate.Options = (SchemaExportOptionGroup)((ICloneable)ServiceManager.Options.GetOptionGroup(SchemaExportOptionGroupName)).Clone();

			// Without a project file, output goes to the current directory and the connection
			// model is built from the connection string.
			if (string.IsNullOrEmpty(this.projectFile))
			{
				string fileName = this.GetDatabaseName(this.ConnectionString);
				schemaExportTemplate.BaseFileName = fileName;
				schemaExportTemplate.Database = fileName;
				schemaExportTemplate.OutputDirectory = Directory.GetCurrentDirectory();

				var builder = this.Container.Resolve<IConnectionModelBuilder>();
				this.schemaExportTemplate.DataConnectionModel = builder.SetConnectionString(this.ConnectionString).Build();
			}
			else
			{
				// Load failures are sorted by inner exception: an XmlException gives code 30, and
				// a missing directory or file gives code 105. Any other exception propagates.
				try
				{
					this.schemaExportTemplate.LoadFromFile(this.projectFile, this.ProviderId);
				}
				catch (Exception exc) when (exc.InnerException is XmlException)
				{
					throw new CommandLineException(30, exc.Message, exc);
				}
				catch (Exception exc) when (exc.InnerException is DirectoryNotFoundException || exc.InnerException is FileNotFoundException)
				{
					throw new CommandLineException(105, exc.InnerException.Message, exc);
				}
				// A project file that yields no connection model is rejected as a usage error.
				if (schemaExportTemplate.DataConnectionModel == null)
					throw new CommandLineUsageException(SR.SelectedFileInvalidFormat);

				this.ProjectDataConnectionModel = this.schemaExportTemplate.DataConnectionModel;

				// A database option overrides the database stored in the project file. In the
				// connection-string branch this method does not apply it.
				if (!string.IsNullOrEmpty(this.Database))
					schemaExportTemplate.Database = this.Database;
			}
		}

		/// <summary>
		/// Every warning is printed. If AbortOnWarnings is true, the run is marked errored and
		/// cancelled, so Export returns 103 if it reaches its last step.
		/// </summary>
		private void OnWarning(object sender, WarningEventArgs e)
		{
			this.WriteCategoryLine(ErrorCategory.Warning, e.Message);

			if (this.AbortOnWarnings())
			{
				_errored = true;
				this.CancelAsync();
			}
		}

		private void OnSchemaExportError(object sender, SchemaExportErrorEventArgs e)
		{
			// Hands the configured errorAction back to the export. Only Cancel prints the message;
			// other actions return silently.
			e.DialogResult = errorAction;
			if (errorAction != ErrorAction.Cancel)
				return;

			WriteCategoryLine(ErrorCategory.Error, e.Exception.Message);

			Console.WriteLine();
		}

		private void SchemaExportProgress(SchemaExportProgressEventArgs e)
		{
			string message = string.Empty;

			// Formats using the schemaExportProgress text and the _culture prepared in Export.
			// Empty messages are not printed.
			SchemaExport.GenerateProgress(e, ref message, schemaExportProgress, _culture);

			if (!string.IsNullOrEmpty(message))
				this.WriteProgressMessage(message, nameof(SchemaExportProgress));
		}

		/// <summary>
		/// Records the exception for Export to throw, ending an open progress line before printing
		/// it.
		/// </summary>
		private void SchemaExportError(Exception e)
		{
			_exception = e;
			if (this.ProgressBegun)
				Console.WriteLine();

			WriteCategoryLine(ErrorCategory.Error, e.Message);
		}
	}
}
