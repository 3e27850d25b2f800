/*
 * A DataTable that keeps the base constructors and adds a settable WaitStats property, so that
 * another DataTable can be passed around together with this one.
 */
using System.Data;

namespace Devart.SytaTor.SqlServer.Profiler
{
    internal class ProfilerDataTable : DataTable
    {
        public ProfilerDataTable()
        {
        }

        public ProfilerDataTable(string tableName)
            : base(tableName)
        {
        }

        public ProfilerDataTable(string tableName, string tableNamespace)
            : base(tableName, tableNamespace)
        {
        }

        public DataTable WaitStats { get; set; }
    }
}
