/*
 * Holds a statement's property table with its statement id and query hash, unchanged after
 * construction; a null table is rejected.
 */
using System;
using System.Data;

namespace Devart.SytaTor.SqlServer.Profiler
{
	internal class StmtData
	{
		public StmtData(DataTable propertyTable, int statementId, string queryHash)
		{
			if (propertyTable == null)
			{
				throw new ArgumentNullException("propertyTable");
			}
			this.PropertyTable = propertyTable;

			this.StatementId = statementId;
			this.QueryHash = queryHash;
		}

		public DataTable PropertyTable
		{
			get;
			private set;
		}

		public int StatementId
		{
			get;
			private set;
		}

		public string QueryHash
		{
			get;
			private set;
		}
	}
}
