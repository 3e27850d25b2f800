using System;
using System.Data;

namespace Devart.SytaTor
{
  /// <summary>A stored procedure or function that a ProcedureExecutor runs.</summary>
  public interface IDbProcedure : IDbObject
  {
    bool IsFunction { get; }

    /// <summary>The parameters (IDataParameter), with the values kept for the next run.</summary>
    IDbObjectCollection Parameters { get; }

    string GetCommandText(CommandType commandType);
  }
}
