/*
 * Event data pairing a source object with a DevExpress grid column and an integer position, all
 * set in the constructor and kept in public mutable fields.
 */
namespace GridColumnEvents {
    using Devart.SytaTor.Interfaces;
    using DevExpress.XtraGrid.Columns;
    using System;

    internal class ColumnEventArgs : System.EventArgs {
        public object Source;
        public DevExpress.XtraGrid.Columns.GridColumn Column;
        public int Position;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ColumnEventArgs(object source, DevExpress.XtraGrid.Columns.GridColumn column, int position) {
            this.Source = source;
            this.Column = column;
            this.Position = position;
        }
    }
}
