using System;
using Devart.Shell.Compare;
using Devart.Shell.Utils;

namespace Devart.SytaTor.TextComparer
{
    /// <summary>
    /// Gives methods and properties to manage layout of compared units.
    /// </summary>
    public class CompareLayoutManager
    {
        /// <summary>
        /// Owning compare control; its units container, splitter and draw manager are driven by
        /// every layout update.
        /// </summary>
        private readonly TextCompareControl compareControl;
        private LayoutInfo layoutInfo;
        private bool isUseForthUnit;
        private bool horizontalLayout;

        public CompareLayoutManager(TextCompareControl compareControl)
        {
            this.compareControl = compareControl;
        }

        /// <summary>
        /// It is invoked when the layout is changing: comparison units are replacing, horizontal/vertical layout is used. Not raised when units are inserting or removing.
        /// </summary>
        public event EventHandler LayoutChanging;

        /// <summary>
        /// It is invoked (after visual initialisation) when the layout is changed: comparison units are replaced, horizontal/vertical layout is used. Not raised when units are inserting or removing.
        /// </summary>
        public event EventHandler LayoutChanged;
        
        #region
        /// <summary>
        /// Specifies layout of comparison units in text compare window.
        /// </summary>
        /// <remarks>
        /// To achieve a MS Excel-like layout, use HorizontalLayout = true and LayoutInfo.BottomUnitIndex = UnitIndex.None.
        /// </remarks>
        public LayoutInfo LayoutInfo
        {
            get { return layoutInfo; }
            set
            {
                // Events and the rebuild run only on a real change, so assigning an equal layout
                // is a no-op.
                if (layoutInfo != value)
                {
                    // Changing is raised before the new value is stored, so handlers still see the
                    // old layout.
                    OnLayoutChanging();
                    layoutInfo = value;
                    UpdateLayout();
                    OnLayoutChanged();
                }
            }
        }

