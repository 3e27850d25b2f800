using System;
using System.Collections.Generic;
using System.Data;

namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// CALL, which ExactTargetConnection.Execute creates (it names it StoredProcedureCommand). The
  /// ExactTarget files name no stored procedure, so every name is unknown and the base class
  /// refuses it ("Unknown stored procedure").
  /// </summary>
  internal sealed class ExactTargetProcedureCommand : StoredProcedureExecutor<ExactTargetConnection>
  {
    internal ExactTargetProcedureCommand(ExactTargetConnection connection, Expressions.SqlStoredProcedure procedure)
      : base(connection, procedure)
    {
    }

    protected override List<DbType> GetArgumentTypes(string procedureName)
    {
      return null;
    }

    protected override IDataReaderCore BuildCommand(Expressions.SqlStoredProcedure procedure)
    {
      throw new NotSupportedException(procedure.Name);
    }
  }
}
