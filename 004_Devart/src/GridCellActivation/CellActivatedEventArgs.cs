/*
 * Carries the cell value, grid column and row handle of a grid cell that a user has activated,
 * passed to CellActivated handlers.
 */
using System;

namespace GridCellActivation
{
    internal class CellActivatedEventArgs : EventArgs
    {
        public object Value;
        public DevExpress.XtraGrid.Columns.GridColumn Column;
        public int RowHandle;

        public CellActivatedEventArgs(object value, DevExpress.XtraGrid.Columns.GridColumn column, int rowHandle)
        {
            Value = value;
            Column = column;
            RowHandle = rowHandle;
        }
    }
}
