/*
 * Applies a view mode given by four show flags for the left, center, right and bottom panes of a
 * text compare control. Execute validates the flags, may let the static ViewModeChanger handler
 * cancel the change, and then builds a new LayoutInfo from the current one. GetLayoutInfo moves
 * the center unit to the bottom pane or back again, and SetUnitIndex clears hidden panes and fills
 * newly shown ones through FindFreeIndex. The result is assigned to the layout manager, and
 * Latched compares the flags with which panes are currently filled.
 */
using Devart.IoC;
using Devart.Shell.Interfaces;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Devart.Shell.TextCompare
{
    public class ViewModeAction : ILatchedAction, IAction
    {
        /// <summary>
        /// Shared by every instance. It is invoked only for three side-by-side panes or for any
        /// mode with a bottom pane, and a handler that sets Cancel makes Execute return false with
        /// the layout unchanged.
        /// </summary>
        public static EventHandler<CancelEventArgs> ViewModeChanger;
        private readonly TextCompareControl _textCompareControl;
        private readonly bool _isShowLeftUnit;
        private readonly bool _isShowCenterUnit;
        private readonly bool _isShowRightUnit;
        private readonly bool _isShowBottomUnit;
        /// <summary>
        /// Scratch layout kept in a field because FindFreeIndex reads it to skip indices that are
        /// already taken.
        /// </summary>
        private TextCompareControl.LayoutInfo _newLayoutInfo;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ViewModeAction(TextCompareControl compareControl, bool isShowLeftUnit, bool isShowCenterUnit, bool isShowRightUnit, bool isShowBottomUnit)
        {
            this._textCompareControl = compareControl;
            this._isShowLeftUnit = isShowLeftUnit;
            this._isShowCenterUnit = isShowCenterUnit;
            this._isShowRightUnit = isShowRightUnit;
            this._isShowBottomUnit = isShowBottomUnit;
        }

        private TextCompareControl.LayoutInfo LayoutInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._textCompareControl.LayoutManager.LayoutInfo;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Execute(params object[] args)
        {
            // Center and bottom can't both be shown, because GetLayoutInfo moves a single unit
            // between those two panes.
            if (this._isShowCenterUnit && this._isShowBottomUnit)
                throw new InvalidOperationException("isShowCenterUnit && isShowBottomUnit");
            // The single | joins the two 0/1 values, so the handler runs for left+center+right or
            // for any mode that shows bottom.
            if (((this._isShowLeftUnit && this._isShowRightUnit && this._isShowCenterUnit ? 1 : 0) | (this._isShowBottomUnit ? 1 : 0)) != 0 && ViewModeAction.ViewModeChanger != null)
            {
                CancelEventArgs e = new CancelEventArgs();
                ViewModeAction.ViewModeChanger(this, e);
                if (e.Cancel)
                    return false;
            }
            // The flag is true only when switching into a bottom mode from a layout with no bottom
            // pane. Example: Left=First, Center=Second, Right=Third, Bottom=None with
            // LeftRightBottom first gives Bottom=Second; the lines below then clear Center.
            this._newLayoutInfo = this.GetLayoutInfo(this.LayoutInfo.BottomUnitIndex == UnitIndex.None && this._isShowBottomUnit);
            // Slots are set in this order, and _newLayoutInfo already holds every slot's index, so
            // FindFreeIndex skips units still kept in any pane and units just given to earlier
            // panes.
            this._newLayoutInfo.LeftUnitIndex = this.SetUnitIndex(this._isShowLeftUnit, this._newLayoutInfo.LeftUnitIndex);
            this._newLayoutInfo.CenterUnitIndex = this.SetUnitIndex(this._isShowCenterUnit, this._newLayoutInfo.CenterUnitIndex);
            this._newLayoutInfo.RightUnitIndex = this.SetUnitIndex(this._isShowRightUnit, this._newLayoutInfo.RightUnitIndex);
            this._newLayoutInfo.BottomUnitIndex = this.SetUnitIndex(this._isShowBottomUnit, this._newLayoutInfo.BottomUnitIndex);
            this._textCompareControl.LayoutManager.LayoutInfo = this._newLayoutInfo;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TextCompareControl.LayoutInfo GetLayoutInfo(bool isShowBottomUnit)
        {
            TextCompareControl.LayoutInfo layoutInfo = this.LayoutInfo;
            // With the flag false and no center unit, the bottom unit is copied to center;
            // SetUnitIndex later clears bottom when the mode hides it.
            if (isShowBottomUnit)
            {
                if (this.LayoutInfo.BottomUnitIndex == UnitIndex.None)
                    layoutInfo.BottomUnitIndex = this.LayoutInfo.CenterUnitIndex;
            }
            else if (this.LayoutInfo.CenterUnitIndex == UnitIndex.None)
                layoutInfo.CenterUnitIndex = this.LayoutInfo.BottomUnitIndex;
            return layoutInfo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private UnitIndex SetUnitIndex(bool value, UnitIndex unitIndex)
        {
            // A shown pane keeps its unit, and only an empty one asks FindFreeIndex. If that
            // returns None, the pane stays empty and Latched is false.
            UnitIndex unitIndex1 = unitIndex;
            if (value)
            {
                if (unitIndex1 == UnitIndex.None)
                    unitIndex1 = this.FindFreeIndex();
            }
            else
                unitIndex1 = UnitIndex.None;
            return unitIndex1;
        }

        /// <summary>
        /// Tries First, then Third, then Forth or Second depending on IsUseForthUnit. A unit counts
        /// as free if it is missing or not visible and not already assigned in the new layout.
        /// Returns None when all three are taken.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private UnitIndex FindFreeIndex()
        {
            foreach (UnitIndex unitIndex in new UnitIndex[3]
            {
        UnitIndex.First,
        UnitIndex.Third,
        this._textCompareControl.LayoutManager.IsUseForthUnit ? UnitIndex.Fourth : UnitIndex.Second
            })
            {
                if (unitIndex == this._newLayoutInfo.LeftUnitIndex || unitIndex == this._newLayoutInfo.CenterUnitIndex || unitIndex == this._newLayoutInfo.RightUnitIndex || unitIndex == this._newLayoutInfo.BottomUnitIndex)
                    continue;
                CompareUnit unit = this._textCompareControl.UnitsContainer[unitIndex];
                if (unit == null || !this._textCompareControl.UnitsContainer.IsVisibleUnit(unit))
                    return unitIndex;
            }
            return UnitIndex.None;
        }

        public bool Enabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return true;
            }
        }

        public bool Latched
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Example: LeftRight is latched for Left=First, Right=Third with Center and Bottom
                // None, but not once Bottom is set.
                if (this._isShowLeftUnit == (this.LayoutInfo.LeftUnitIndex != UnitIndex.None) && this._isShowCenterUnit == (this.LayoutInfo.CenterUnitIndex != UnitIndex.None) && (this._isShowRightUnit == (this.LayoutInfo.RightUnitIndex != UnitIndex.None) && this._isShowBottomUnit == (this.LayoutInfo.BottomUnitIndex != UnitIndex.None)))
                    return true;
                return false;
            }
        }

        public string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "View Mode Action";
            }
        }
    }
}
