/*
 * Switches the compare view between pane arrangements and toggles horizontal layout. Each
 * ViewModeAction subclass fixes which of the left, center, right and bottom panes should show.
 * Execute may ask a static hook for permission, then moves the center unit to or from the bottom
 * slot. It keeps units in requested slots and fills empty requested slots with a hidden unit. It
 * clears unrequested slots and assigns the new LayoutInfo. Latched is true when the current slot
 * occupancy matches the requested panes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Devart.IoC;

namespace Devart.SytaTor.TextComparer
{
  public class ViewModeAction : ILatchedAction
  {
    /// <summary>
    /// Static hook shared by all instances: before switching to the full left-center-right layout
    /// or any bottom layout, Execute invokes it, and returns false without changes when a
    /// subscriber sets Cancel.
    /// </summary>
    public static EventHandler<CancelEventArgs> ViewModeChanger;

    private readonly TextCompareControl compareControl;
    private readonly bool isShowLeftUnit;
    private readonly bool isShowCenterUnit;
    private readonly bool isShowRightUnit;
    private readonly bool isShowBottomUnit;

    /// <summary>
    /// Flags list the requested panes as left, center, right, bottom; for example, LeftRightBottom
    /// passes true, false, true, true.
    /// </summary>
    public ViewModeAction(TextCompareControl compareControl, bool isShowLeftUnit, bool isShowCenterUnit, bool isShowRightUnit,
      bool isShowBottomUnit)
    {
      this.compareControl = compareControl;
      this.isShowLeftUnit = isShowLeftUnit;
      this.isShowCenterUnit = isShowCenterUnit;
      this.isShowRightUnit = isShowRightUnit;
      this.isShowBottomUnit = isShowBottomUnit;
    }

    private LayoutInfo layoutInfo
    {
      get { return compareControl.LayoutManager.LayoutInfo; }
    }

    #region Private methods

    /// <summary>
    /// c is true only when a bottom pane is requested and none exists yet; the center's unit is
    /// then copied to the bottom so it moves down instead of disappearing. When no bottom is
    /// requested and the center is empty, the bottom unit moves up into the center.
    /// </summary>
    private LayoutInfo ProcessBottomUnit(bool c)
    {
      LayoutInfo r = layoutInfo;
      if (c && layoutInfo.BottomUnitIndex == UnitIndex.None)
      {
        r.BottomUnitIndex = layoutInfo.CenterUnitIndex;
      }
      else if (!c && layoutInfo.CenterUnitIndex == UnitIndex.None)
      {
        r.CenterUnitIndex = layoutInfo.BottomUnitIndex;
      }
      return r;
    }

    /// <summary>
    /// A requested slot keeps its unit or, when empty, gets a hidden one; an unrequested slot
    /// becomes None.
    /// </summary>
    private UnitIndex FindInvisibleUnitIndex(bool found, UnitIndex value)
    {
      UnitIndex r = value;
      if (found)
      {
        if (r == UnitIndex.None)
          r = FindInvisibleUnitIndex();
      }
      else
        r = UnitIndex.None;
      return r;
    }

    private UnitIndex FindInvisibleUnitIndex()
    {
      // Candidates are tried in the order First, Third, then Fourth or Second as IsUseForthUnit
      // decides; the first with no unit or a hidden one is returned, and None when all are
      // visible.
      List<UnitIndex> units = new List<UnitIndex>(new[] { UnitIndex.First, UnitIndex.Third, compareControl.LayoutManager.IsUseForthUnit ? UnitIndex.Fourth : UnitIndex.Second });
      foreach (UnitIndex item in units)
      {
        CompareUnit unit = compareControl.UnitsContainer[item];
        if (unit == null || !compareControl.UnitsContainer.IsVisibleUnit(unit))
          return item;
      }
      return UnitIndex.None;
    }
    #endregion

    #region IAction Members

    public bool Enabled
    {
      get { return true; }
    }

    #endregion

    #region ILatchedAction Members

    public bool Latched
    {
      get
      {
        // Latched when each requested pane is occupied and each unrequested pane is empty.
        return isShowLeftUnit == (layoutInfo.LeftUnitIndex != UnitIndex.None) &&
          isShowCenterUnit == (layoutInfo.CenterUnitIndex != UnitIndex.None) &&
          isShowRightUnit == (layoutInfo.RightUnitIndex != UnitIndex.None) &&
          isShowBottomUnit == (layoutInfo.BottomUnitIndex != UnitIndex.None);
      }
    }

    #endregion

    #region IAction Members

    public string Description
    {
      get { return "View Mode Action"; }
    }

    public bool Execute(params object[] args)
    {
      // Showing the center and bottom panes together is rejected with an exception.
      if (isShowCenterUnit && isShowBottomUnit)
      {
        throw new InvalidOperationException("isShowCenterUnit && isShowBottomUnit");
      }
      if ((isShowLeftUnit && isShowRightUnit && isShowCenterUnit) || isShowBottomUnit)
      {
        if (ViewModeChanger != null)
        {
          CancelEventArgs e = new CancelEventArgs();
          ViewModeChanger.Invoke(this, e);
          if (e.Cancel)
            return false;
        }
      }
      // Example for LeftRightBottom from Left=First, Center=Second, Right=Third: the hook runs,
      // ProcessBottomUnit copies Second to the bottom, Left and Right keep First and Third, and
      // Center becomes None.
      LayoutInfo r = ProcessBottomUnit(layoutInfo.BottomUnitIndex == UnitIndex.None && isShowBottomUnit);
      r.LeftUnitIndex = FindInvisibleUnitIndex(isShowLeftUnit, r.LeftUnitIndex);
      r.CenterUnitIndex = FindInvisibleUnitIndex(isShowCenterUnit, r.CenterUnitIndex);
      r.RightUnitIndex = FindInvisibleUnitIndex(isShowRightUnit, r.RightUnitIndex);
      r.BottomUnitIndex = FindInvisibleUnitIndex(isShowBottomUnit, r.BottomUnitIndex);
      compareControl.LayoutManager.LayoutInfo = r;

      return true;
    }

    #endregion
  }

  public class CenterRightViewModeAction : ViewModeAction
  {
    public CenterRightViewModeAction(TextCompareControl compareControl)
      : base(compareControl, false, true, true, false)
    {
    }
  }

  public class HorizontalLayoutAction : ILatchedAction
  {
    private readonly TextCompareControl compareControl;

    public HorizontalLayoutAction(TextCompareControl compareControl)
    {
      this.compareControl = compareControl;
    }
    #region ILatchedAction Members

    public bool Enabled
    {
      get { return true; }
    }
    #endregion

    #region IAction Members

    public string Description
    {
      get { return "Horizontal Layout"; }
    }

    public bool Execute(params object[] args)
    {
      // Flips the layout manager's HorizontalLayout flag; Latched reads the same flag.
      compareControl.LayoutManager.HorizontalLayout = !compareControl.LayoutManager.HorizontalLayout;
      return true;
    }

    #endregion

    #region ILatchedAction Members

    public bool Latched
    {
      get { return compareControl.LayoutManager.HorizontalLayout; }
    }

    #endregion
  }

  public class LeftCenterRightViewModeAction : ViewModeAction
  {
    public LeftCenterRightViewModeAction(TextCompareControl compareControl)
      : base(compareControl, true, true, true, false)
    {
    }
  }

  public class LeftCenterViewModeAction : ViewModeAction
  {
    public LeftCenterViewModeAction(TextCompareControl compareControl)
      : base(compareControl, true, true, false, false)
    {
    }
  }

  public class LeftRightBottomViewModeAction : ViewModeAction
  {
    public LeftRightBottomViewModeAction(TextCompareControl compareControl)
      : base(compareControl, true, false, true, true)
    {
    }
  }

  public class LeftRightViewModeAction : ViewModeAction
  {
    public LeftRightViewModeAction(TextCompareControl compareControl)
      : base(compareControl, true, false, true, false)
    {
    }
  }
}
