/*
 * Prepares a stored procedure call once, during construction, and then runs it through an inner
 * reader built by the subclass. Initialize checks the name and argument count against
 * GetArgumentTypes. It replaces each constant or null argument with a freshly named parameter and
 * puts that parameter's value in procedureParameters, so the inner command receives only
 * parameters. Read adds the caller's parameters to that collection when it exists; otherwise it
 * passes the caller's collection through. GetArgumentTypes and BuildCommand run before a subclass
 * constructor body.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.Data.Expressions;

namespace Devart.Data
{
  internal abstract class StoredProcedureExecutor<TCommand> : ProviderCommandBase<TCommand> where TCommand : IDataCommand
  {
    protected static readonly List<DbType> DefaultDbTypes = new List<DbType>();

    private IParameterCollection procedureParameters;
    private IDataReaderCore innerCommand;

    protected abstract List<DbType> GetArgumentTypes(string procedureName);

    protected abstract IDataReaderCore BuildCommand(SqlStoredProcedure procedure);

    internal StoredProcedureExecutor(TCommand command, SqlStoredProcedure procedure)
      : base(command, null)
    {
      Initialize(procedure);
    }

    public override IDataRecordReader Read(IParameterCollection parameters, FetchMode mode)
    {
      // procedureParameters is non-null only when Initialize rewrote literal arguments.
      if (procedureParameters != null && parameters != null)
        procedureParameters.AddRange(parameters);
      return innerCommand.Read(procedureParameters ?? parameters, mode);
    }

    protected override void ReleaseResources(bool disposing)
    {
      try
      {
        // The inner command is disposed only on the disposing path, and the base release runs even
        // if that Dispose throws.
        if (disposing && innerCommand != null)
          innerCommand.Dispose();
      }
      finally
      {
        base.ReleaseResources(disposing);
      }
    }

    private void Initialize(SqlStoredProcedure procedure)
    {
      List<DbType> argumentTypes = GetArgumentTypes(procedure.Name);
      if (argumentTypes == null)
        throw new InvalidOperationException(string.Format("Unknown stored procedure '{0}'.", procedure.Name));

      // A null argument list counts as zero, so it matches a procedure whose type list is empty.
      int argumentCount = procedure.Arguments == null ? 0 : procedure.Arguments.Count;
      if (argumentCount != argumentTypes.Count)
        throw new InvalidOperationException(string.Format("Stored procedure '{0}' does not take {1} arguments.", procedure.Name, argumentCount));

      bool hasLiterals = false;
      if (argumentCount > 0)
      {
        foreach (SqlNode argument in procedure.Arguments)
        {
          if (argument.Type != SqlNodeType.Constant && argument.Type != SqlNodeType.Parameter && argument.Type != SqlNodeType.Null)
            throw new InvalidOperationException("Invalid stored procedure argument.");
          // Example: arguments (Constant 5, Parameter @p) set hasLiterals to true; when every
          // argument is a parameter, the procedure is passed on unchanged.
          hasLiterals |= argument.Type == SqlNodeType.Constant || argument.Type == SqlNodeType.Null;
        }
      }

      SqlStoredProcedure target = procedure;
      if (hasLiterals)
      {
        procedureParameters = ParameterCollector.CollectParameters(procedure) ?? new ParameterCollection();
        target = new SqlStoredProcedure();
        target.Name = procedure.Name;
        target.Arguments = new List<SqlNode>(procedure.Arguments.Count);
        for (int i = 0; i < argumentCount; i++)
        {
          SqlNode argument = procedure.Arguments[i];
          if (argument.Type == SqlNodeType.Parameter)
          {
            target.Arguments.Add((SqlNode)argument.Clone());
          }
          else
          {
            // Each literal gets "_" followed by 32 hex digits as its name, and the DbType declared
            // at the same position. A constant supplies its value, and a null supplies null.
            // Parameter arguments are cloned rather than shared.
            string parameterName = "_" + Guid.NewGuid().ToString("N");
            procedureParameters.Add(parameterName, argumentTypes[i], argument is SqlConstant ? ((SqlConstant)argument).Value : null);
            target.Arguments.Add(new SqlParameter(parameterName, TypeMapper.ToSqlDataType(argumentTypes[i])));
          }
        }
      }

      innerCommand = BuildCommand(target);
    }
  }
}
