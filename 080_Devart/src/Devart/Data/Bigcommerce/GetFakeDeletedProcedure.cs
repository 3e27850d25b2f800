/*
 * Implements the getfakedeleted stored procedure for Bigcommerce. The outer class declares its
 * argument list, a single string, and builds an executor. The executor checks the name again and
 * reads the table name from the first argument. It then returns an empty result shaped as that
 * table's primary key column.
 */
namespace Devart.Data.Bigcommerce
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using Devart.Data;
	using Devart.Data.Expressions;

	internal sealed class GetFakeDeletedProcedure : StoredProcedureExecutor<IBigcommerceConnection>
	{
		private const string FetchFakeDeleted = "getfakedeleted";

        public GetFakeDeletedProcedure(IBigcommerceConnection connection, SqlStoredProcedure procedure) : base(connection, procedure) { }

        /// <summary>
        /// Name matching ignores case, and any name other than getfakedeleted yields null instead
        /// of an argument list.
        /// </summary>
        protected override List<DbType> GetArgumentTypes(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case GetFakeDeletedProcedure.FetchFakeDeleted:
                    {
                        List<DbType> arguments = new List<DbType>();
                        arguments.Add(DbType.String);
                        return arguments;
                    }
                default:
                    return null;
            }
        }

        protected override IDataReaderCore BuildCommand(SqlStoredProcedure procedure)
        {
            return new GetFakeDeletedProcedure.GetFakeDeletedExecutor(this.GetConnection(), procedure);
        }

		private sealed class GetFakeDeletedExecutor : DbCommandBase
		{
			private string procedureName;

			private string[] argumentNames;

			private IBigcommerceConnection connection;

			internal GetFakeDeletedExecutor(IBigcommerceConnection connection, SqlStoredProcedure procedure)
			{
				this.connection = connection;
				this.procedureName = procedure.Name.ToLower();
				// Each argument must be an SqlParameter or the cast throws. Read later uses these
				// names to look up the argument values.
				this.argumentNames = Enumerable.ToArray(Enumerable.Select(procedure.Arguments, argument => ((SqlParameter)argument).Name));
				if (this.procedureName.ToLowerInvariant() != GetFakeDeletedProcedure.FetchFakeDeleted)
				{
					throw new NotSupportedException(string.Format("Stored procedure '{0}' clause is not supported.", this.procedureName));
				}

			}

			public override IDataRecordReader Read(IParameterCollection parameters, FetchMode mode)
			{
				string name = this.procedureName.ToLowerInvariant();
				if (name == GetFakeDeletedProcedure.FetchFakeDeleted)
				{
					string tableName = (string)parameters[this.argumentNames[0]].Value;
					ICollection<ColumnMetadata> fields = this.connection.Parameters.GetColumn(tableName).Fields;
					// Single requires exactly one primary key field in the named table and throws
					// otherwise.
					ColumnMetadata keyColumn = Enumerable.Single(fields, field => field.Primary);
					ColumnInfoCollection columns = new ColumnInfoCollection();
					columns.Add(new ColumnInfo(keyColumn));
					// The column set is sealed before the reader is built over it, and the empty
					// values array gives a result with zero rows.
					columns.Seal();
					Int32[] values = new int[0];
					return new ArrayDataReader<Int32>(columns, 0, values);
				}

				throw new InvalidOperationException(this.procedureName);
			}

			protected override void ReleaseResources(bool disposing)
			{
				// Drops the connection reference on dispose, so Read cannot run on this executor
				// afterwards.
				if (disposing)
					this.connection = null;
			}
		}
	}
}
