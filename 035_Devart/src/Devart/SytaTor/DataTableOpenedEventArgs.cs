/*
 * Event data for an opened table: it carries the table, fixed at construction, and a
 * FetchingHandled flag that starts false and that a handler may set.
 */
using System;
using Devart.SytaTor.Data;

namespace Devart.SytaTor
{
	public class DataTableOpenedEventArgs : EventArgs
	{
		private IDbDataTable table;
		bool fetchingHandled;
		public DataTableOpenedEventArgs(IDbDataTable table)
		{
			this.table = table;
		}
		public IDbDataTable Table
		{
			get { return table; }
		}
		public bool FetchingHandled
		{
			get { return fetchingHandled; }
			set { fetchingHandled = value; }
		}
	}
}
