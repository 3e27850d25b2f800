/*
 * Translates between compare units and their positions in the current layout. Callers use it to
 * step to the next or previous visible unit and to work out which way a merge goes. Every lookup
 * rebuilds the unit order from the owning control's layout manager, so it follows layout changes
 * without caching. When the layout has a fourth unit, direction is defined relative to that bottom
 * unit and the third, top unit instead of by neighbor order.
 */
using System;
using System.Collections.Generic;

namespace Devart.Shell.TextCompare {
    public class UnitsMapping {
        private readonly TextCompareControl compareControl;
        public UnitsMapping(TextCompareControl compareControl) {
            this.compareControl = compareControl;
        }

        public UnitIndex FirstVisibleUnitIndex {
            get { return GetNextUnitIndex(UnitIndex.None); }
        }

        private TextCompareControl.LayoutController LayoutManager {
            get { return compareControl.LayoutManager; }
        }

        /// <summary>
        /// The fourth unit is placed before the third, so the stepping order is first, second,
        /// fourth, third. Unused slots are None and are skipped by the walks below.
        /// </summary>
        private IList<UnitIndex> UnitIndexesSequence {
            get {

                return new List<UnitIndex> {
                    LayoutManager.GetLayoutInfo().GetFirstUnit(),
                    LayoutManager.GetLayoutInfo().GetSecondUnit(),
                    LayoutManager.GetLayoutInfo().GetFourthUnit(),
                    LayoutManager.GetLayoutInfo().GetThirdUnit()
                };
            }
        }

        /// <summary>
        /// Without a fourth unit, first is to the right exactly when second is its next unit, and
        /// second gets the opposite flag. With a fourth unit, one of the two units must be the
        /// bottom unit or an InvalidOperationException is thrown. Both flags are then true only
        /// when the other unit is the top unit.
        /// </summary>
        public void GetDirection(CompareUnit firstUnit, CompareUnit secondUnit, out bool firstToTheRight, out bool secondToTheRight) {
            if (LayoutManager.GetLayoutInfo().GetFourthUnit() == UnitIndex.None) {
                firstToTheRight = GetNextUnit(firstUnit) == secondUnit;
                secondToTheRight = !firstToTheRight;
            }
            else {
                CompareUnit bottomUnit = compareControl.UnitsContainer[LayoutManager.GetLayoutInfo().GetFourthUnit()];
                CompareUnit topUnit = compareControl.UnitsContainer[LayoutManager.GetLayoutInfo().GetThirdUnit()];
                if (firstUnit == bottomUnit) {
                    secondToTheRight = topUnit == secondUnit;
                }
                else {
                    if (secondUnit != bottomUnit) {
                        throw new InvalidOperationException("Bottom unit must be first or second!");
                    }
                    secondToTheRight = topUnit == firstUnit;
                }
                firstToTheRight = secondToTheRight;
            }
        }

        /// <summary>
        /// Without a fourth unit, the destination is the next or previous unit. With one, a bottom
        /// emitter goes to the top unit when pointing right and to the first unit otherwise. Any
        /// other emitter goes to the bottom unit, but only if it is the top unit pointing right or
        /// a non-top unit pointing left; otherwise it throws.
        /// </summary>
        public void GetDirection(CompareUnit emitterUnit, bool emitterToTheRight, out CompareUnit destinationUnit) {
            if (LayoutManager.GetLayoutInfo().GetFourthUnit() == UnitIndex.None) {
                destinationUnit = emitterToTheRight ? GetNextUnit(emitterUnit) : GetPreviousUnit(emitterUnit);
            }
            else {
                CompareUnit bottomUnit = compareControl.UnitsContainer[LayoutManager.GetLayoutInfo().GetFourthUnit()];
                CompareUnit topUnit = compareControl.UnitsContainer[LayoutManager.GetLayoutInfo().GetThirdUnit()];
                CompareUnit middleUnit = compareControl.UnitsContainer[LayoutManager.GetLayoutInfo().GetFirstUnit()];
                if (bottomUnit == emitterUnit) {
                    destinationUnit = emitterToTheRight ? topUnit : middleUnit;
                } else if (emitterToTheRight == (topUnit == emitterUnit)) { // merge direction
                    destinationUnit = bottomUnit;
                } else {
                    throw new InvalidOperationException("The direction must coincide with emitter unit");
                }
            }
        }

