/*
 * Works out which compare unit sits next to which in the current layout. The layout's four slots
 * are read in the fixed order left, center, bottom, right, and empty slots are skipped, so next
 * and previous mean the following or preceding filled slot. Without a bottom slot the units form a
 * row whose left and right neighbours are previous and next. With a bottom slot, the bottom unit's
 * neighbours are previous and next, the left unit's left neighbour is the next slot, the right
 * unit's right neighbour is the previous slot, and any other request returns null.
 */
namespace Devart.SytaTor.TextComparer
{
    using System.Collections.Generic;

    public class UnitsMapping
    {
        public UnitsMapping( TextCompareControl compareControl )
        {
            this.compareControl = compareControl;
        }

        private CompareLayoutManager GetLayoutManager()
        {
            return compareControl.LayoutManager;
        }

        /// <summary>
        /// The first filled slot in layout order, or None when every slot is empty.
        /// </summary>
        public UnitIndex FirstVisibleUnitIndex
        {
            get
            {
                return GetNextUnitIndex( UnitIndex.None );
            }
        }

        /// <summary>
        /// Built afresh from LayoutInfo on each call, so it follows layout changes; the list order
        /// drives next and previous.
        /// </summary>
        private IList<UnitIndex> GetUnitIndexes()
        {
            return new List<UnitIndex>()
                       {
                           GetLayoutManager().LayoutInfo.LeftUnitIndex,
                           GetLayoutManager().LayoutInfo.CenterUnitIndex,
                           GetLayoutManager().LayoutInfo.BottomUnitIndex,
                           GetLayoutManager().LayoutInfo.RightUnitIndex
                       };
        }

        /// <summary>
        /// Tells whether each unit's partner lies to its right. Without a bottom slot the flags are
        /// opposite, firstToTheRight being true only when second is first's next unit. With a
        /// bottom slot one unit must be the bottom unit or InvalidOperationException is thrown, and
        /// both flags are true exactly when the other unit is the right-slot unit.
        /// </summary>
        public void GetDirection( CompareUnit firstUnit, CompareUnit secondUnit, out bool firstToTheRight, out bool secondToTheRight )
        {
            var layoutInfo = GetLayoutManager().LayoutInfo;
            if( layoutInfo.BottomUnitIndex == UnitIndex.None )
            {
                firstToTheRight = GetNextUnit( firstUnit ) == secondUnit;
                secondToTheRight = !firstToTheRight;
            }
            else
            {
                var bottomHostPanel = compareControl.UnitsContainer[GetLayoutManager().LayoutInfo.BottomUnitIndex];
                var rightHostPanel = compareControl.UnitsContainer[GetLayoutManager().LayoutInfo.RightUnitIndex];

                if( firstUnit == bottomHostPanel )
                    secondToTheRight = rightHostPanel == secondUnit;
                else if( secondUnit == bottomHostPanel )
                    secondToTheRight = rightHostPanel == firstUnit;
                else
                    throw new System.InvalidOperationException( "Bottom unit must be first or second!" );

                firstToTheRight = secondToTheRight;
            }
        }

        /// <summary>
        /// With a bottom slot, a unit that is neither the bottom nor the left unit gets null.
        /// </summary>
        public CompareUnit GetLeftUnit( CompareUnit unit )
        {
            var layoutInfo = GetLayoutManager().LayoutInfo;
            if( layoutInfo.BottomUnitIndex == UnitIndex.None )
                return GetPreviousUnit( unit );

            var bottomUnit = compareControl.UnitsContainer[GetLayoutManager().LayoutInfo.BottomUnitIndex];
            if( unit == bottomUnit )
                return GetPreviousUnit( unit );

            var leftUnit = compareControl.UnitsContainer[GetLayoutManager().LayoutInfo.LeftUnitIndex];
            if( unit == leftUnit )
                return GetNextUnit( unit );

            return null;
        }

        /// <summary>
        /// With a bottom slot, a unit that is neither the bottom nor the right unit gets null.
        /// </summary>
        public CompareUnit GetRightUnit( CompareUnit unit )
        {
            var layoutInfo = GetLayoutManager().LayoutInfo;
            if( layoutInfo.BottomUnitIndex == UnitIndex.None )
                return GetNextUnit( unit );

            var bottomUnit = compareControl.UnitsContainer[GetLayoutManager().LayoutInfo.BottomUnitIndex];
            if( unit == bottomUnit )
                return GetNextUnit( unit );

            var rightUnit = compareControl.UnitsContainer[GetLayoutManager().LayoutInfo.RightUnitIndex];
            if( unit == rightUnit )
                return GetPreviousUnit( unit );

            return null;
        }

