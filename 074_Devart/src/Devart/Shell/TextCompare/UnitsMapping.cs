/*
 * Tells which compare unit lies left or right of another in a TextCompareControl. It works from
 * the layout manager's Left, Center, Bottom and Right unit indexes. Neighbor lookup scans those
 * four slots in that fixed order and skips None, so this order defines next and previous. When the
 * layout has a bottom unit, left and right are resolved relative to it, and other units may have
 * no neighbor. The layout is re-read from the control on every call; only the control reference is
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
    public class UnitsMapping
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UnitsMapping(TextCompareControl compareControl)
        {
            this.compareControl = compareControl;
        }

        /// <summary>
        /// Without a bottom unit, firstToTheRight is true when second directly follows first in
        /// scan order, and secondToTheRight is the opposite. With a bottom unit, one of the two
        /// must be the bottom unit or the call throws. Both flags are then set alike: true when the
        /// other unit is the right unit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetDirection(CompareUnit firstUnit, CompareUnit secondUnit, out bool firstToTheRight, out bool secondToTheRight)
        {
            if (LayoutManager.LayoutInfo.BottomUnitIndex == UnitIndex.None)
            {
                firstToTheRight = (GetNextUnit(firstUnit) == secondUnit);
                secondToTheRight = !firstToTheRight;
                return;
            }

            CompareUnit bottomUnit = compareControl.UnitsContainer[LayoutManager.LayoutInfo.BottomUnitIndex];
            CompareUnit rightUnit = compareControl.UnitsContainer[LayoutManager.LayoutInfo.RightUnitIndex];
            if (firstUnit == bottomUnit)
            {
                secondToTheRight = (rightUnit == secondUnit);
            }
            else if (secondUnit == bottomUnit)
            {
                secondToTheRight = (rightUnit == firstUnit);
            }
            else
                throw new InvalidOperationException("Bottom unit must be first or second!");
            // In the bottom-unit case both outputs always hold the same value.
            firstToTheRight = secondToTheRight;
        }

        /// <summary>
        /// Without a bottom unit, returns the previous unit in scan order. With one, e.g. Left=A,
        /// Center=None, Bottom=B, Right=C, scan order is A, B, C. GetLeftUnit(B) is A,
        /// GetLeftUnit(A) is B, and C gets null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CompareUnit GetLeftUnit(CompareUnit unit)
        {
            if (LayoutManager.LayoutInfo.BottomUnitIndex == UnitIndex.None)
                return GetPreviousUnit(unit);
            CompareUnit bottomUnit = compareControl.UnitsContainer[LayoutManager.LayoutInfo.BottomUnitIndex];
            if (unit == bottomUnit)
                return GetPreviousUnit(unit);
            CompareUnit leftUnit = compareControl.UnitsContainer[LayoutManager.LayoutInfo.LeftUnitIndex];
            if (unit == leftUnit)
                return GetNextUnit(unit);
            return null;
        }

        /// <summary>
        /// Mirror of GetLeftUnit: with Left=A, Bottom=B, Right=C, GetRightUnit(B) is C,
        /// GetRightUnit(C) is B, and A gets null; without a bottom unit it is simply the next unit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CompareUnit GetRightUnit(CompareUnit unit)
        {
            if (LayoutManager.LayoutInfo.BottomUnitIndex == UnitIndex.None)
                return GetNextUnit(unit);
            CompareUnit bottomUnit = compareControl.UnitsContainer[LayoutManager.LayoutInfo.BottomUnitIndex];
            if (unit == bottomUnit)
                return GetNextUnit(unit);
            CompareUnit rightUnit = compareControl.UnitsContainer[LayoutManager.LayoutInfo.RightUnitIndex];
            if (unit == rightUnit)
                return GetPreviousUnit(unit);
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CompareUnit GetDestinationUnit(CompareUnit emitterUnit, bool toTheRight)
        {
            if (toTheRight)
                return GetRightUnit(emitterUnit);
            return GetLeftUnit(emitterUnit);
        }

        /// <summary>
        /// Maps the unit to its index, steps forward in scan order and maps back. For the last unit
        /// the container is indexed with None.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CompareUnit GetNextUnit(CompareUnit unit)
        {
            UnitIndex index = compareControl.UnitsContainer.GetUnitIndex(unit);
            UnitIndex nextIndex = GetNextUnitIndex(index);
            return compareControl.UnitsContainer[nextIndex];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CompareUnit GetPreviousUnit(CompareUnit unit)
        {
            UnitIndex index = compareControl.UnitsContainer.GetUnitIndex(unit);
            UnitIndex previousIndex = GetPreviousUnitIndex(index);
            return compareControl.UnitsContainer[previousIndex];
        }

        /// <summary>
        /// With slots [First, None, None, Second], a current value of None gives First, First gives
        /// Second, and Second gives None. An index not present in any slot also gives None.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UnitIndex GetNextUnitIndex(UnitIndex currentUnitIndex)
        {
            IList<UnitIndex> unitIndexes = GetSearchUnitIndexes();
            UnitIndex result = UnitIndex.None;

            // Starting from None makes the first non-None slot the answer.
            bool nextFound = currentUnitIndex == UnitIndex.None;

            for (int tempIndex = 0; tempIndex < unitIndexes.Count; tempIndex++)
            {
                if (unitIndexes[tempIndex] != UnitIndex.None)
                {
                    if (nextFound)
                    {
                        result = unitIndexes[tempIndex];
                        break;
                    }
                    if (unitIndexes[tempIndex] == currentUnitIndex)
                        nextFound = true;
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CompareUnit GetUnitByOrdinaryIndex(UnitIndex unitIndex)
        {
            return compareControl.UnitsContainer[GetUnitIndexByOrdinaryIndex(unitIndex)];
        }

        /// <summary>
        /// Treats unitIndex as an ordinal position among visible slots rather than a slot value.
        /// First gives the first visible index and Second the next one. Any other value except None
        /// and Fourth gives the visible index after the second; None returns None and Fourth
        /// throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UnitIndex GetUnitIndexByOrdinaryIndex(UnitIndex unitIndex)
        {
            if (unitIndex == UnitIndex.Fourth)
                throw new ArgumentException("unitIndex");

            if (unitIndex == UnitIndex.None)
                return UnitIndex.None;

            UnitIndex firstUnitIndex = FirstVisibleUnitIndex;
            if (unitIndex == UnitIndex.First)
                return firstUnitIndex;

            UnitIndex secondUnitIndex = GetNextUnitIndex(firstUnitIndex);
            if (unitIndex == UnitIndex.Second)
                return secondUnitIndex;

            return GetNextUnitIndex(secondUnitIndex);
        }

        /// <summary>
        /// Same scan as GetNextUnitIndex run from the Right slot backwards, e.g. slots [First,
        /// None, None, Second] give Second for None, First for Second and None for First.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UnitIndex GetPreviousUnitIndex(UnitIndex currentUnitIndex)
        {
            IList<UnitIndex> unitIndexes = GetSearchUnitIndexes();
            UnitIndex result = UnitIndex.None;

            bool previousFound = currentUnitIndex == UnitIndex.None;

            for (int tempIndex = unitIndexes.Count - 1; tempIndex >= 0; tempIndex--)
            {
                if (unitIndexes[tempIndex] != UnitIndex.None)
                {
                    if (previousFound)
                    {
                        result = unitIndexes[tempIndex];
                        break;
                    }
                    if (unitIndexes[tempIndex] == currentUnitIndex)
                        previousFound = true;
                }
            }
            return result;
        }

        /// <summary>
        /// The first non-None slot in Left, Center, Bottom, Right order, or None when all are
        /// empty.
        /// </summary>
        public UnitIndex FirstVisibleUnitIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetNextUnitIndex(UnitIndex.None);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsNextUnitToUnit(CompareUnit first, CompareUnit second)
        {
            // True only when second is exactly the unit after first in scan order.
            return (second == GetNextUnit(first));
        }

        private TextCompareControl.CompareLayoutManager LayoutManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return compareControl.LayoutManager;
            }
        }

        /// <summary>
        /// Builds a new list on each call, so lookups always see the current layout. The element
        /// order here is the scan order used by every neighbor lookup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<UnitIndex> GetSearchUnitIndexes()
        {
            var unitIndexes = new List<UnitIndex>
            {
                this.LayoutManager.LayoutInfo.LeftUnitIndex,
                this.LayoutManager.LayoutInfo.CenterUnitIndex,
                this.LayoutManager.LayoutInfo.BottomUnitIndex,
                this.LayoutManager.LayoutInfo.RightUnitIndex
            };

            return unitIndexes;
        }

        /// <summary>
        /// The control whose layout manager and unit container are read on every lookup.
        /// </summary>
        private readonly TextCompareControl compareControl;
    }
}
