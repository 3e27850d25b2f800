/*
 * Event data that hands the opened table to handlers, plus a FetchingHandled flag that starts
 * false; this class only stores the flag, so the code raising the event must read it back.
 */
using System;
using Devart.SytaTor.Data;

namespace Devart.SytaTor
{
    public class DataTableOpenedEventArgs: EventArgs
    {
        readonly IDbDataTable table;
        bool fetchingHandled;

        public DataTableOpenedEventArgs(IDbDataTable table)
        {
            this.table = table;
        }

        public IDbDataTable Table
        {
            get
            {
                return table;
            }
        }

        public bool FetchingHandled
        {
            get
            {
                return fetchingHandled;
            }
            set
            {
                fetchingHandled = value;
            }
        }
    }
}
