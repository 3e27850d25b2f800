using System;

namespace Devart.SytaTor.QueryBuilder
{
    /// <summary>The operator a double-click chose in the operators grid (the cell's value).</summary>
    public class OperatorClickedEventArgs : EventArgs
    {
        public OperatorClickedEventArgs(object dataRow)
        {
            DataRow = dataRow;
        }

        public object DataRow { get; private set; }
    }
}
