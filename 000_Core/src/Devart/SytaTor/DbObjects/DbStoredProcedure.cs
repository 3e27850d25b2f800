using System;
using System.Data;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>A stored procedure or function, with its parameters (DbParameter).</summary>
  public abstract class DbStoredProcedure : DbSourceObject, IDbProcedure
  {
    private readonly DbObjectCollection parameters = new DbObjectCollection();

    public DbObjectCollection Parameters
    {
      get { return parameters; }
    }

    IDbObjectCollection IDbProcedure.Parameters
    {
      get { return parameters; }
    }

    public abstract bool IsFunction { get; }

    /// <summary>The text of a command that runs the procedure as the given command type.</summary>
    public abstract string GetCommandText(CommandType commandType);
  }
}
