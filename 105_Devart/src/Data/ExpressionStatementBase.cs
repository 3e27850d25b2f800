/*
 * Turns a parsed SQL node into an executable command. The constructor extracts the tree's
 * parameters, then asks the derived class for table info, column list and output, in that order,
 * each step using earlier results. Execute copies the caller's values into the extracted set
 * before building the query. CreateEnumerator wraps the cursor so each row's values are copied
 * into a private copy of that set.
 */
using System.Collections;
using System.Collections.Generic;
using Devart.Data.Expressions;

namespace Devart.Data
{
	internal abstract class ExpressionStatementBase<T0, T1, T2> : CommandContextBase<T0>
		where T0: DataConnection
		where T2: SqlNode
	{
		private IParameterSource nodeParameters;
		protected T2 sourceNode;
		private TableInfo table;
		private ColumnList statement;
		private T1 output;

		protected abstract TableInfo CreateTable(T2 node);

		protected abstract ColumnList CreateStatement(TableInfo tableInfo, T2 node);

		protected abstract T1 CreateOutput(T2 node, IParameterSource parameters);

		protected abstract ConnectionContext CreateQuery(IParameterSource parameters);

		/// <summary>
		/// Initialize parse engine
		/// </summary>
		/// <param name="driver"></param>
		/// <param name="stmt">parse tree</param>
		public ExpressionStatementBase(T0 driver, T2 stmt)
			: base(driver, null)
		{
			this.sourceNode = stmt;
			// An empty bag replaces a null extraction result, so Execute and ParameterCapture
			// always have a set to assign into or copy from.
			nodeParameters = ParameterExtractor.Extract((SqlNode)stmt) ?? new ParameterBag();
			this.Table = this.CreateTable(stmt);
			// CreateStatement receives Table, so Table must be assigned first.
			this.Statement = this.CreateStatement(this.Table, stmt);
			this.Output = this.CreateOutput(stmt, nodeParameters);
		}

		public TableInfo Table
		{
			get { return table; }
			private set { table = value; }
		}

		public ColumnList Statement
		{
			get { return statement; }
			private set { statement = value; }
		}

		public T1 Output
		{
			get { return output; }
			private set { output = value; }
		}

		public sealed override ConnectionContext Execute(IParameterSource parameters, CommandBehavior2 behavior)
		{
			// A schema-only request returns the column list with zero rows and leaves the stored
			// parameter values unchanged.
			if (behavior == CommandBehavior2.SchemaOnly)
				return new NoRowsResult(0, this.Statement);

			if (parameters != null)
				nodeParameters.Assign(parameters);

			return CreateQuery(nodeParameters);
		}

		public sealed override ConnectionContext CreateEnumerator(IParameterCursor cursor)
		{
			return WrapEnumerator(new ParameterCapture(cursor, nodeParameters));
		}

		/// <summary>
		/// Reset to release references
		/// </summary>
		protected override void ReleaseState(bool disposing)
		{
			if (disposing)
			{
				nodeParameters = null;
				this.Table = null;
				this.Output = default(T1);
			}
			base.ReleaseState(disposing);
		}

		protected virtual ConnectionContext WrapEnumerator(IParameterCursor cursor)
		{
			return base.CreateEnumerator(cursor);
		}

		private sealed class ParameterCapture : ParameterBag, IParameterCursor, IParameterSource, IEnumerable<IParameterItem>, IEnumerable
		{
			private IParameterCursor cursor;

			/// <summary>
			/// The capture starts with a copy of each extracted parameter's name, type and value.
			/// MoveNext then overwrites these values from the cursor, one row per call.
			/// </summary>
			public ParameterCapture(IParameterCursor cursor, IParameterSource source)
			{
				this.cursor = cursor;
				foreach (IParameterItem item in source)
					Add(item.Name, item.DbType, item.Value);
			}

			public bool MoveNext()
			{
				if (this.cursor.MoveNext())
				{
					Assign(this.cursor);
					return true;
				}
				return false;
			}
		}
	}
}
