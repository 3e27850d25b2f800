/*
 * View mode actions, each fixing which of the four slots (left, center, right, bottom) should hold
 * a unit. Latched is true when the occupied slots of the current layout match the four flags
 * exactly. Execute starts from the current layout and builds pendingLayout. It clears the slots
 * that should be hidden and fills the wanted empty slots, in left, center, right, bottom order,
 * with units not yet placed. It then hands the result to the layout manager.
 */
using Devart.IoC;
using System;
using System.ComponentModel;

namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// View mode showing the center and right units, with left and bottom hidden.
  /// </summary>
  public class CenterRightViewModeAction : ViewModeAction
  {
    public CenterRightViewModeAction(TextCompareControl compareControl)
      : base(compareControl, false, true, true, false)
    {
    }
  }

  public class ViewModeAction : ILatchedAction
  {
    readonly TextCompareControl compareControl;
    readonly bool isShowLeftUnit;
    readonly bool isShowCenterUnit;
    readonly bool isShowRightUnit;
    readonly bool isShowBottomUnit;
    /// <summary>
    /// Assigned in Execute and read by GetFirstUnsetUnit, so that helper only gives meaningful
    /// results after Execute has set this field.
    /// </summary>
    TextCompareControl.LayoutInfo pendingLayout;

    /// <summary>
    /// Static and public, so it is shared by all instances. When set, it is consulted before a
    /// three-pane or bottom-showing mode is applied, and a handler that sets Cancel stops Execute,
    /// which then returns false.
    /// </summary>
    public static EventHandler<CancelEventArgs> ViewModeChanger;

    public ViewModeAction(TextCompareControl compareControl, bool isShowLeftUnit, bool isShowCenterUnit, bool isShowRightUnit, bool isShowBottomUnit)
    {
      this.compareControl = compareControl;
      this.isShowLeftUnit = isShowLeftUnit;
      this.isShowCenterUnit = isShowCenterUnit;
      this.isShowRightUnit = isShowRightUnit;
      this.isShowBottomUnit = isShowBottomUnit;
    }

    private TextCompareControl.LayoutInfo LayoutInfo
    {
      get { return compareControl.LayoutManager.GetLayoutInfo(); }
    }

    /// <summary>
    /// Copies a unit into the slot about to be used rather than moving it. The source slot is
    /// cleared later by GetNextOrUndefined when its flag is false. Example: going from
    /// left/center/right with center = B to left/right/bottom puts B in the bottom slot, then
    /// hiding center clears it, so B moves down.
    /// </summary>
    private TextCompareControl.LayoutInfo GetInitialLayout(bool bottomUnit)
    {
      TextCompareControl.LayoutInfo result = LayoutInfo;

      if (bottomUnit)
      {
        if (LayoutInfo.GetFourthUnit() == UnitIndex.None)
        {
          result.SetFourthUnit(LayoutInfo.GetSecondUnit());
        }
      }
      else
      {
        if (LayoutInfo.GetSecondUnit() == UnitIndex.None)
        {
          result.SetSecondUnit(LayoutInfo.GetFourthUnit());
        }
      }

      return result;
    }

    /// <summary>
    /// A hidden slot becomes None. A shown slot keeps its unit, and an empty shown slot takes the
    /// first unplaced unit, which may itself be None.
    /// </summary>
    private UnitIndex GetNextOrUndefined(bool needShow, UnitIndex fieldToSet)
    {
      UnitIndex result = fieldToSet;

      if (needShow)
      {
        if (result == UnitIndex.None)
        {
          result = this.GetFirstUnsetUnit();
        }
      }
      else
      {
        result = UnitIndex.None;
      }

      return result;
    }

    /// <summary>
    /// Candidates are tried in the order First, Third, then BottomCompare or Bottom depending on
    /// CompareMode. Units already placed in pendingLayout are skipped. The first unit that is
    /// missing from the container or not visible is returned.
    /// </summary>
    private UnitIndex GetFirstUnsetUnit()
    {
      foreach (UnitIndex unit in new[] { UnitIndex.First, UnitIndex.Third, compareControl.LayoutManager.CompareMode ? UnitIndex.BottomCompare : UnitIndex.Bottom })
      {
        if (unit == pendingLayout.GetFirstUnit() || unit == pendingLayout.GetSecondUnit() || unit == pendingLayout.GetThirdUnit() || unit == pendingLayout.GetFourthUnit())
        {
          continue;
        }

        var compareUnit = compareControl.UnitsContainer[unit];
        if (compareUnit == null || !compareControl.UnitsContainer.IsVisibleUnit(compareUnit))
        {
          return unit;
        }
      }

      return UnitIndex.None;
    }

    #region ILatchedCommand Members

    public bool Enabled
    {
      get { return true; }
    }

    public bool Latched
    {
      get
      {
        if (isShowLeftUnit == (LayoutInfo.GetFirstUnit() != UnitIndex.None))
        {
          if (isShowCenterUnit == (LayoutInfo.GetSecondUnit() != UnitIndex.None))
          {
            if (isShowRightUnit == (LayoutInfo.GetThirdUnit() != UnitIndex.None))
            {
              return isShowBottomUnit == (LayoutInfo.GetFourthUnit() != UnitIndex.None);
            }
          }
        }

        return false;
      }
    }

    public string Description
    {
      get { return "View Mode Action"; }
    }

    public bool Execute(params object[] args)
    {
      // Center and bottom cannot both be requested; such a flag set throws before any layout
      // change.
      if (isShowCenterUnit && isShowBottomUnit)
      {
        throw new InvalidOperationException("isShowCenterUnit && isShowBottomUnit");
      }

      // Because && binds tighter than ||, the prompt runs when left, center and right are all
      // shown, or when bottom is shown.
      if (isShowLeftUnit && isShowRightUnit && isShowCenterUnit || isShowBottomUnit)
      {
        if (ViewModeChanger != null)
        {
          var e = new CancelEventArgs();
          ViewModeChanger.Invoke(this, e);
          if (e.Cancel)
            return false;
        }
      }

      // Bottom seeding from center applies only when bottom is wanted and currently empty;
      // otherwise an empty center is seeded from bottom.
      pendingLayout = GetInitialLayout(LayoutInfo.GetFourthUnit() == UnitIndex.None && isShowBottomUnit);
      // Slots are filled in order, so each GetFirstUnsetUnit call excludes the units just assigned
      // to earlier slots.
      pendingLayout.SetFirstUnit(GetNextOrUndefined(this.isShowLeftUnit, pendingLayout.GetFirstUnit()));
      pendingLayout.SetSecondUnit(GetNextOrUndefined(this.isShowCenterUnit, pendingLayout.GetSecondUnit()));
      pendingLayout.SetThirdUnit(GetNextOrUndefined(isShowRightUnit, pendingLayout.GetThirdUnit()));
      pendingLayout.SetFourthUnit(GetNextOrUndefined(isShowBottomUnit, pendingLayout.GetFourthUnit()));

      compareControl.LayoutManager.SetLayoutInfo(pendingLayout);

      return true;
    }

    #endregion
  }
}
