using System;
using System.Data;

namespace Devart.SytaTor.Data
{
  public static class DbCommandExtensions
  {
    /// <summary>Stops the running command of a connection of the connection support.</summary>
    public static void Cancel(this IDbCommand command, IDataConnectionSupport connectionSupport)
    {
      command.Cancel();
    }
  }
}
