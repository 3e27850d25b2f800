/*
 * Checks a stored-procedure call against the parameter types a derived class reports for it, then
 * builds the inner command that runs it. Literal and NULL arguments are moved into generated
 * parameters held by this reader, so the inner command sees only parameters. Execute calls
 * BindValues on that collection with the caller's collection before running.
 */
using System.Collections.Generic;
using System.Data;
using Devart.Data.Expressions;

namespace Devart.Data
{
	internal abstract class StoredProcedureReader<TCommand> : ProviderReaderBase<TCommand> where TCommand : IDataCommand
	{
		internal StoredProcedureReader(TCommand command, SqlStoredProcedure procedure) : base(command, null)
		{
			this.Initialize(procedure);
		}

		public override IDataRecordReader Execute(IParameterCollection parameters, CommandBehavior behavior)
		{
			if (this.parameters != null && parameters != null)
				this.parameters.BindValues(parameters);
			return this.innerCommand.Execute(this.parameters ?? parameters, behavior);
		}

		/// <summary>
		/// The finally lets the base clear its references even if disposing the inner command
		/// throws.
		/// </summary>
		protected override void Dispose2(bool disposing)
		{
			try
			{
				if (disposing && this.innerCommand != null)
					this.innerCommand.Dispose();
			}
			finally
			{
				base.Dispose2(disposing);
			}
		}

		protected abstract List<DbType> GetParameterTypes(string procedureName);
		protected abstract IDataCommand CreateInnerRequest(SqlStoredProcedure procedure);
		private void Initialize(SqlStoredProcedure procedure)
		{
			List<DbType> types = this.GetParameterTypes(procedure.Name);
			if (types == null)
				throw new System.InvalidOperationException(string.Format("Unknown stored procedure '{0}'.", procedure.Name));
			// Checks run in order: unknown name, then argument count against the reported types,
			// then argument kinds. Each failure throws InvalidOperationException.
			int count = procedure.Arguments == null ? 0 : procedure.Arguments.Count;
			if (count != types.Count)
				throw new System.InvalidOperationException(string.Format("Stored procedure '{0}' does not take {1} arguments.", procedure.Name, count));
			bool hasLiterals = false;
			if (count > 0)
			{
				foreach (SqlNode argument in procedure.Arguments)
				{
					if (argument.Type != SqlNodeType.Constant && argument.Type != SqlNodeType.Parameter && argument.Type != SqlNodeType.Null)
						throw new System.InvalidOperationException("Invalid stored procedure argument.");
					hasLiterals |= argument.Type == SqlNodeType.Constant || argument.Type == SqlNodeType.Null;
				}
			}
			SqlStoredProcedure target = procedure;
			if (hasLiterals)
			{
				// The parameters already in the call are collected first. For a call P(5, @x) with
				// types Int32 and String, the target becomes P(_ plus 32 hex digits, a clone of
				// @x), and the collection gains that generated name typed Int32 with value 5.
				this.parameters = ParameterCollector.Collect(procedure) ?? new ParameterCollection();
				target = new SqlStoredProcedure();
				target.Name = procedure.Name;
				target.Arguments = new List<SqlNode>(procedure.Arguments.Count);
				for (int i = 0; i < count; i++)
				{
					SqlNode argument = procedure.Arguments[i];
					if (argument.Type == SqlNodeType.Parameter)
						target.Arguments.Add(argument.Clone() as SqlNode);
					else
					{
						string name = "_" + System.Guid.NewGuid().ToString("N");
						this.parameters.AddParameter(name, types[i], argument is SqlConstant ? (argument as SqlConstant).Value : null);
						SqlParameter parameter = new SqlParameter(name, SqlTypeMapper.ToSqlDataType(types[i]));
						target.Arguments.Add(parameter);
					}
				}
			}
			this.innerCommand = this.CreateInnerRequest(target);
		}

		private IParameterCollection parameters;
		private IDataCommand innerCommand;
		/// <summary>
		/// Returning this empty list instead of null lets a procedure with no arguments pass the
		/// checks.
		/// </summary>
		protected static readonly List<DbType> EmptyDbTypes = new List<DbType>();
	}
}
