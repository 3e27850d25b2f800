using System.Data;
using System.Text.RegularExpressions;
using Devart.SytaTor;
using Devart.SytaTor.Data;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The MySQL command as the studio runs it (<see cref="IDbCommandExtension"/>): the query
  /// profiler's status and plan queries go through it and its data tables take it back as a
  /// <see cref="MySqlCommand"/>. CreateParameters makes one parameter per :name of the text.
  /// </summary>
  internal class MySqlExtendedCommand : MySqlCommand, IDbCommandExtension, System.ICloneable
  {
    public MySqlExtendedCommand() { }

    public MySqlExtendedCommand(string commandText) : base(commandText) { }

    public bool ParameterCheck { get; set; }

    /// <summary>A copy that is the studio's command again (DataConnectionSupport.CloneCommand casts it back, as the executor's result tables ask).</summary>
    object System.ICloneable.Clone()
    {
      var command = new MySqlExtendedCommand(CommandText) { CommandType = CommandType, Connection = Connection, CommandTimeout = CommandTimeout, ParameterCheck = ParameterCheck };
      foreach (CommandParameter parameter in GetParameterCollection())
        command.GetParameterCollection().Add(parameter.Clone());
      return command;
    }

    public bool IsPrepared { get; private set; }

    public bool IsExecuting => IsResultPending();

    public override void Prepare()
    {
      base.Prepare();
      IsPrepared = true;
    }

    public void CreateParameters()
    {
      Parameters.Clear();
      foreach (Match match in Regex.Matches(CommandText ?? string.Empty, @"(?<![:\w]):(\w+)"))
      {
        IDbDataParameter parameter = CreateParameter();
        parameter.ParameterName = match.Groups[1].Value;
        if (!Parameters.Contains(parameter.ParameterName))
          Parameters.Add(parameter);
      }
    }

    /// <summary>The result with <paramref name="startRecord"/> records skipped and at most <paramref name="maxRecords"/> (0: all).</summary>
    public IDataReader ExecutePageReader(CommandBehavior behavior, int startRecord, int maxRecords)
    {
      var table = new DataTable();
      using (IDataReader reader = ExecuteReader(behavior))
        table.Load(reader);
      for (int i = table.Rows.Count - 1; i >= 0; i--)
        if (i < startRecord || (maxRecords > 0 && i >= startRecord + maxRecords))
          table.Rows.RemoveAt(i);
      return table.CreateDataReader();
    }

    public int ExecuteNonQuery(string commandText)
    {
      CommandText = commandText;
      return ExecuteNonQuery();
    }

    public IDataReader ExecuteReader(string commandText, IServerInformation serverInformation)
    {
      CommandText = commandText;
      return ExecuteReader();
    }
  }
}
