/*
 * Runs a script from the command line against a database connection. ReadOption and
 * CheckForRequiredOptions collect and validate the input file, target database and encoding. For
 * the "execute" argument, DoWorkInternal sets the message texts and calls ExecuteScript, which
 * resolves a Restore operation for the connection's provider and runs it. The operation's events
 * drive console output through private handlers that share the failed flag, error count and done
 * flag with ExecuteScript, which pumps events until Done fires and then throws if any error was
 * reported. CancelAsync and ExecuteScript lock on the provider instance, so a cancel either stops
 * setup or cancels the running operation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using Devart.Shell;

namespace Devart.SytaTor
{
   public class DatabaseCommandLineProvider : ConnectableCommandLineProvider
   {
      #region Constructors

      [MethodImpl(MethodImplOptions.NoInlining)]
      public DatabaseCommandLineProvider(Guid providerId) : base(providerId)
      {
         // Seeds the database warning and restore start texts that ExecuteScript prints, and
         // registers "pf" and "e" as short names for the project file and encoding options.
         executeToDatabase = ProviderSR.WarningExecuteToDatabase;
         restoreStarted = SR.SchemaImportOutput;
         RegShortOptionName("pf", "projectfile");
         RegShortOptionName("e", "encoding");
      }

      #endregion

      #region Properties

      protected string Database
      {
         [MethodImpl(MethodImplOptions.NoInlining)]
         get { return this.database; }

         [MethodImpl(MethodImplOptions.NoInlining)]
         set { this.database = value; }
      }

      protected string InputFile
      {
         [MethodImpl(MethodImplOptions.NoInlining)]
         get { return this.inputFile; }

         [MethodImpl(MethodImplOptions.NoInlining)]
         set { this.inputFile = value; }
      }

      #endregion

      #region Methods

      [MethodImpl(MethodImplOptions.NoInlining)]
      protected override bool DoWorkInternal(ICommandLine commandLine)
      {
         // Only "execute" does any work; any other argument returns true with nothing run. The
         // texts are set before ExecuteScript reads them, and executeProgressText may be replaced
         // there when a database is given.
         string argument = base.Argument;
         if (argument == "execute")
         {
            executeProgressText = SR.ExecutingScript;
            executeDatabaseProgressText = SR.ExecuteDatabaseProgressText;
            executeCompletedText = SR.ExecuteScriptFinishPage_Successfully;
            executeMoniker = SR.CommandLineExecuteMoniker;
            bool result = this.ExecuteScript();
            return result;
         }
         return true;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public override IDictionary<string, string> GetArgumentsDescription()
      {
         return new Dictionary<string, string>
         {
            { "execute", ProviderSR.CommandLineExecuteArgument }
         };
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public override IDictionary<string, string> GetOptionsDescription(string argument)
      {
         // Adds the execute options on top of the base set, matching the argument regardless of
         // case; the empty key describes the positional value that ReadOption maps to inputfile.
         IDictionary<string, string> optionsDescription = base.GetOptionsDescription(argument);
         if (string.Compare(argument, "execute", StringComparison.OrdinalIgnoreCase) == 0)
         {
            optionsDescription.Add(string.Empty, ProviderSR.CommandLineExecuteArgument);
            optionsDescription.Add("inputfile", ProviderSR.CommandLineOptionInputFileExecute);
            optionsDescription.Add(DatabaseKey, ProviderSR.CommandLineOptionDatabaseKey);
            optionsDescription.Add("encoding", SR.CommandLineOptionEncoding);
         }
         return optionsDescription;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public override void CancelAsync()
      {
         // Locks on the same object as ExecuteScript. If no operation exists yet, the flag left in
         // CancelRequested is caught by one of ExecuteScript's checks; otherwise the operation
         // that was already created is cancelled.
         lock (this)
         {
            base.CancelRequested = true;
            if (this.restoreOperation != null)
            {
               this.restoreOperation.Cancel();
            }
         }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      protected override void ReadOption(string argument, ICommandLineOption option)
      {
         // Option names are lowered, so name matching ignores case, while the argument comparisons
         // below are exact.
         string name = option.Name.ToLowerInvariant();
         base.ValidateOption(argument, name);
         // A nameless option is a positional value: for execute or restore it becomes the input
         // file, so a bare script path is stored as InputFile.
         if (name == string.Empty && argument == "execute")
         {
            name = "inputfile";
         }
         if (string.IsNullOrEmpty(name) && (argument == "restore" || argument == "execute"))
         {
            name = "inputfile";
         }
         // The database option is accepted with any argument and stored for ExecuteScript.
         if (name == DatabaseKey || name == DatabaseShortKey)
         {
            this.Database = option.Value;
            return;
         }
         switch (name)
         {
            // The input file is accepted only with execute or restore; with any other argument it
            // is reported as an unknown switch.
            case "inputfile":
            case "if":
               if (argument == "execute" || argument == "restore")
               {
                  this.InputFile = option.Value;
                  return;
               }
               throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, ErrorsRes.CmdLineUnknownSwitch, new object[]
               {
                  name
               }));
            // The output file and project file options are rejected for every argument, and the
            // error names the offending argument.
            case "outputfile":
            case "of":
               throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.IncompatibleCommandLineOption, new object[]
               {
                  "outputfile",
                  argument
               }));
            case "projectfile":
            case "pf":
               throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.IncompatibleCommandLineOption, new object[]
               {
                  "projectfile",
                  argument
               }));
            // An encoding given here replaces the encoding that ExecuteScript would otherwise
            // detect from the file.
            case "encoding":
            case "e":
               if (argument == "restore" || argument == "execute")
               {
                  this.encoding = CommandLineUtils.GetEncoding(option.Value);
                  return;
               }
               throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.IncompatibleCommandLineOption, new object[]
               {
                  "encoding",
                  argument
               }));
         }
         // Names not matched above are passed to the base class.
         base.ReadOption(argument, option);
      }

      /// <summary>
      /// Hook for subclasses to configure the Restore before the connection opens; returning false
      /// makes ExecuteScript return false without starting it.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      protected virtual bool SetSpecificRestoreProperties(Restore restore)
      {
         return true;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      protected bool ExecuteScript()
      {
         // The handlers only set the failed flag and increment the error count, so both are
         // cleared here before the run.
         this.failed = false;
         this.errorCount = 0U;
         lock (this)
         {
            // The operation is created and stored under the lock so CancelAsync can reach it; a
            // cancel that arrived earlier aborts here with OperationCanceledException.
            this.restoreOperation = ServiceManager.GetContainer(base.ConnectionSupport.Provider).Resolve<Restore>(new object[0]);
            if (base.CancelRequested)
            {
               throw new OperationCanceledException();
            }
         }
         this.restoreOperation.Moniker = this.executeMoniker;
         base.CheckConnection();
         this.restoreOperation.ConnectionSupport = base.ConnectionSupport;
         // The start line shows the connection string after HidePassword has removed any password
         // entries.
         if (base.Argument == "restore")
         {
            Console.WriteLine(string.Format(CultureInfo.CurrentCulture, this.restoreStarted, new object[]
            {
               HidePassword(base.ConnectionSupport.ConnectionString)
            }));
         }
         else
         {
            Console.WriteLine(string.Format(CultureInfo.CurrentCulture, SR.SqlDocument_ExecutionStarted, new object[]
            {
               HidePassword(base.ConnectionSupport.ConnectionString)
            }));
         }
         // With a database set, executeDatabaseProgressText is formatted with the database name
         // and a literal "{0}", leaving a placeholder for OnRestoreProgress. For example, the
         // template "Running on {0}: {1}%" with database "sales" gives "Running on sales: {0}%".
         if (!string.IsNullOrEmpty(this.Database))
         {
            this.restoreOperation.Database = this.Database;
            Console.WriteLine(string.Format(CultureInfo.CurrentCulture, ErrorsRes.WarningText, new object[]
            {
               this.executeToDatabase
            }));
            this.executeProgressText = string.Format(CultureInfo.CurrentCulture, this.executeDatabaseProgressText, new object[]
            {
               this.restoreOperation.Database,
               "{0}"
            });
         }
         // An explicit encoding option wins; otherwise the encoding is detected from the input
         // file.
         this.restoreOperation.SetFileInfo(this.InputFile, this.encoding ?? Devart.Shell.Common.Utils.FileUtils.GetFileEncoding(this.InputFile));
         if (!this.SetSpecificRestoreProperties(this.restoreOperation))
         {
            return false;
         }
         // A database error while opening is turned into a ConnectFailed command-line error that
         // carries the provider's message.
         try
         {
            this.restoreOperation.ConnectionSupport.Open();
         }
         catch (System.Data.Common.DbException ex)
         {
            throw new CommandLineException(CommandLineErrorCodes.ConnectFailed, ex.Message);
         }
         Console.WriteLine(string.Format(SR.RestoringFile, this.InputFile));
         // Handlers are attached after the connection opens and removed in the finally block, so
         // none stays attached after this method exits, including on exceptions.
         this.restoreOperation.Error += new EventHandler<BackupErrorEventArgs>(this.OnRestoreError);
         this.restoreOperation.Failed += new EventHandler<AsyncExceptionEventArgs>(this.OnRestoreFailed);
         this.restoreOperation.Completed += new EventHandler<AsyncOperationEventArgs>(this.OnRestoreCompleted);
         this.restoreOperation.Progress += new EventHandler<ProgressEventArgs>(this.OnRestoreProgress);
         this.restoreOperation.Done += new EventHandler<AsyncOperationEventArgs>(this.OnRestoreDone);
         try
         {
            lock (this)
            {
               // A second cancel check covers a cancel that arrived during setup; holding the lock
               // through Start means CancelAsync cannot run between the check and the start.
               if (base.CancelRequested)
               {
                  throw new OperationCanceledException();
               }
               this.restoreOperation.Start(false);
            }
            // Blocks while pumping events until OnRestoreDone sets operationDone.
            do
            {
               BaseCommandLineProvider.DoEvents();
            }
            while (!this.operationDone);
         }
         finally
         {
            this.restoreOperation.Error -= new EventHandler<BackupErrorEventArgs>(this.OnRestoreError);
            this.restoreOperation.Failed -= new EventHandler<AsyncExceptionEventArgs>(this.OnRestoreFailed);
            this.restoreOperation.Completed -= new EventHandler<AsyncOperationEventArgs>(this.OnRestoreCompleted);
            this.restoreOperation.Progress -= new EventHandler<ProgressEventArgs>(this.OnRestoreProgress);
            this.restoreOperation.Done -= new EventHandler<AsyncOperationEventArgs>(this.OnRestoreDone);
         }
         // Any reported error or failure ends in an Unknown command-line error, even when the run
         // resumed past errors, and only after the summary has already been printed.
         if (this.failed)
         {
            throw new CommandLineException(CommandLineErrorCodes.Unknown);
         }
         return true;
      }

      /// <summary>
      /// Parses the string with the generic builder, whose keys ignore case, and drops the password
      /// and pwd entries. The rebuilt string may be formatted differently from the input, and a
      /// string that cannot be parsed is returned unchanged.
      /// </summary>
      private static string HidePassword(string connectionString)
      {
         try
         {
            System.Data.Common.DbConnectionStringBuilder builder = new System.Data.Common.DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            builder.Remove("password");
            builder.Remove("pwd");
            return builder.ConnectionString;
         }
         catch (ArgumentException)
         {
            return connectionString;
         }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      protected override string CheckForRequiredOptions(string argument)
      {
         // Returns the name of a missing required option: execute needs an input file, and every
         // other case is left to the base class.
         if (argument == "execute" && string.IsNullOrEmpty(this.InputFile))
         {
            return "inputfile";
         }
         return base.CheckForRequiredOptions(argument);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      protected virtual string GetFinishedOutputMessage(string argument)
      {
         // Text printed by OnRestoreDone; null for any argument other than execute or restore.
         if (argument == "execute")
         {
            return ProviderSR.ExecutionFinished;
         }
         if (argument == "restore")
         {
            return ProviderSR.SchemaImportFinished;
         }
         return null;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void OnRestoreProgress(object sender, ProgressEventArgs e)
      {
         // executeProgressText must contain a {0} placeholder, which receives the progress value.
         base.WriteProgressMessage(string.Format(CultureInfo.CurrentCulture, this.executeProgressText, new object[]
         {
            e.Progress
         }));
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void OnRestoreFailed(object sender, AsyncExceptionEventArgs e)
      {
         // Sets the shared failed flag. When progress output has begun, a newline is written first
         // so the error starts on its own line.
         this.failed = true;
         if (base.ProgressBegun)
         {
            Console.WriteLine();
         }
         Console.WriteLine(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.ErrorGeneral, new object[]
         {
            e.Exception.Message
         }));
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void OnRestoreCompleted(object sender, AsyncOperationEventArgs e)
      {
         // With ErrorAction.Resume, a failed run still shows 100% progress and prints a summary
         // with errorCount; for example, three OnRestoreError calls print the succeeded text with
         // 3. Without Resume, a failure skips the 100% line and prints executeFailedText, falling
         // back to the standard failed text.
         bool resumeOnError = ((Restore)sender).DefaultErrorAction == ErrorAction.Resume;
         if (base.ProgressBegun && (!this.failed || resumeOnError))
         {
            this.OnRestoreProgress(sender, new ProgressEventArgs(100L));
            Console.WriteLine();
         }
         if (this.failed)
         {
            if (resumeOnError)
            {
               Console.WriteLine(string.Format(CultureInfo.CurrentCulture, SR.ExecuteScriptFinishPage_Succeeded, new object[]
               {
                  this.errorCount
               }));
               return;
            }
            if (string.IsNullOrEmpty(this.executeFailedText))
            {
               this.executeFailedText = SR.ExecuteScriptFinishPage_Failed;
            }
            Console.WriteLine(string.Format(CultureInfo.CurrentCulture, this.executeFailedText, new object[0]));
            return;
         }
         else
         {
            Console.WriteLine(this.executeCompletedText);
         }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void OnRestoreDone(object sender, AsyncOperationEventArgs e)
      {
         // Setting operationDone releases the wait loop in ExecuteScript.
         Console.WriteLine(this.GetFinishedOutputMessage(base.Argument));
         this.operationDone = true;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void OnRestoreError(object sender, BackupErrorEventArgs e)
      {
         this.failed = true;
         this.errorCount += 1U;
         string message;
         // An error with a positive line number is printed with its line and column; otherwise the
         // general error format is used. Each call marks the run as failed and adds one to
         // errorCount.
         if (e.LineNumber > 0)
         {
            message = string.Format(SR.ErrorWithPosition, e.LineNumber, e.LinePosition, e.Exception.Message);
         }
         else
         {
            message = string.Format(DbErrorsRes.ErrorGeneral, e.Exception.Message);
         }
         base.WriteMessage(message);
      }

      #endregion

      #region Fields

      /// <summary>
      /// Set by OnRestoreDone and polled by the wait loop in ExecuteScript.
      /// </summary>
      private bool operationDone;

      /// <summary>
      /// Format string with one placeholder for the progress value.
      /// </summary>
      protected string executeProgressText;

      protected string executeDatabaseProgressText;

      protected string executeCompletedText;

      protected string executeFailedText;

      protected string executeMoniker;

      protected string restoreStarted;

      protected string executeToDatabase;

      /// <summary>
      /// Set by the error and failure handlers, then checked by OnRestoreCompleted and
      /// ExecuteScript.
      /// </summary>
      protected bool failed;

      protected string outputFile;

      protected string projectFile;

      /// <summary>
      /// Null unless the encoding option was given.
      /// </summary>
      protected Encoding encoding;

      /// <summary>
      /// Incremented by OnRestoreError and shown in the summary when the run resumes past errors.
      /// </summary>
      private uint errorCount;

      /// <summary>
      /// Assigned in ExecuteScript and read by CancelAsync, both under the lock on this instance.
      /// </summary>
      private Restore restoreOperation;

      private CultureInfo culture;

      protected const string ProjectFileKey = "projectfile";

      protected const string ProjectFileShortKey = "pf";

      protected const string EncodingKey = "encoding";

      protected const string EncodingShortKey = "e";

      private string database;

      private string inputFile;

      #endregion
   }
}
