/*
 * Holds one database's row state for detaching: the options the user sets, the execution status
 * and error text, and the number of open connections. Only DropConnections raises an event, and
 * only when its value changes, so the presenter can work out the row's status again. The other
 * properties change without notice, so the view has to be refreshed to show them.
 */
using System;

namespace Devart.SytaTor.SqlServer.DetachDatabase
{
    internal class DetachDatabaseInfo
    {
        private bool dropConnections;

        public string Name { get; set; }

        public bool DropConnections
        {
            get { return dropConnections; }
            set
            {
                if (value != dropConnections)
                {
                    dropConnections = value;
                    if (DropConnectionsChanged != null)
                        DropConnectionsChanged(this, EventArgs.Empty);
                }
            }
        }

        public bool UpdateStatistics { get; set; }

        public OperationStatus Status { get; set; }

        public string ErrorMessage { get; set; }

        public int OpenedConnectionsCount { get; set; }

        public event EventHandler DropConnectionsChanged;
    }
}