        /// <summary>
        /// With None as input it returns the first non-None entry. Otherwise it returns the
        /// non-None entry after currentUnitIndex, or None when that index is the last one or
        /// absent. Example: with the order [A, B, None, C], the next of B is C and the next of C is
        /// None.
        /// </summary>
        public UnitIndex GetNextUnitIndex(UnitIndex currentUnitIndex) {
            var units = UnitIndexesSequence;
            var result = UnitIndex.None;

            var nextUnitIsNeeded = currentUnitIndex == UnitIndex.None;

            for (var i = 0; i < units.Count; i++) {
                if (units[i] == UnitIndex.None) {
                    continue;
                }
                if (nextUnitIsNeeded) {
                    result = units[i];
                    break;
                }
                if (units[i] == currentUnitIndex) {
                    nextUnitIsNeeded = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Mirrors GetNextUnitIndex backwards: None gives the last non-None entry, and the first
        /// entry gives None.
        /// </summary>
        public UnitIndex GetPreviousUnitIndex(UnitIndex currentUnitIndex) {
            var units = UnitIndexesSequence;
            var result = UnitIndex.None;

            var nextUnitIsNeeded = currentUnitIndex == UnitIndex.None;
            for (var i = units.Count - 1; i >= 0; i--) {
                if (units[i] == UnitIndex.None) {
                    continue;
                }
                if (nextUnitIsNeeded) {
                    result = units[i];
                    break;
                }
                
                if(units[i] == currentUnitIndex) {
                    nextUnitIsNeeded = true;
                }
            }
            return result;
        }

        public CompareUnit GetNextUnit(CompareUnit unit) {
            //unit index
            UnitIndex currentUnitIndex = compareControl.UnitsContainer.GetUnitIndex(unit);
            UnitIndex nextUnitIndex = GetNextUnitIndex(currentUnitIndex);
            return compareControl.UnitsContainer[nextUnitIndex];
        }

        public CompareUnit GetPreviousUnit(CompareUnit unit) {
            //unit index
            UnitIndex currentUnitIndex = compareControl.UnitsContainer.GetUnitIndex(unit);
            UnitIndex nextUnitIndex = GetPreviousUnitIndex(currentUnitIndex);
            return compareControl.UnitsContainer[nextUnitIndex];
        }

        public CompareUnit GetUnitByOrdinaryIndex(UnitIndex unitIndex) {
            return compareControl.UnitsContainer[GetUnitIndexByOrdinaryIndex(unitIndex)];
        }

        /// <summary>
        /// Turns an ordinal position (First, Second or Third) into the index of that visible unit
        /// by stepping from the first visible unit. Fourth is rejected with ArgumentException, and
        /// None maps to None. Example: with the order [None, B, None, C], First gives B, Second
        /// gives C and Third gives None.
        /// </summary>
        public UnitIndex GetUnitIndexByOrdinaryIndex(UnitIndex unitIndex) {
            if (unitIndex == UnitIndex.Fourth) {
                throw new ArgumentException("unitIndex");
            }
            if (unitIndex == UnitIndex.None) {
                return UnitIndex.None;
            }
            UnitIndex fIndex = FirstVisibleUnitIndex;
            if (unitIndex == UnitIndex.First) {
                return fIndex;

            }
            UnitIndex sIndex = GetNextUnitIndex(fIndex);
            if (unitIndex == UnitIndex.Second) {
                return sIndex;
            }
            return GetNextUnitIndex(sIndex);
        }

        /// <summary>
        /// True only when second is the unit reached by stepping forward from first, so the
        /// argument order matters.
        /// </summary>
        public bool IsNextUnitToUnit(CompareUnit first, CompareUnit second) {
            return second == GetNextUnit(first);
        }
    }
}
