/*
 * Implements the getdeleted stored procedure, which returns the key values that
 * context.GetUpdatedIds reports for a table and a date range. GetArgumentTypes declares five
 * arguments: string, DateTime, DateTime, Boolean and Boolean. BuildCommand creates an executor
 * that reads those five parameters by name, looks up the table and its key column, and returns the
 * ids as a one-column reader.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Devart.Data.Expressions;

namespace Devart.Data.FreshBooks
{
  internal sealed class GetDeletedProcedure : StoredProcedureExecutor<RequestContext>
  {
    private const string ProcedureName = "getdeleted";

    public GetDeletedProcedure(RequestContext context, SqlStoredProcedure procedure)
      : base(context, procedure)
    {
    }

    protected override List<DbType> GetArgumentTypes(string name)
    {
      // Names match case-insensitively, and any other name gets null.
      switch (name.ToLowerInvariant())
      {
        case ProcedureName:
          List<DbType> types = new List<DbType>();
          types.Add(DbType.String);
          types.Add(DbType.DateTime);
          types.Add(DbType.DateTime);
          types.Add(DbType.Boolean);
          types.Add(DbType.Boolean);
          return types;
      }
      return null;
    }

    protected override IDataReaderCore BuildCommand(SqlStoredProcedure procedure)
    {
      return new GetDeletedProcedureExecutor(this.GetConnection(), procedure);
    }

    private sealed class GetDeletedProcedureExecutor : DbCommandBase
    {
      private string procedureName;
      private string[] parameterNames;
      private RequestContext context;

      internal GetDeletedProcedureExecutor(RequestContext context, SqlStoredProcedure procedure)
      {
        this.context = context;
        this.procedureName = procedure.Name.ToLower();
        // Each argument has to be a SqlParameter or the cast throws; the names keep call order, so
        // position 0 is the table name and positions 1 to 4 follow the declared types.
        this.parameterNames = procedure.Arguments.Select(argument => ((SqlParameter)argument).Name).ToArray();
        // Other procedure names are rejected here, before any Read.
        if (this.procedureName.ToLowerInvariant() != ProcedureName)
          throw new NotSupportedException(string.Format("Stored procedure '{0}' clause is not supported.", this.procedureName));
      }

      public override IDataRecordReader Read(IParameterCollection command, FetchMode behavior)
      {
        switch (this.procedureName.ToLowerInvariant())
        {
          case ProcedureName:
            string tableName = (string)command[this.parameterNames[0]].Value;
            // Convert turns a null value into DateTime.MinValue or false rather than throwing.
            DateTime startDate = Convert.ToDateTime(command[this.parameterNames[1]].Value);
            DateTime endDate = Convert.ToDateTime(command[this.parameterNames[2]].Value);
            bool firstOption = Convert.ToBoolean(command[this.parameterNames[3]].Value);
            bool secondOption = Convert.ToBoolean(command[this.parameterNames[4]].Value);
            ISchemaProvider table = this.context.Parameters.GetColumn(tableName);
            // Single throws unless exactly one field is primary, so a table with no key or with a
            // composite key fails here.
            ColumnMetadata keyColumn = table.Fields.Single(field => field.Primary);
            int[] ids = this.context.GetUpdatedIds(table.Name, startDate, endDate, firstOption, secondOption);
            ColumnInfoCollection fields = new ColumnInfoCollection();
            fields.Add(new ColumnInfo(keyColumn));
            fields.Seal();
            return new ArrayDataReader<int>(fields, 0, ids);
        }
        throw new InvalidOperationException(this.procedureName);
      }

      protected override void ReleaseResources(bool disposing)
      {
        if (disposing)
          this.context = null;
      }
    }
  }
}
