using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Devart.Shell.Common.AsyncOperation;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// Runs a SQL Server script (batches split at GO lines) on one session of the connection, in the given database,
  /// reporting the share of batches done (0-100); a failing batch stops the run and fails the operation.
  /// </summary>
  public class SqlUpdateOperation : AsyncOperation
  {
    private static readonly Regex separator = new Regex(@"^\s*GO\s*(?:--.*)?$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
    private readonly IDataConnectionSupport connection;
    private readonly string database;
    private readonly string script;

    public SqlUpdateOperation(IDataConnectionSupport connection, string database, Stream stream, Encoding encoding)
    {
      this.connection = connection;
      this.database = database;
      using (var reader = new StreamReader(stream, encoding))
        script = reader.ReadToEnd();
    }

    public event Action<int> ProgressChanged;

    /// <summary>The script's batches: the text between GO lines, blank ones dropped.</summary>
    private static IList<string> SplitBatches(string script)
    {
      var batches = new List<string>();
      foreach (string batch in separator.Split(script))
        if (batch.Trim().Length > 0)
          batches.Add(batch);
      return batches;
    }

    protected override void DoWork()
    {
      IList<string> batches = SplitBatches(script);
      IDbConnection session = connection.LockIDbConnection(database);
      try
      {
        for (int i = 0; i < batches.Count && !CancelRequested; i++)
        {
          using (IDbCommand command = session.CreateCommand())
          {
            command.CommandText = batches[i];
            command.CommandTimeout = 0;
            command.ExecuteNonQuery();
          }
          ProgressChanged?.Invoke((i + 1) * 100 / batches.Count);
        }
      }
      finally
      {
        connection.UnlockIDbConnection(session);
      }
    }
  }
}
