using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Devart.Data.Expressions;

namespace Devart.Data.FreshBooks
{
  internal sealed class GetDeletedProcedure : StoredProcedureBinder<RequestContext>
  {
    private const string ProcedureName = "getdeleted";

    public GetDeletedProcedure(RequestContext context, SqlStoredProcedure procedure)
      : base(context, procedure)
    {
    }

    /// <summary>
    /// The argument order is: table name, start date, end date, and two boolean options; any other
    /// procedure name gets null.
    /// </summary>
    protected override List<DbType> GetProcedureArgumentTypes(string name)
    {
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

    protected override ICommandExecutor CreateInnerCommand(SqlStoredProcedure procedure)
    {
      return new GetDeletedProcedureExecutor(this.GetConnection(), procedure);
    }

    private sealed class GetDeletedProcedureExecutor : CommandExecutor
    {
      private string procedureName;
      private string[] parameterNames;
      private RequestContext context;

      internal GetDeletedProcedureExecutor(RequestContext context, SqlStoredProcedure procedure)
      {
        this.context = context;
        // The constructor fails early when the name is not getdeleted, so Execute never reaches
        // its throw for a name it accepted.
        this.procedureName = procedure.Name.ToLower();
        // Every argument must be a SqlParameter; a literal argument makes this cast fail.
        this.parameterNames = procedure.Arguments.Select(argument => ((SqlParameter)argument).Name).ToArray();
        if (this.procedureName.ToLowerInvariant() != ProcedureName)
          throw new NotSupportedException(string.Format("Stored procedure '{0}' clause is not supported.", this.procedureName));
      }

      public override DataReader Execute(DataCommand command, ExecutionBehavior behavior)
      {
        switch (this.procedureName.ToLowerInvariant())
        {
          case ProcedureName:
            string tableName = (string)command.GetParameter(this.parameterNames[0]).GetValue();
            DateTime startDate = Convert.ToDateTime(command.GetParameter(this.parameterNames[1]).GetValue());
            DateTime endDate = Convert.ToDateTime(command.GetParameter(this.parameterNames[2]).GetValue());
            bool firstOption = Convert.ToBoolean(command.GetParameter(this.parameterNames[3]).GetValue());
            bool secondOption = Convert.ToBoolean(command.GetParameter(this.parameterNames[4]).GetValue());
            ITable table = this.context.GetModel().GetTable(tableName);
            // Single throws unless the table has exactly one primary key field.
            Devart.Data.ColumnDefinition keyColumn = table.Fields.Single(field => field.Primary);
            int[] ids = this.context.GetUpdatedIds(table.Name, startDate, endDate, firstOption, secondOption);
            FieldList fields = new FieldList();
            fields.Add(new FieldInfo(keyColumn));
            fields.Complete();
            // Only int keys are returned, in a single key column.
            return new IdListReader<int>(fields, 0, ids);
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
