/*
 * A DataTable with the standard constructors plus a WaitStats property that holds a second,
 * separately assigned table.
 */
using System.Data;

namespace Devart.SytaTor.SqlServer.Profiler
{
	internal class ProfilerDataTable : DataTable
	{
		public ProfilerDataTable() : base() { }
		public ProfilerDataTable(string tableName) : base(tableName) { }
		public ProfilerDataTable(string tableName, string tableNamespace) : base(tableName, tableNamespace) { }

		public DataTable WaitStats { get; set; }
	}
}
