/*
 * Orders PositionedItem objects by ascending GetPosition for non-generic sorts, with equal
 * positions comparing as 0. Any other argument becomes null in the cast and makes the comparison
 * throw.
 */
using System.Collections.Generic;

namespace RP {
    internal sealed class SortCommands : System.Collections.IComparer {
        #region IComparer Members

        public int Compare(object x, object y) {
            PositionedItem first = x as PositionedItem;
            PositionedItem second = y as PositionedItem;

            if (first.GetPosition() < second.GetPosition())
                return -1;
            else if (first.GetPosition() > second.GetPosition())
                return 1;
            else
                return 0;
        }

        #endregion
    }
}