        public CompareUnit GetDestinationUnit( CompareUnit emitterUnit, bool toTheRight )
        {
            if( !toTheRight )
                return GetLeftUnit( emitterUnit );

            return GetRightUnit( emitterUnit );
        }

        /// <summary>
        /// Returns the first filled slot after currentUnitIndex, the first filled slot for None,
        /// and None when the index is last or absent; for slots (A, None, None, B), A gives B and B
        /// gives None.
        /// </summary>
        public UnitIndex GetNextUnitIndex( UnitIndex currentUnitIndex )
        {
            var unitIndexes = GetUnitIndexes();

            var nextUnitIndex = UnitIndex.None;
            var getNext = currentUnitIndex == UnitIndex.None;
            for( int i = 0; i < unitIndexes.Count; i++ )
            {
                if( unitIndexes[i] != UnitIndex.None )
                {
                    if( getNext )
                    {
                        nextUnitIndex = unitIndexes[i];
                        break;
                    }
                    else if( unitIndexes[i] == currentUnitIndex )
                        getNext = true;
                }
            }
            return nextUnitIndex;
        }

        /// <summary>
        /// Same walk from the end, so nextUnitIndex here ends up holding the previous filled slot.
        /// </summary>
        public UnitIndex GetPreviousUnitIndex( UnitIndex currentUnitIndex )
        {
            var unitIndexes = GetUnitIndexes();

            var nextUnitIndex = UnitIndex.None;
            var getNext = currentUnitIndex == UnitIndex.None;
            for( int i = unitIndexes.Count - 1; i >= 0; i-- )
            {
                if( unitIndexes[i] != UnitIndex.None )
                {
                    if( getNext )
                    {
                        nextUnitIndex = unitIndexes[i];
                        break;
                    }
                    else if( unitIndexes[i] == currentUnitIndex )
                        getNext = true;
                }
            }
            return nextUnitIndex;
        }

        /// <summary>
        /// Gives null when the container holds no unit at the resulting index, since its indexer
        /// returns null for missing keys.
        /// </summary>
        public CompareUnit GetNextUnit( CompareUnit unit )
        {
            var currentUnitIndex = compareControl.UnitsContainer.GetUnitIndex( unit );
            var nextUnitIndex = GetNextUnitIndex( currentUnitIndex );
            return compareControl.UnitsContainer[nextUnitIndex];
        }

        public CompareUnit GetPreviousUnit( CompareUnit unit )
        {
            var currentUnitIndex = compareControl.UnitsContainer.GetUnitIndex( unit );
            var previousUnitIndex = GetPreviousUnitIndex( currentUnitIndex );
            return compareControl.UnitsContainer[previousUnitIndex];
        }

        public CompareUnit GetUnitByOrdinaryIndex( UnitIndex unitIndex )
        {
            return compareControl.UnitsContainer[GetUnitIndexByOrdinaryIndex( unitIndex )];
        }

        /// <summary>
        /// Maps First, Second or any other ordinal except Fourth to the first, second or third
        /// filled slot; Fourth throws ArgumentException and None stays None; for slots (A, None, C,
        /// D), Second maps to C.
        /// </summary>
        public UnitIndex GetUnitIndexByOrdinaryIndex( UnitIndex unitIndex )
        {
            if( unitIndex == UnitIndex.Fourth )
                throw new System.ArgumentException( "unitIndex" );

            if( unitIndex == UnitIndex.None )
                return UnitIndex.None;

            var firstVisibleUnitIndex = FirstVisibleUnitIndex;
            if( unitIndex == UnitIndex.First )
                return firstVisibleUnitIndex;

            var secondVisibleUnitIndex = GetNextUnitIndex( firstVisibleUnitIndex );
            if( unitIndex == UnitIndex.Second )
                return secondVisibleUnitIndex;

            return GetNextUnitIndex( secondVisibleUnitIndex );
        }

        /// <summary>
        /// True when second is the unit in the filled slot right after first's.
        /// </summary>
        public bool IsNextUnitToUnit( CompareUnit first, CompareUnit second )
        {
            return second == GetNextUnit( first );
        }

        private readonly TextCompareControl compareControl;
    }
}
