/*
 * Runs the transferdatabase command in batch mode. ReadOption sends each switch to
 * CommandLineOptions, and CheckForRequiredOptions then names the first missing switch or returns
 * null. BeforeDoWork makes a fresh BackgroundWorker that DoWorkInternal starts with the collected
 * settings. The background thread builds and runs a TransferDatabaseOperation and answers its
 * error events from the chosen error-handling mode. Progress events are marshalled to the
 * AsyncOperations target. When the worker finishes, any exception is written to standard error and
 * all handlers are detached.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;

using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Provider;
using Devart.SytaTor.SqlServer;

using CommandLineUsageException = Devart.Shell.CommandLineUsageException;
using ConsoleSR = Devart.SytaTor.ConsoleSR;

#endregion

namespace TransferDatabaseBatch
{
  [CommandLineProvider("transferdatabase", Feature = "TransferDatabase")]
  internal class TransferDatabaseCommandLineProvider : BaseCommandLineProvider
  {
    #region Fields

    private CommandLineOptions options;
    private BackgroundWorker worker;
    /// <summary>
    /// Set on the background thread in OnDoWork; the error and completion handlers reach the
    /// running operation through it.
    /// </summary>
    private TransferDatabaseOperation operation;

    #endregion

    #region Properties

    public override string OperationDescription {
      get {
        return ConsoleSR.CommandLineProvider_CopyDatabasesOperationDescription;
      }
    }

    #endregion

    public TransferDatabaseCommandLineProvider() : base(Constants.SqlProviderId)
    {
      options = new CommandLineOptions();
    }

    /// <summary>
    /// Refuses to start while an earlier worker is still busy. Otherwise it replaces the worker, so
    /// DoWorkInternal must run after this method.
    /// </summary>
    protected override void BeforeDoWork(ICommandLine commandLine)
    {
      if (worker != null && worker.IsBusy)
        throw new InvalidOperationException("The transfer database task is running.");

      worker = new BackgroundWorker();
      worker.DoWork += OnDoWork;
      worker.RunWorkerCompleted += OnRunWorkerCompleted;
    }

    /// <summary>
    /// Returns 0 as soon as the worker starts, so the code does not reflect how the transfer ends;
    /// failures surface only in OnRunWorkerCompleted.
    /// </summary>
    protected override int DoWorkInternal(ICommandLine commandLine)
    {
      var settings = options.Settings;
      worker.RunWorkerAsync(settings);
      return 0;
    }

    private void OnDoWork(object sender, DoWorkEventArgs e)
    {
      // Runs on the worker thread; an exception from the constructor or Run is caught by
      // BackgroundWorker and reported through RunWorkerCompletedEventArgs.Error.
      operation = new TransferDatabaseOperation((TransferDatabaseSettings) e.Argument);
      operation.ProgressChanged += OnProgressChanged;
      operation.ErrorOccurred += OnErrorOccurred;
      e.Result = operation;

      operation.Run();
    }
    #region Event handlers
    /// <summary>
    /// ISynchronizeInvoke.Invoke blocks the worker thread until the target's thread has run the
    /// delegate.
    /// </summary>
    private void OnProgressChanged(object sender, TransferProgressEventArgs e)
    {
      Action update = delegate {
      };
      ((ISynchronizeInvoke) Devart.Shell.ServiceManager.AsyncOperations.Target).Invoke(new MethodInvoker(update), null);
    }
    /// <summary>
    /// Abort also unsubscribes this handler, so later errors from the same operation are no longer
    /// answered here. Prompt cannot be served in batch mode and throws. CheckForRequiredOptions
    /// rewrites Prompt to Ignore.
    /// </summary>
    private void OnErrorOccurred(object sender, TransferErrorEventArgs e)
    {
      ErrorHandlingMode mode = options.Settings.ErrorHandling.Mode;
      switch (mode)
      {
        case ErrorHandlingMode.Prompt:
          throw new NotSupportedException();
        case ErrorHandlingMode.Ignore:
          e.Action = ErrorAction.Ignore;
          break;
        case ErrorHandlingMode.Abort:
          e.Action = ErrorAction.Abort;
          operation.ErrorOccurred -= OnErrorOccurred;
          break;
      }
    }

    /// <summary>
    /// Only the exception message is printed, not the stack trace. Handlers are removed from both
    /// the worker and the operation, and the worker is disposed.
    /// </summary>
    private void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      if (e.Error != null)
        Console.Error.WriteLine(e.Error.Message);
      worker.DoWork -= OnDoWork;
      worker.RunWorkerCompleted -= OnRunWorkerCompleted;
      worker.Dispose();
      operation.ProgressChanged -= OnProgressChanged;
      operation.ErrorOccurred -= OnErrorOccurred;
    }
    #endregion
    public override IDictionary<string, string> GetArgumentsDescription()
    {
      var arguments = new Dictionary<string, string>();
      return arguments;
    }

    /// <summary>
    /// Checks in a fixed order and returns the first missing switch name, or null when all are
    /// present. Example: with source and target given but no /database, it returns "database". A
    /// shared folder is demanded only when the settings do not make it optional and the two
    /// connections point to different servers.
    /// </summary>
    protected override string CheckForRequiredOptions(string commandName)
    {
      TransferDatabaseSettings settings = options.Settings;
      if (settings.SourceConnection == null)
        return "source";
      if (settings.TargetConnection == null)
        return "target";
      if (settings.Databases.Count == 0)
        return "database";
      if (!settings.IsSharedFolderOptional())
      {
        if (!ServerHelper.IsSameServer(settings.SourceConnection, settings.TargetConnection))
          return "sharedfolder";
      }
      // Batch runs cannot prompt, so an interactive mode becomes Ignore before the transfer
      // starts.
      if (settings.ErrorHandling.Mode == ErrorHandlingMode.Prompt)
        settings.ErrorHandling.Mode = ErrorHandlingMode.Ignore;
      return null;
    }

    /// <summary>
    /// Only switches of the transferdatabase command are accepted; an unknown switch, or any switch
    /// for another command, throws a usage error naming it.
    /// </summary>
    protected override void ReadOption(string command, ICommandLineOption option)
    {
      if (command == "transferdatabase") {
        if (CommandLineOptions.IsConnectionOption(option))
          options.ReadConnection(option);
        else if (CommandLineOptions.IsDatabaseOption(option))
          options.ReadDatabase(option);
        else if (CommandLineOptions.IsErrorHandlingOption(option))
          options.ReadErrorHandling(option);
        else if (CommandLineOptions.IsSharedFolderOption(option))
          options.ReadSharedFolder(option);
        else if (CommandLineOptions.IsCopyLoginsOption(option))
          options.ReadCopyLogins(option);
        else if (CommandLineOptions.IsProjectFileOption(option))
          options.ReadProjectFile(option);
        else if (CommandLineOptions.IsProxyOption(option))
          options.ReadProxy(option);
        else
          throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, Devart.Shell.ErrorsRes.CmdLineUnknownSwitch, option.Name));

        return;
      }

      throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, Devart.Shell.ErrorsRes.CmdLineUnknownSwitch, option.Name));
    }
  }
}
