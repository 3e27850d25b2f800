/*
 * Wraps one parsed SQL node as an executable command. The constructor calls the abstract factories
 * in a fixed order: it takes the parameter map from the node (or an empty RowBuffer), then
 * CreateInput, then CreateParameters from that input, then CreateResult with the map. Execute
 * either returns schema only or copies caller values into the shared map before CreateCommand
 * runs. WrapReader feeds rows through a cursor that starts from the map's values.
 */
namespace Devart.Data
{
	internal abstract class SqlNodeCommand<T0, T1, T2> : QueryContextBase<T0> where T0 : IConnection where T2 : Devart.Data.Expressions.SqlNode
	{

		/// <summary>
		/// The overrides run during base construction, before a subclass constructor body, so they
		/// cannot rely on fields the subclass sets itself.
		/// </summary>
		public SqlNodeCommand(T0 connection, T2 sqlNode) : base(connection, null)
		{
			node = sqlNode;
			parameterMap = SqlScopeFactory.GetParameterMap(sqlNode) ?? new RowBuffer();
			this.Input = this.CreateInput(sqlNode);
			this.Parameters = this.CreateParameters(this.Input, sqlNode);
			this.Result = this.CreateResult(sqlNode, this.parameterMap);
		}

		protected abstract DeleteCommand CreateInput(T2 sqlNode);

		protected abstract ColumnCollection CreateParameters(DeleteCommand input, T2 sqlNode);

		protected abstract T1 CreateResult(T2 sqlNode, IParameterMap parameters);

		protected abstract DataRecordBase CreateCommand(IParameterMap parameters);

		public DeleteCommand Input
		{
			get
			{
				return this.input;
			}
			private set
			{
				this.input = value;
			}
		}

		public ColumnCollection Parameters
		{
			get
			{
				return this.columns;
			}
			private set
			{
				this.columns = value;
			}
		}

		public T1 Result
		{
			get
			{
				return this.result;
			}
			private set
			{
				this.result = value;
			}
		}

		public sealed override DataRecordBase Execute(IParameterMap parameters, CommandFlags flags)
		{
			// Schema-only requests return the parameter columns without calling CreateCommand.
			if (flags == CommandFlags.SchemaOnly)
			{
				return new ExecutionResult(0, this.Parameters);
			}
			if (parameters != null)
			{
				// Values are copied into the same map that CreateResult received, so the result
				// object sees them.
				this.parameterMap.Assign(parameters);
			}
			return this.CreateCommand(this.parameterMap);
		}

		public sealed override DataRecordBase WrapReader(IRowReader reader)
		{
			return this.CreateWrapper(new SqlNodeCommand<T0, T1, T2>.PreloadedCursor(reader, this.parameterMap));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.parameterMap = null;
				this.Input = null;
				this.Result = default(T1);
			}
		}

		protected virtual DataRecordBase CreateWrapper(IRowReader reader)
		{
			return base.WrapReader(reader);
		}

		private IParameterMap parameterMap;
		protected T2 node;
		private DeleteCommand input;
		private ColumnCollection columns;
		private T1 result;

		/// <summary>
		/// Starts with a copy of the parameter names, types and values, then takes each row's
		/// values as the reader advances.
		/// </summary>
		private sealed class PreloadedCursor : RowBuffer, IRowReader, IParameterMap, System.Collections.Generic.IEnumerable<RowItem>, System.Collections.IEnumerable
		{
			private IRowReader reader;

			public PreloadedCursor(IRowReader reader, IParameterMap parameters)
			{
				this.reader = reader;
				foreach (RowItem current in parameters)
				{
					this.AddItem(current.GetName(), current.GetDbType(), current.GetValue());
				}
			}

			public bool MoveNext()
			{
				if (this.reader.MoveNext())
				{
					this.Assign(this.reader);
					return true;
				}
				return false;
			}
		}
	}
}
