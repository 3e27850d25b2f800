/*
 * Restores a database from a SQL script read from a plain file, from a zip archive holding exactly
 * one .sql entry, or from a stream supplied by the caller. Restore parses the script on its own
 * worker, drops statements that target a different database, and packs the rest into buffers of at
 * most 1000 statements or 16 MB of text. RestoreExecutor runs those buffers on a separate async
 * operation, one statement at a time. The first statement that reaches the buffer starts the
 * executor. After parsing, DoWork releases the last buffer, waits for the executor and rethrows
 * any failure recorded by executor_Failed. Reported progress is the average of the parse position
 * and the executed position, and script and executor errors are raised through the Error event.
 * ConnectionSupport and either SetFileInfo or SetStream must be set before the operation runs.
 */
using System;
using TextSpan = Devart.Shell.TextSpan;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Threading;
using Devart.Common;
using Ionic.Zip;
using Devart.SytaTor.Data;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.AsyncOperation;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor
{
  /// <summary>
  /// Acts as the producer side of the restore. Parse events fill currentBuffer, and LockNextBuffer
  /// hands a full buffer to the executor and returns the next empty one, so the two operations
  /// share the buffers but no other state besides the failure fields.
  /// </summary>
  public abstract class Restore : Devart.Shell.Common.AsyncOperation.AsyncOperation, IErrorProvider, IDisposable
  {
    /// <summary>
    /// A buffer is swapped once it already holds 1000 statements or the next statement would push
    /// its text past MaxSize characters.
    /// </summary>
    private const int MaxStatements = 1000;
    private const int MaxSize = 16777216; //16 MB
    /// <summary>
    /// collectSize is counted across all buffers; each time it passes this many characters it is
    /// reset and a full garbage collection is forced.
    /// </summary>
    private const int CollectionLimit = 52428800; //50 MB

    /// <summary>
    /// Derived classes can set this to false so that CreateScript does not hook
    /// script_StatementExecute.
    /// </summary>
    protected bool subscribeForExecutionEvent = true;

    private string fileName;
    private Encoding fileEncoding;
    private IDataConnectionSupport connectionSupport;
    private string database;
    private RestoreExecutor executor;
    private ISchemaObjectNameConverter nameConverter;
    private IList<ISqlStatement> currentBuffer;
    private int currentBufferSize;
    private bool executionStarted;
    private Exception executorException;
    private int collectSize;
    private long totalScriptSize;
    private long prevWriteProgress;
    private string errorMessage;
    private string moniker;
    private bool createDbIfNotExists;
    /// <summary>
    /// Starts at -1 so the first call to UpdateProgress always reports, even when both percentages
    /// are 0.
    /// </summary>
    private long prevReadProgress = -1;
    /// <summary>
    /// Holds the database the connection was on when ConnectionSupport was assigned;
    /// RestoreConnection switches back to it.
    /// </summary>
    private string connectionDatabase;
    private Stream streamSource;
    ZipFile zipFile;
    const Int16 zipIBMEncoding = 437; //same encoding used by winzip, winrar etc

    public Restore()
      : base(null)
    {
    }

    /// <summary>
    /// Unhooks the executor's events before disposing it, so a late Progress or Failed callback
    /// cannot reach this instance.
    /// </summary>
    public void Dispose()
    {
      if (executor != null)
      {
        executor.Progress -= executor_Progress;
        executor.Failed -= executor_Failed;

        executor.Dispose();
        executor = null;
      }
    }

    /// <summary>
    /// Inspects an archive without restoring it. The archive comment is turned into bytes with code
    /// page 437 and decoded with Encoding.Default. A second .sql entry throws ArgumentException.
    /// With no .sql entry, sqlFileName is set to the error text and the encoding to Default. Entry
    /// extensions are compared case-sensitively with ".sql".
    /// </summary>
    public static void GetSqlFileInfoFromZip(string zipFileName, out string sqlFileName, out Encoding sqlEncoding, out string comment)
    {
      comment = string.Empty;
      using (var zipFile = ZipFile.Read(zipFileName))
      {
        if (string.IsNullOrEmpty(zipFile.Comment))
        {
          comment = string.Empty;
        }
        else
        {
          comment = Encoding.Default.GetString(Encoding.GetEncoding(zipIBMEncoding).GetBytes(zipFile.Comment));
        }

        ZipEntry sqlZipEntry = null;
        foreach (ZipEntry zipEntry in zipFile.Entries)
        {
          if (Path.GetExtension(zipEntry.FileName) == ".sql")
          {
            if (sqlZipEntry != null)
              throw new ArgumentException();

            sqlZipEntry = zipEntry;
          }
        }
        if (sqlZipEntry == null)
        {
          sqlFileName = DbErrorsRes.ErrorNoSqlInArchive;
          sqlEncoding = Encoding.Default;
        }
        else
        {
          sqlFileName = sqlZipEntry.FileName;

          using (Stream reader = sqlZipEntry.OpenReader())
          {
            // Reads up to four bytes of byte order mark. Fewer than two bytes read is treated as
            // no mark and falls back to Encoding.Default.
            byte[] preambleBuffer = new byte[4];
            int preambleOfs = reader.Read(preambleBuffer, 0, 4);
            if (preambleOfs >= 2)
            {
              sqlEncoding = FileUtils.GetEncoding(preambleBuffer);
            }
            else
            {
              sqlEncoding = Encoding.Default;
            }
          }
        }
      }
    }

    public void SetFileInfo(string fileName, Encoding fileEncoding)
    {
      this.fileName = fileName;
      this.fileEncoding = fileEncoding;
    }

    public void SetStream(Stream stream, Encoding encoding)
    {
      streamSource = stream;
      fileEncoding = encoding;
    }

    public bool CreateDbIfNotExists
    {
      get { return createDbIfNotExists; }
      set { createDbIfNotExists = value; }
    }

    public string Moniker
    {
      get { return moniker; }
      set { moniker = value; }
    }

    /// <summary>
    /// The setter reads value.Provider and value.Database straight away, so assigning null throws.
    /// It also resolves the provider's name converter and records the connection's current database
    /// for the switch back at the end.
    /// </summary>
    public virtual IDataConnectionSupport ConnectionSupport
    {
      get
      {
        return connectionSupport;
      }
      set
      {
        connectionSupport = value;
        nameConverter = ServiceManager.GetContainer(connectionSupport.Provider).Resolve<ISchemaObjectNameConverter>();
        connectionDatabase = ConnectionSupport.Database;
      }
    }

    public string Database
    {
      get { return database; }
      set { database = value; }
    }

    /// <summary>
    /// Base error policy for failed statements while the connection is still usable; derived
    /// classes may return a different action.
    /// </summary>
    public virtual ErrorAction DefaultErrorAction
    {
      get { return ErrorAction.Fail; }
    }

    protected ISchemaObjectNameConverter NameConverter
    {
      get { return nameConverter; }
    }

    /// <summary>
    /// Cancels the restore operation first and then the executor, so that statements already
    /// buffered stop running as well.
    /// </summary>
    protected override void DoCancel()
    {
      base.DoCancel();

      if (executor != null)
      {
        executor.Cancel();
      }
    }

    /// <summary>
    /// Opens the script reader, measures it, makes sure the connection is open (a ping when it is
    /// already open), locks it, and builds the script. A failure in this first phase only closes
    /// the reader, because the connection is not yet prepared. The second phase parses and executes
    /// the script.
    /// </summary>
    protected override void DoWork()
    {
      bool isFatalError = false;

      StreamReader reader = null;
      IDbConnectionExtension dbConnection;
      IDbScript script;
      try
      {
      reader = GetReader(fileName, fileEncoding);
      totalScriptSize = GetScriptSize(reader, fileEncoding);

      if (ConnectionSupport.IsOpen)
      {
        ConnectionSupport.Ping();
      }
      else
      {
        ConnectionSupport.Open();
        
      }

      dbConnection = ConnectionSupport.LockIDbConnection(null);

      script = CreateScript(dbConnection);
      }
      catch
      {
        CloseReader(reader);
        throw;
      }

      try
      {
        script.Open(reader);

        executor = CreateExecutor(dbConnection);

        // Takes the first empty buffer before parsing starts; AddItemToBuffer expects
        // currentBuffer to be non-null.
        currentBuffer = executor.LockNextBuffer(currentBuffer);

        PrepareConnection(dbConnection, script);

        try
        {
          script.Execute();
        }
        finally
        {
          // Releases the partly filled last buffer even when parsing throws, so the executor is
          // not left waiting for more statements.
          executor.UnlockLastBuffer();
        }

        // If no statement was ever buffered, the executor was never started and there is nothing
        // to wait for.
        if (executionStarted)
        {
          bool ok = executor.WaitUntilDone();

          if (executorException != null)
            throw executorException;

          // WaitUntilDone can return false before executor_Failed has stored the exception on the
          // other thread. This loop polls every 100 ms until the exception is stored and then
          // rethrows it.
          if (!ok)
          {
            while (executorException == null)
              Thread.Sleep(100);

            throw executorException;
          }
        }
      }
      catch (OperationCanceledException)
      {
        executor.Cancel();
        throw;
      }
      catch (Exception e)
      {
        // A fatal error skips RestoreConnection in the finally block, so no database switch is
        // attempted on that connection.
        isFatalError = ConnectionSupport.IsFatalError(e);

        throw;
      }
      finally
      {
        CloseReader(reader);

        if (!isFatalError)
          RestoreConnection(dbConnection, script);

        ConnectionSupport.UnlockIDbConnection(dbConnection);
      }
    }

    protected virtual void AutoCreateDatabase()
    {
    }

    private void CloseReader(StreamReader reader)
    {
      // A stream given through SetStream belongs to the caller and is left open.
      if (reader != null && streamSource == null)
        reader.Dispose();

      // Also disposes the archive opened by GetCompressedFileStream and clears the field, so the
      // next run starts without it.
      if (zipFile != null)
      {
        zipFile.Dispose();
        zipFile = null;
      }
    }

    public event EventHandler<ProgressEventArgs> Progress;

    /// <summary>
    /// Raises the event directly on the main thread and otherwise posts it with FireAsync, so the
    /// worker does not block on handlers.
    /// </summary>
    protected void OnProgress(long percentage)
    {
      if (Progress != null)
      {
        if (inMainThread)
          Progress(this, new ProgressEventArgs(percentage));
        else
          FireAsync(Progress, this, new ProgressEventArgs(percentage));
      }
    }

    public event EventHandler<BackupErrorEventArgs> Error;
    /// <summary>
    /// With no subscribers the answer is Ignore. From a worker thread the handler is invoked
    /// through Target, and any exception it throws is discarded. The result is whatever
    /// DialogResult the handler left on the arguments.
    /// </summary>
    protected ErrorAction OnError(BackupErrorEventArgs e)
    {
      if (Error == null)
        return ErrorAction.Ignore;

      if (inMainThread)
        Error(this, e);
      else
        try
        {
          Target.Invoke(Error, new object[] { this, e });
        }
        catch (Exception)
        {
        }

      return e.DialogResult;
    }

    /// <summary>
    /// Words after CREATE, DROP or ALTER that mark a database-level statement, compared
    /// case-insensitively.
    /// </summary>
    protected virtual bool IsDatabaseSynonym(string lexem)
    {
      return String.Compare(lexem, "DATABASE", StringComparison.InvariantCultureIgnoreCase) == 0 ||
             String.Compare(lexem, "SCHEMA", StringComparison.InvariantCultureIgnoreCase) == 0;
    }

    internal virtual Devart.Common.Lexer GetLexer(string text)
    {
      return new Devart.Common.Lexer(text, SqlLexem.Symbols, SqlLexem.Keywords, LexerBehavior.ScanBracket | LexerBehavior.ScanComment);
    }

    internal virtual string GetIdentifier(Devart.Common.Lexer lexer)
    {
      return lexer.GetNextToken().ToString();
    }

    /// <summary>
    /// Builds the statement runner that RestoreExecutor drives. It uses the connection already
    /// locked by DoWork and turns off output, status and error dialogs. ErrorProvider is set to
    /// this instance, so statement errors arrive at AddError.
    /// </summary>
    protected virtual SqlExecutor CreateSqlExecutor(IDbConnectionExtension connection)
    {
      SqlExecutor sqlExecutor = (SqlExecutor)ServiceManager.GetContainer(ConnectionSupport.Provider).Resolve<ISqlExecutor>();
      sqlExecutor.ConnectionSupport = ConnectionSupport;
      sqlExecutor.ExternalConnection = connection;
      sqlExecutor.NavigateToError = false;
      sqlExecutor.PutSqlToOutput = false;
      sqlExecutor.ShowErrorMessages = false;
      sqlExecutor.Moniker = moniker;
      sqlExecutor.ErrorProvider = this;
      sqlExecutor.ShowStatus = false;
      sqlExecutor.IsFragmentaryExecute = true;
      sqlExecutor.OutputLevel = OutputLevel.OutputKindCount;
      return sqlExecutor;
    }

    /// <summary>
    /// Acts only when a target Database is set. It optionally creates the database through the
    /// virtual hook, which does nothing in the base class, then switches the connection when the
    /// target differs from the database it was on.
    /// </summary>
    private void PrepareConnection(IDbConnectionExtension dbConnection, IDbScript script)
    {
      if (!string.IsNullOrEmpty(Database))
      {
        if (createDbIfNotExists)
          AutoCreateDatabase();

        if (Database != connectionDatabase)
        {
          ConnectionSupport.ChangeDatabase(dbConnection, Database);
        }
      }
    }

    /// <summary>
    /// If switching back fails, the connection is closed before the exception is rethrown, so it
    /// does not stay on the restored database.
    /// </summary>
    private void RestoreConnection(IDbConnectionExtension dbConnection, IDbScript script)
    {
      try
      {
        if (dbConnection.State == ConnectionState.Open)
        {
          // switch back only if the restore changed the connection's database
          if (!string.IsNullOrEmpty(connectionDatabase) && Database != connectionDatabase)
          {
            ConnectionSupport.ChangeDatabase(dbConnection, connectionDatabase);
          }
        }
      }
      catch
      {
        dbConnection.Close();
        throw;
      }
    }

    /// <summary>
    /// Returns -1 when neither input changed since the last call; otherwise it stores both and
    /// returns their average. For example, read 40 and write 20 give 30.
    /// </summary>
    private long UpdateProgress(long readProgress, long writeProgress)
    {
      if (readProgress == prevReadProgress && writeProgress == prevWriteProgress)
        return -1;

      prevReadProgress = readProgress;
      prevWriteProgress = writeProgress;
      return (readProgress + writeProgress) / 2;
    }

    /// <summary>
    /// The script starts with empty text; DoWork supplies the reader later through script.Open.
    /// Error is always hooked, while StatementExecute is hooked only when
    /// subscribeForExecutionEvent is true.
    /// </summary>
    protected virtual IDbScript CreateScript(IDbConnectionExtension connection)
    {
      IDbScript script = connectionSupport.CreateScript(string.Empty);
      script.Connection = connection;
      if (subscribeForExecutionEvent)
      {
        script.StatementExecute += script_StatementExecute;
      }
      script.Error += script_Error;

      return script;
    }

    /// <summary>
    /// Estimates the length in characters so it can be compared with statement offsets. Peek makes
    /// the reader detect any byte order mark first. For encodings that are neither single-byte nor
    /// UTF-8, the byte count is halved, so a 1000-byte UTF-16 file counts as 500.
    /// </summary>
    private static long GetScriptSize(StreamReader streamReader, Encoding encoding)
    {
      long fileSize = streamReader.BaseStream.Length;

      if (fileSize > 1)
      {
        streamReader.Peek(); // make sure encoding is recognized

        if (!(streamReader.CurrentEncoding.IsSingleByte || streamReader.CurrentEncoding is UTF8Encoding))
          fileSize /= 2;
      }
      return fileSize;
    }

    private RestoreExecutor CreateExecutor(IDbConnectionExtension connection)
    {
      RestoreExecutor exec = new RestoreExecutor(CreateSqlExecutor(connection), totalScriptSize);
      exec.Progress += executor_Progress;
      exec.Failed += executor_Failed;

      return exec;
    }

    /// <summary>
    /// A stream passed to SetStream takes precedence over the file name. Otherwise a ".zip"
    /// extension, compared case-insensitively, opens the single .sql entry inside the archive.
    /// </summary>
    private StreamReader GetReader(string fileName, Encoding fileEncoding)
    {
      Stream stream;

      if (streamSource != null)
      {
        stream = streamSource;
      }
      else if (String.Compare(Path.GetExtension(fileName), ".zip", true) == 0)
      {
        stream = GetCompressedFileStream(fileName);
      }
      else
      {
        stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
      }
      return new StreamReader(stream, fileEncoding);
    }

    /// <summary>
    /// Keeps the archive in the zipFile field so that CloseReader can dispose it after the entry
    /// stream is no longer needed. Several .sql entries or none throw a MessageException.
    /// </summary>
    private Stream GetCompressedFileStream(string zipFileName)
    {
      zipFile = ZipFile.Read(zipFileName);

      ZipEntry sqlZipEntry = null;
      foreach (ZipEntry zipEntry in zipFile.Entries)
      {
        if (Path.GetExtension(zipEntry.FileName) == ".sql")
        {
          if (sqlZipEntry != null)
            throw new MessageException(DbErrorsRes.ErrorSeveralSqlInArchive);

          sqlZipEntry = zipEntry;
        }
      }

      if (sqlZipEntry == null)
        throw new MessageException(DbErrorsRes.ErrorNoSqlInArchive);

      return sqlZipEntry.OpenReader();
    }

    /// <summary>
    /// When the current buffer is full, it is handed to the executor and replaced before the new
    /// statement is added. The statement's length is also counted toward the forced garbage
    /// collection threshold.
    /// </summary>
    private void CheckBuffer(string text)
    {
      int delta = text.Length;

      if (SwapRequired(delta))
      {
        currentBufferSize = 0;
        currentBuffer = executor.LockNextBuffer(currentBuffer);
      }

      collectSize += delta;
      if (collectSize > CollectionLimit)
      {
        collectSize = 0;
        GC.WaitForPendingFinalizers();
        GC.Collect();
      }
    }

    /// <summary>
    /// Example: with 999 statements, 1000 &gt; 1000 is false and the statement is added; at 1000
    /// the next one causes a swap. The size test applies only to a non-empty buffer, so a single
    /// statement larger than MaxSize still goes into an empty buffer.
    /// </summary>
    private bool SwapRequired(int newSize)
    {
      return currentBuffer.Count + 1 > MaxStatements ||
             currentBuffer.Count > 0 && currentBufferSize + newSize > MaxSize;
    }

    private void AddItemToBuffer(ISqlStatement statement)
    {
      CheckBuffer(statement.Text);

      currentBuffer.Add(statement);
      currentBufferSize += statement.Text.Length;
    }

    /// <summary>
    /// Keeps every statement when no target Database is set. Otherwise it looks only at ALTER,
    /// CREATE, DROP, USE and untyped statements. For example, with Database "shop", "USE archive"
    /// names "archive", which compares as different, so the statement is skipped; "CREATE DATABASE
    /// shop" is kept.
    /// </summary>
    protected virtual bool HaveToIgnoreStatement(DbStatementExecuteEventArgs args)
    {
      if (string.IsNullOrEmpty(Database))
        return false;

      if (args.StatementType != SqlStatementType.Alter &&
          args.StatementType != SqlStatementType.Create &&
          args.StatementType != SqlStatementType.Drop &&
          args.StatementType != SqlStatementType.Use &&
          args.StatementType != SqlStatementType.None)
        return false;

      var identifierName = GetSchemaDml(args);

      if (string.IsNullOrEmpty(identifierName))
        return false;

      if (NameConverter.Compare(Database, identifierName, ValidateOptions.Comparison) != 0)
        return true;

      return false;
    }

    /// <summary>
    /// Returns the database named by a statement, or null. For CREATE, DROP or ALTER it must be
    /// followed by DATABASE or SCHEMA, so "CREATE TABLE t" gives null. USE always yields the token
    /// after it.
    /// </summary>
    protected string GetSchemaDml(DbStatementExecuteEventArgs args)
    {
      Lexer lexer = GetLexer(args.Text);

      switch (lexer.GetNextToken().ToString().ToUpperInvariant())
      {
        case "CREATE":
        case "DROP":
        case "ALTER":
          if (IsDatabaseSynonym(lexer.GetNextToken().ToString()))
          {
            return GetIdentifier(lexer);
          }
          break;
        case "USE":
          {
            return GetIdentifier(lexer);
          }
        default:
          return null;
      }
      return null;
    }

    /// <summary>
    /// Handles each parsed statement. A cancel on either operation marks the statement Canceled.
    /// Otherwise the statement is buffered unless filtered out, progress is updated, a closed
    /// connection cancels the statement, and the first statement to get this far starts the
    /// executor.
    /// </summary>
    protected void BeforeStatementExecution(object sender, DbStatementExecuteEventArgs e)
    {
      if (CancelRequested || executor.CancelRequested)
      {
        e.StatementStatus = SqlStatementStatus.Canceled;
        return;
      }
      e.StatementStatus = SqlStatementStatus.Success;

      try
      {
        if (!HaveToIgnoreStatement(e))
          AddItemToBuffer(e.Statement);
      }
      catch (OperationCanceledException)
      {
        e.StatementStatus = SqlStatementStatus.Canceled;
        return;
      }

      // Percentage of the script parsed so far; for example, offset 250 of 1000 gives 25. It is
      // passed as the read component and the previous write value is kept, so only the parse side
      // changes here.
      long writeProgress = (Convert.ToInt32((float)e.Offset / totalScriptSize * 100));
      long newPercentage = UpdateProgress(writeProgress, prevWriteProgress);
      if (newPercentage != -1)
        OnProgress(newPercentage);

      if (((IDbScript)sender).Connection.State != ConnectionState.Open)
      {
        e.StatementStatus = SqlStatementStatus.Canceled;
        return;
      }

      if (!executionStarted)
      {
        executionStarted = true;
        executor.Start(false);
      }
    }

    void script_StatementExecute(object sender, DbStatementExecuteEventArgs e)
    {
      BeforeStatementExecution(sender, e);
    }

    void executor_Progress(object sender, ProgressEventArgs e)
    {
      // Updates the executed side of the progress and keeps the last parse value.
      long newPercentage = UpdateProgress(prevReadProgress, e.Progress);

      if (newPercentage != -1)
        OnProgress(newPercentage);
    }

    void script_Error(object sender, ScriptErrorEventArgs e)
    {
      // The default action is Fail. Any answer other than Ignore sets e.Ignore on the script
      // error; an Ignore answer, which is also what no subscribers yields, leaves e.Ignore
      // unchanged.
      var args = new BackupErrorEventArgs("OperationRestore", null, e.Exception, ErrorAction.Fail, e.LineNumber, e.LinePosition);

      if (OnError(args) != ErrorAction.Ignore)
        e.Ignore = true;
    }


    /// <summary>
    /// Runs on the executor's side. It stores the exception before cancelling, so DoWork finds it
    /// when its wait ends.
    /// </summary>
    void executor_Failed(object sender, AsyncExceptionEventArgs e)
    {
      executorException = e.Exception;
      Cancel();
    }

    /// <summary>
    /// Warnings are returned without raising Error. Other errors need a TextSpan and are offered to
    /// Error handlers, with Ignore proposed when the executor's connection is no longer open. If
    /// the final answer is Ignore, the message is kept and the executor is cancelled.
    /// </summary>
    public virtual IError AddError(ErrorCategory category, string description, string moniker, object value)
    {
      TextSpan span = value as TextSpan;

      if (category == ErrorCategory.Warning)
        return new Error(null, category, description, null, span);

      Guard.ArgumentNotNull(span, "span");

      ErrorAction action = ErrorAction.Fail;
      if (!executor.IsConnectionValid)
      {
        action = ErrorAction.Ignore;
      }
      else
      {
        action = DefaultErrorAction;
      }

      action = OnError(new BackupErrorEventArgs("OperationRestore", null, new MessageException(description), action, span.Top, span.Left));

      if (action == ErrorAction.Ignore)
      {
        errorMessage = description;
        executor.Cancel();
      }

      return new Error(null, category, description, null, span);
    }

    /// <summary>
    /// Errors from a restore never point into an editor, so navigation is refused and the two
    /// navigation members below throw.
    /// </summary>
    public bool CanNavigate(IError error)
    {
      return false;
    }

    public void NavigateToError(IError error)
    {
      throw new InvalidOperationException();
    }

    public void OnRemoveError(IError error)
    {
      throw new InvalidOperationException();
    }
  }

  /// <summary>
  /// Consumer side of the restore. It takes statements from the buffers Restore fills and runs each
  /// one through the SQL executor, reporting progress by characters executed.
  /// </summary>
  class RestoreExecutor : BufferAsyncOperation<ISqlStatement>, IDisposable
  {
    private IAsyncSqlOperation executor;
    IDbConnection connection;
    private long totalScriptSize;
    /// <summary>
    /// Starts at -1 so the first statement always triggers a progress report.
    /// </summary>
    private int percentage = -1;
    private long offset;
    private ISqlStatement currentRecord;

    public event EventHandler<ProgressEventArgs> Progress;

    public RestoreExecutor(IAsyncSqlOperation executor, long totalScriptSize)
    {
      this.executor = executor;
      this.totalScriptSize = totalScriptSize;
    }

    public void Dispose()
    {
      if (executor != null)
      {
        executor.TryDispose();
        executor = null;
      }
    }

    /// <summary>
    /// Reads the connection from the SqlExecutor once and caches it. The connection counts as valid
    /// unless it is Closed or Broken.
    /// </summary>
    internal bool IsConnectionValid
    {
      get {
        if (connection == null)
        {
          connection = ((SqlExecutor)executor).ExternalConnection;
        }
          return (connection.State != ConnectionState.Closed && connection.State != ConnectionState.Broken);
      }
    }

    protected void OnProgress(ProgressEventArgs e)
    {
      if (Progress != null)
        Progress(this, e);
    }

    protected override void DoCancel()
    {
      base.DoCancel();

      executor.Cancel();
    }

    /// <summary>
    /// Progress is computed before the statement runs, from the text already executed, and the
    /// offset grows by the statement length afterwards.
    /// </summary>
    protected override void ProcessRecord(ISqlStatement record)
    {
      if (CancelRequested)
        throw new OperationCanceledException();

      if (UpdateProgress())
        OnProgress(new ProgressEventArgs(percentage));

      currentRecord = record;

      ExecuteStatement(record);

      offset += record.Text.Length;
    }

    private bool UpdateProgress()
    {
      // For example, offset 500 of a 2000-character script gives 25.
      int newPercentage = Convert.ToInt32((float)offset / totalScriptSize * 100);

      if (newPercentage != percentage)
      {
        percentage = newPercentage;
        return true;
      }
      return false;
    }

    private void ExecuteStatement(ISqlStatement record)
    {
      executor.FragmentSqlStatement = record;
      executor.FragmentText = record.Text;

      // The rectangle carries the statement position, with LinePosition as X and LineNumber as Y,
      // and zero size.
      executor.FragmentRange = new Rectangle(record.LinePosition, record.LineNumber, 0, 0);
      try
      {
        executor.Invoke();
      }
      catch (DbException)
      {
        if (!IsConnectionValid)
        {
          throw new OperationCanceledException();
        }
      }
    }
  }
}
