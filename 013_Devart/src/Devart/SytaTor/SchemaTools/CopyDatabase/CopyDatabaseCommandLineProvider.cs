/*
 * Parses command-line options for a database copy into a shared item model, two connection readers
 * and an options reader, then runs the copy and maps the result to an exit code. ReadOption routes
 * each option to one of these holders. CheckForRequiredOptions builds both connections, which
 * DoWorkInternal then relies on. DoWorkInternal opens the connections, fills in missing database
 * names, starts the controller's copy task and waits for it. The provider passes itself to that
 * task as both progress sink and error sink, so reported errors can cancel the run through the
 * shared cancellation token source.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Threading;

using Devart.Common;
using Devart.SytaTor;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.Interfaces.SchemaTools;
using Devart.SytaTor.SchemaTools;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Core.CommandLine;
using Devart.Shell.Core.CommandLine.Categories;
using Devart.Shell.Core.CommandLine.Model.Categories;

#endregion

namespace Devart.SytaTor.SchemaTools.CopyDatabase
{
	public class CopyDatabaseCommandLineProvider : BaseCommandLineProvider, IProgress<int>, IErrorProvider
	{
		/// <summary>
		/// Its token goes to the copy task; CancelAsync cancels it, whether called from outside or
		/// from ReportError.
		/// </summary>
		private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

		protected CommandLineOptionsReader optionsReader;
		protected IDataConnectionSupport sourceConnection;
		protected IDataConnectionSupport targetConnection;
		/// <summary>
		/// Collects the source-side connection options; CheckForRequiredOptions turns them into
		/// sourceConnection.
		/// </summary>
		private readonly CommandLineConnectionReader sourceConnectionOptionsReader;
		private readonly CommandLineConnectionReader targetConnectionOptionsReader;
		/// <summary>
		/// Filled from options, then completed by the validation steps in DoWorkInternal before it
		/// is handed to the copy task.
		/// </summary>
		protected readonly CopyDatabaseItemModel itemModel = new CopyDatabaseItemModel();
		private readonly IIocContainer container;
		private readonly IOptionGroup copyDatabaseOptionGroup;
		/// <summary>
		/// Reset at the start of each run; set by ReportError and turns an otherwise finished run
		/// into the Warnings exit code.
		/// </summary>
		private bool hasWarnings;

		#region Constants

		public const string ProjectFileKey = "projectfile";
		public const string ProjectFileShortKey = "pf";

		public const string SourceKey = "source";
		public const string TargetKey = "target";
		public const string SourceDatabaseKey = "sourcedatabase";
		public const string TargetDatabaseKey = "targetdatabase";
		public const string RecreateKey = "recreate";
		public const string DataKey = "data";
		public const string OptionsKey = "options";

		#endregion

		public CopyDatabaseCommandLineProvider(Guid providerId) : base(providerId, false)
		{
			container = ServiceManager.GetContainer(providerId);
			sourceConnectionOptionsReader = container.Resolve<CommandLineConnectionReader>();
			targetConnectionOptionsReader = container.Resolve<CommandLineConnectionReader>();

			// DoWorkInternal later casts this group to CopyDatabaseOptions to get the export
			// options.
			copyDatabaseOptionGroup = ServiceManager.Options.GetOptionGroup("CopyDatabase");
			optionsReader = new CommandLineOptionsReader(copyDatabaseOptionGroup);
		}

		public override string OperationDescription => ConsoleSR.CommandLineProvider_CopyDatabaseOperationDescription;

		public override void CancelAsync()
		{
			CancelRequested = true;
			cancellationTokenSource.Cancel();
		}

		public override void ReadOption(string argument, ICommandLineOption option)
		{
			// Both the option name and the argument are lower-cased, so "Source" and "SOURCE" both
			// match SourceKey.
			var optionName = option.Name.ToLowerInvariant();
			argument = argument.ToLowerInvariant();
			ValidateOption(argument, optionName);

			switch (optionName)
			{
				case SourceKey:
					// Source and target options are validated as soon as each one is read, not
					// after all options are parsed.
					sourceConnectionOptionsReader.ReadOption(option);
					sourceConnectionOptionsReader.Validate();
					break;
				case TargetKey:
					targetConnectionOptionsReader.ReadOption(option);
					targetConnectionOptionsReader.Validate();
					break;
				case SourceDatabaseKey:
					itemModel.SourceDatabase = option.Value;
					break;
				case TargetDatabaseKey:
					itemModel.TargetDatabase = option.Value;
					break;
				case DataKey:
					// The data and recreate options act as flags; their values are ignored.
					itemModel.IncludeData = true;
					break;
				case RecreateKey:
					itemModel.DropTargetDatabase = true;
					break;
				case OptionsKey:
					optionsReader.ReadOptions(option);
					break;
				default:
					base.ReadOption(argument, option);
					break;
			}
		}

		public override IDictionary<string, string> GetOptionsDescription(string argument, CommandLineOutputFormatType formatType)
		{
			var optionsDescriptions = base.GetOptionsDescription(argument, formatType);

			// The empty key carries the general description of the copy command.
			optionsDescriptions.Add("", SchemaToolsSR.CmdLineCopyDatabaseArgument);
			optionsDescriptions.Add(SourceKey, SchemaToolsSR.CmdLineOptionSource + Environment.NewLine + Environment.NewLine +
				sourceConnectionOptionsReader.GetParametersDescription());
			optionsDescriptions.Add(SourceDatabaseKey, SchemaToolsSR.CmdLineOptionSourceDatabase);
			optionsDescriptions.Add(TargetKey, SchemaToolsSR.CmdLineOptionTarget + Environment.NewLine + Environment.NewLine +
				targetConnectionOptionsReader.GetParametersDescription());
			optionsDescriptions.Add(TargetDatabaseKey, SchemaToolsSR.CmdLineOptionTargetDatabase);
			optionsDescriptions.Add(DataKey, SchemaToolsSR.CmdLineOptionData);
			optionsDescriptions.Add(RecreateKey, SchemaToolsSR.CmdLineOptionRecreate);
			optionsDescriptions.Add(OptionsKey, SchemaToolsSR.CmdLineOptionOptions + optionsReader.GetOptionsDescription());

			return optionsDescriptions;
		}

		public override IDictionary<string, string> GetArgumentsDescription()
		{
			var freeArgumentsDescription = new Dictionary<string, string>(1)
			{
				{ "copydatabase", SchemaToolsSR.CmdLineCopyDatabaseArgument },
			};

			return freeArgumentsDescription;
		}

		public override List<ExitCodeInfo> GetExitCodes()
		{
			return new List<ExitCodeInfo>
			{
				new ExitCodeInfo((int) ExitCodes.Success, ShellSR.ErrorCodesSuccess),
				new ExitCodeInfo((int) ExitCodes.MissedRequiredArgument, ShellSR.ErrorCodesUsageError),
				new ExitCodeInfo((int) ExitCodes.IllegalArgumentDuplication, ShellSR.ErrorCodesIllegalArgumentDuplication),
				new ExitCodeInfo((int) ExitCodes.Timelimited, ShellSR.ErrorCodesTrialExpired),
				new ExitCodeInfo((int) ExitCodes.UnsatisfiedArgumentDependecy, ConsoleSR.ErrorCodesUnsatisfiedArgumentDependecy),
				new ExitCodeInfo((int) ExitCodes.ServerConnectionFail, ConsoleSR.ErrorCodesServerConnectionFail),
			};
		}

		/// <summary>
		/// Returns the name of the first missing required option, or null. The source database
		/// counts as given when either the sourcedatabase option or the source connection's own
		/// database is set. Building both connections here is a side effect that DoWorkInternal
		/// depends on.
		/// </summary>
		protected override string CheckForRequiredOptions(string argument)
		{
			sourceConnection = sourceConnectionOptionsReader.GetConnection();
			targetConnection = targetConnectionOptionsReader.GetConnection();

			if (string.IsNullOrEmpty(itemModel.SourceDatabase) && string.IsNullOrEmpty(sourceConnection.Database))
			{
				return SourceDatabaseKey;
			}

			return null;
		}

		protected override int DoWorkInternal(ICommandLine commandLine)
		{
			// Order matters: names can only be checked against the server after both connections
			// are open, and the target name is derived from the final source name.
			hasWarnings = false;
			OpenConnections();

			if (string.IsNullOrEmpty(itemModel.SourceDatabase))
			{
				itemModel.SourceDatabase = sourceConnection.Database;
			}

			ValidateDatabaseExists();
			ValidateIfTargetDatabaseExists();

			var copyDatabaseItemController = new CopyDatabaseItemController(((CopyDatabaseOptions)this.copyDatabaseOptionGroup).GetSchemaExportOptions(),
				sourceConnection, targetConnection);

			var copyTask = copyDatabaseItemController.SyncDatabase(cancellationTokenSource.Token, this, this, itemModel);
			try
			{
				// Blocks until the task ends; the final 100 percent is reported only when the run
				// was not cancelled.
				copyTask.Wait();

				if (CancelRequested == false)
					this.Report(100);
			}
			catch (AggregateException ae)
			{
				var exception = ae.Flatten().InnerException;
				// Flattening and unwrapping a TargetInvocationException exposes the real cause, so
				// the cancellation and message checks see it.
				exception = (exception as TargetInvocationException)?.InnerException ?? exception;

				// to prevent double printing of exception for canceled task.
				if (exception is OperationCanceledException || ServiceManager.GetService<IErrorReportService>().IsMessageException(this, exception))
					return (int)ExitCodes.OperationCanceled;
				// Any other failure is rethrown as the original AggregateException.
				throw;
			}

			if (hasWarnings)
				return (int)ExitCodes.Warnings;

			return (int)ExitCodes.Success;
		}

		/// <summary>
		/// A DbException from opening either connection becomes a CommandLineException with the
		/// ServerConnectionFail code; when the helper returns null, the filter is false and the
		/// exception propagates unchanged.
		/// </summary>
		private void OpenConnections()
		{
			try
			{
				sourceConnection.Open();

				targetConnection.Open();
			}
			catch (Exception ex)
				when (CommandLineUtils.GetCommandLineExceptionFor<DbException>(ex, (int)ExitCodes.ServerConnectionFail) is var commandLine && commandLine != null)
			{
				throw commandLine;
			}
		}

		/// <summary>
		/// Names are compared through the name converter with UpperCasedQuotedNamesAreEqual, not by
		/// plain string equality; an unknown source name ends the run with ServerConnectionFail.
		/// </summary>
		private void ValidateDatabaseExists()
		{
			var dbObjectCache = Container.Resolve<IDbObjectCache>();
			var databaseNameHalper = Container.Resolve<ISchemaObjectNameConverter>();
			var databases = dbObjectCache.GetDatabaseNames(sourceConnection);

			if (string.IsNullOrEmpty(itemModel.SourceDatabase) == false)
			{
				if (databases.Any(database => databaseNameHalper.Compare(database, itemModel.SourceDatabase, ValidateOptions.UpperCasedQuotedNamesAreEqual) == 0) == false)
					throw new CommandLineException((int)ExitCodes.ServerConnectionFail, string.Format(SchemaToolsSR.UnknownDatabase, itemModel.SourceDatabase));
			}
		}

		/// <summary>
		/// Handles three cases: with recreate, the target defaults to the source name and is not
		/// checked; an explicit target that already exists is rejected with a message naming the
		/// recreate option; with no target given, a free name is generated.
		/// </summary>
		private void ValidateIfTargetDatabaseExists()
		{
			var dbObjectCache = container.Resolve<IDbObjectCache>();

			if (itemModel.DropTargetDatabase)
			{
				if (string.IsNullOrEmpty(itemModel.TargetDatabase))
					itemModel.TargetDatabase = itemModel.SourceDatabase;

				return;
			}

			var schemaObjectNameConverter = container.Resolve<ISchemaObjectNameConverter>();
			var databases = dbObjectCache.GetDatabaseNames(targetConnection);

			if (String.IsNullOrEmpty(itemModel.TargetDatabase) == false)
			{
				if (databases.Any(database => schemaObjectNameConverter.Compare(database, itemModel.TargetDatabase, ValidateOptions.UpperCasedQuotedNamesAreEqual) == 0))
					throw new CommandLineException(
						(int)ExitCodes.UnsatisfiedArgumentDependecy, string.Format(SchemaToolsSR.CmdLineCopyDatabaseNoRecreateSpecified, itemModel.TargetDatabase, RecreateKey));

				return;
			}

			// Example: source "Sales" with Sales and Sales_copy present. The first pass gives
			// Sales_copy (index becomes 1), the second gives Sales_copy1 (index becomes 2), which
			// is free, so the loop stops.
			var newDatabaseName = itemModel.SourceDatabase;
			var index = 0;
			while (databases.Any(database => schemaObjectNameConverter.Compare(database, newDatabaseName, ValidateOptions.UpperCasedQuotedNamesAreEqual) == 0))
			{
				if (index == 0)
					newDatabaseName = $"{newDatabaseName}_copy";
				else
					newDatabaseName = $"{itemModel.SourceDatabase}_copy{index.ToString()}";

				index++;
			}

			itemModel.TargetDatabase = newDatabaseName;
		}

		/// <summary>
		/// Called by the copy task as IProgress and once more with 100 at the end. Off the
		/// SyncInvoke thread, the write is queued with BeginInvoke, so the caller does not wait for
		/// it.
		/// </summary>
		public void Report(int value)
		{
			var message = String.Format(SchemaToolsSR.CmdLineCopyDatabaseProgress, itemModel.SourceDatabase, itemModel.TargetDatabase, value);

			if (!String.IsNullOrEmpty(message))
			{
				if (ServiceManager.SyncInvoke.InvokeRequired)
					ServiceManager.SyncInvoke.BeginInvoke(new Action(() => WriteProgressMessage(message, "CopyDatabaseProgress")), null);
				else
					WriteProgressMessage(message, "CopyDatabaseProgress");
			}
		}

		void IErrorProvider.ReportError(CopyDatabaseItemModel sender, ErrorCategory category, string message)
		{
			// Every error is printed; only when AbortOnWarnings is true is the run marked with
			// warnings and cancelled.
			WriteCategoryLine(category, message);

			if (AbortOnWarnings())
			{
				hasWarnings = true;
				CancelAsync();
			}
		}
	}
}
