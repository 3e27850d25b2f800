/*
 * Wraps a stored-procedure call so that literal arguments become generated parameters before the
 * call goes to an inner executor. At construction, Bind checks the procedure name and argument
 * count against GetProcedureArgumentTypes. If any argument is a constant or NULL, Bind builds its
 * own command that holds those values as parameters named "_" plus a GUID. Execute copies the
 * caller's parameters into that command and runs the inner executor with it. When there were no
 * literals, the caller's command is used instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.Data.Expressions;

namespace Devart.Data
{
  internal abstract class StoredProcedureBinder<TConnection> : ConnectionBase<TConnection> where TConnection : IConnection
  {
    protected static readonly List<DbType> EmptyParameterTypes = new List<DbType>();

    private DataCommand boundCommand;
    private ExecutorBase innerCommand;

    protected abstract List<DbType> GetProcedureArgumentTypes(string procedureName);
    protected abstract ExecutorBase CreateInnerCommand(SqlStoredProcedure procedure);

    internal StoredProcedureBinder(TConnection connection, SqlStoredProcedure procedure)
      : base(connection, null)
    {
      Bind(procedure);
    }

    public override DataReader Execute(DataCommand command, ExecutionOptions options)
    {
      // boundCommand exists only when Bind found literals. The caller's parameters are added next
      // to the generated ones.
      if (boundCommand != null && command != null)
        boundCommand.CopyParametersFrom(command);
      return innerCommand.Execute(boundCommand ?? command, options);
    }

    protected override void ReleaseResources(bool disposing)
    {
      try
      {
        // The inner executor is disposed only on explicit disposal. The base release still runs if
        // that throws.
        if (disposing && innerCommand != null)
          innerCommand.Dispose();
      }
      finally
      {
        base.ReleaseResources(disposing);
      }
    }

    // Replaces literal arguments with generated parameters
    private void Bind(SqlStoredProcedure procedure)
    {
      List<DbType> argumentTypes = GetProcedureArgumentTypes(procedure.Name);
      if (argumentTypes == null)
        throw new InvalidOperationException(string.Format("Unknown stored procedure '{0}'.", procedure.Name));

      // A null argument list counts as zero. The count must match the declared types exactly, so
      // optional arguments are not supported.
      int argumentCount = procedure.Arguments == null ? 0 : procedure.Arguments.Count;
      if (argumentCount != argumentTypes.Count)
        throw new InvalidOperationException(string.Format("Stored procedure '{0}' does not take {1} arguments.", procedure.Name, argumentCount));

      bool hasLiterals = false;
      if (argumentCount > 0)
      {
        foreach (SqlNode argument in procedure.Arguments)
        {
          // Only constants, parameter references and NULL are allowed; any other expression
          // throws.
          if (argument.Type != SqlNodeType.Constant && argument.Type != SqlNodeType.Parameter && argument.Type != SqlNodeType.Null)
            throw new InvalidOperationException("Invalid stored procedure argument.");
          hasLiterals |= argument.Type == SqlNodeType.Constant || argument.Type == SqlNodeType.Null;
        }
      }

      SqlStoredProcedure target = procedure;
      if (hasLiterals)
      {
        boundCommand = CommandFactory.Create(procedure) ?? new SimpleDataCommand();
        target = new SqlStoredProcedure();
        target.Name = procedure.Name;
        target.Arguments = new List<SqlNode>(procedure.Arguments.Count);
        for (int i = 0; i < argumentCount; i++)
        {
          SqlNode argument = procedure.Arguments[i];
          // Existing parameter references are cloned and kept in their positions.
          if (argument.Type == SqlNodeType.Parameter)
            target.Arguments.Add((SqlNode)argument.Clone());
          else
          {
            // The "N" format gives 32 hex digits without hyphens, so every generated name is
            // unique.
            string parameterName = "_" + Guid.NewGuid().ToString("N");
            SqlConstant constant = argument as SqlConstant;
            // A NULL literal gets a null value. Its type comes from the declared argument type at
            // the same position.
            boundCommand.AddParameter(parameterName, argumentTypes[i], constant != null ? constant.Value : null);
            target.Arguments.Add(new SqlParameter(parameterName, DataTypeMapper.FromDbType(argumentTypes[i])));
          }
        }
      }

      innerCommand = CreateInnerCommand(target);
    }
  }
}