        /// <summary>
        /// Comparison units are located side by side, instead of on top of each other. UnitIndex.Bottom property in Layout never will be used.
        /// </summary>
        public bool HorizontalLayout
        {
            get
            {
                return horizontalLayout;
            }
            set
            {
                // With a bottom unit set, horizontal mode cannot apply, so the flag is only stored
                // and no rebuild or events happen; it takes effect once the bottom unit is cleared
                // and the layout is updated.
                if (LayoutInfo.BottomUnitIndex != UnitIndex.None)
                {
                    horizontalLayout = value;
                    return;
                }

                if (value != horizontalLayout)
                {
                    OnLayoutChanging();
                    horizontalLayout = value;
                    UpdateLayout();
                    OnLayoutChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether to use fourth unit.
        /// </summary>
        /// <remarks>
        /// When you use fourth unit, LayoutInfo is recalculated to show fourth unit instead of second.
        /// </remarks>
        public bool IsUseForthUnit
        {
            get { return isUseForthUnit; }
            set
            {
                if (isUseForthUnit != value)
                {
                    OnLayoutChanging();
                    // The slot that held the unit in use (fourth or second) is pointed at the
                    // other one before the flag flips, because ReplaceUnit reads the current flag
                    // through the arguments.
                    ReplaceUnit((IsUseForthUnit) ? UnitIndex.Fourth : UnitIndex.Second, (value) ? UnitIndex.Fourth : UnitIndex.Second);
                    isUseForthUnit = value;
                    UpdateLayout();
                    OnLayoutChanged();
                }
            }
        }

        private void ReplaceUnit(UnitIndex dest, UnitIndex source)
        {
            // If the unit being replaced was never created, the layout slots are left as they are.
            if (compareControl.UnitsContainer[dest] == null)
                return;

            // Only the first matching slot is rewritten; a unit index is expected in at most one
            // slot.
            if (LayoutInfo.LeftUnitIndex == dest)
                layoutInfo.LeftUnitIndex = source;
            else if (LayoutInfo.RightUnitIndex == dest)
                layoutInfo.RightUnitIndex = source;
            else if (LayoutInfo.CenterUnitIndex == dest)
                layoutInfo.CenterUnitIndex = source;
            else if (LayoutInfo.BottomUnitIndex == dest)
                layoutInfo.BottomUnitIndex = source;
        }

        private void UpdateLayout()
        {
            MultiSplitContainer splitter = compareControl.BoundsController;
            // Splitter, control and draw manager updates are opened here and closed in reverse
            // order in the finally block, so painting stays suspended even if placement throws.
            splitter.BeginSplitUpdate();
            compareControl.BeginUpdate();
            compareControl.DrawManager.BeginUpdate(true);

            try
            {
                // The horizontal flag counts only when there is no bottom unit, matching the rule
                // in the HorizontalLayout setter.
                bool horizontalLayout = HorizontalLayout && LayoutInfo.BottomUnitIndex == UnitIndex.None;

                UnitIndex leftIndex, centerIndex, rightIndex, topIndex, bottomIndex;
                if (horizontalLayout)
                {
                    // In horizontal mode the left and right units move to the top and bottom
                    // panels and only the center unit stays in the middle row.
                    leftIndex = UnitIndex.None;
                    centerIndex = LayoutInfo.CenterUnitIndex;
                    rightIndex = UnitIndex.None;
                    topIndex = LayoutInfo.LeftUnitIndex;
                    bottomIndex = LayoutInfo.RightUnitIndex;
                }
                else
                {
                    leftIndex = LayoutInfo.LeftUnitIndex;
                    centerIndex = LayoutInfo.CenterUnitIndex;
                    rightIndex = LayoutInfo.RightUnitIndex;
                    topIndex = UnitIndex.None;
                    bottomIndex = LayoutInfo.BottomUnitIndex;
                }
                
                // Starts with every existing unit; each placed unit is removed, and whatever is
                // left is detached from its panel below.
                System.Collections.Generic.List<CompareUnit> notUsedUnits = new System.Collections.Generic.List<CompareUnit>(compareControl.UnitsContainer);

                // The left unit shows its navigate map on the left only in side-by-side mode.
                DefineHostPanel(notUsedUnits, splitter.LeftPanel, leftIndex, true, !horizontalLayout);
                DefineHostPanel(notUsedUnits, splitter.RightPanel, rightIndex, true, false);
                // The center map is shown only when a side panel is empty, and is placed on the
                // left only when the center is the leftmost pane side by side.
                DefineHostPanel(notUsedUnits, splitter.CenterPanel, centerIndex, rightIndex == UnitIndex.None || leftIndex == UnitIndex.None,
                    !horizontalLayout && leftIndex == UnitIndex.None);
                DefineHostPanel(notUsedUnits, splitter.TopPanel, topIndex, true, false);
                DefineHostPanel(notUsedUnits, splitter.BottomPanel, bottomIndex, true, false);

                for (int i = 0; i < notUsedUnits.Count; i++)
                {
                    CompareUnit unit = notUsedUnits[i];
                    unit.HostPanel = null;
                }
                // The middle row is hidden when no left, center or right unit is assigned, e.g. a
                // horizontal layout without a center unit.
                splitter.MiddleHostPanel.Visible = leftIndex != UnitIndex.None || centerIndex != UnitIndex.None || rightIndex != UnitIndex.None;
                // Splitter is 40 when only the middle row is used, 20 once top or bottom panels
                // are in use.
                splitter.SplitterWidth = (topIndex == UnitIndex.None && bottomIndex == UnitIndex.None) ? 40 : 20;
            }
            finally
            {
                compareControl.DrawManager.EndUpdate();
                compareControl.EndUpdate();
                splitter.EndSplitUpdate();
            }
        }
        #endregion

        #region DefineHostPanel
        private void DefineHostPanel(System.Collections.Generic.List<CompareUnit> notUsedUnits, HostPanel panel, UnitIndex unitIndex, bool isNavigateMapVisible, bool isNavigateMapInLeft)
        {
            // Panels with no unit are hidden; a missing unit for a used index is created on
            // demand.
            panel.Visible = (unitIndex != UnitIndex.None);
            if (unitIndex != UnitIndex.None)
            {
                CompareUnit unit = compareControl.UnitsContainer[unitIndex];
                if (unit == null)
                    unit = compareControl.CreateUnit(unitIndex, panel);
                unit.HostPanel = panel;

                unit.IsNavigateMapVisible = isNavigateMapVisible;
                unit.IsNavigateMapInLeft = isNavigateMapInLeft;
                unit.IsVerticalScrollBarInLeft = isNavigateMapInLeft;

                // Marks the unit as placed so UpdateLayout does not clear its host panel
                // afterwards.
                notUsedUnits.Remove(unit);
            }
        }
        #endregion
        #region OnChange
        private void OnLayoutChanging()
        {
            if (LayoutChanging != null)
                LayoutChanging(this, EventArgs.Empty);
        }

        private void OnLayoutChanged()
        {
            if (LayoutChanged != null)
                LayoutChanged(this, EventArgs.Empty);
        }
        #endregion
    }
}
