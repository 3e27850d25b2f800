/*
 * Orders columns by ascending VisibleIndex and places columns with index -1 after every visible
 * column.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using DevExpress.XtraGrid;
using DevExpress.XtraEditors;
using Devart.Shell.Controls;
using App.Sorting;

namespace App.Sorting
{
    /// <summary>
    /// Compares columns by VisibleIndex property.
    /// </summary>
    internal class ColumnVisibleIndexComparer : IComparer<ColumnInfo>
    {
        #region IComparer<ColumnInfo> Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(ColumnInfo c, ColumnInfo e)
        {
            if (c == e || c.VisibleIndex == e.VisibleIndex) 
                return 0;

            // For example, indices 3 and -1 give -1, while -1 and 3 give 1; two -1 values already
            // returned 0 above.
            if (e.VisibleIndex == -1 || (c.VisibleIndex != -1 && c.VisibleIndex < e.VisibleIndex))
                return -1;

            return 1;
        }
        #endregion
    }


}
