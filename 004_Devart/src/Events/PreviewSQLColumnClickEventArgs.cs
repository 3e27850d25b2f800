/*
 * Event data carrying a clicked item and its index, both set in the constructor and held in public
 * fields that handlers can read or overwrite.
 */
namespace Events {
    using Devart.SytaTor.Interfaces;
    using Devart.Diagram;
    using System;
    
    internal class PreviewSQLColumnClickEventArgs : System.EventArgs {
        public object Item;
        public int Index;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PreviewSQLColumnClickEventArgs(object item, int index) {
            this.Item = item;
            this.Index = index;
        }
    }
}
