/*
 * Swaps the compare units shown in two panes of the layout: left with right, left with center, or
 * right with center. Each subclass only fixes the swap type. Execute reads the current LayoutInfo
 * from the layout manager, rewrites slot indexes through the matching swap method and assigns the
 * result back. The center slot falls back to the bottom slot when no center unit is shown.
 */
using System;
using Devart.IoC;

namespace Devart.SytaTor.TextComparer
{
  public abstract class SwapAction : IAction
  {
    private readonly TextCompareControl compareControl;
    private readonly SwapTypeEnum type;

    protected enum SwapTypeEnum { LeftRight, LeftCenter, RightCenter };

    protected SwapAction(TextCompareControl compareControl, SwapTypeEnum type)
    {
      this.compareControl = compareControl;
      this.type = type;
    }

    private LayoutInfo layoutInfo
    {
      get { return compareControl.LayoutManager.LayoutInfo; }
    }

    #region Private methods

    /// <summary>
    /// Example: Left=First and Right=Third give Left=Third and Right=First. When one side is empty,
    /// the present side is swapped with the center, or with the bottom when there is no center; if
    /// neither is present, r is unchanged.
    /// </summary>
    private void SwapLeftRightUnits(ref LayoutInfo r)
    {
      if (layoutInfo.LeftUnitIndex != UnitIndex.None && layoutInfo.RightUnitIndex != UnitIndex.None)
      {
        r.LeftUnitIndex = layoutInfo.RightUnitIndex;
        r.RightUnitIndex = layoutInfo.LeftUnitIndex;
      }
      else if (layoutInfo.LeftUnitIndex != UnitIndex.None && (layoutInfo.CenterUnitIndex != UnitIndex.None || layoutInfo.BottomUnitIndex != UnitIndex.None))
        SwapLeftCenterUnits(ref r);
      else if (layoutInfo.RightUnitIndex != UnitIndex.None && (layoutInfo.CenterUnitIndex != UnitIndex.None || layoutInfo.BottomUnitIndex != UnitIndex.None))
        SwapRightCenterUnits(ref r);
    }

    /// <summary>
    /// The center is preferred over the bottom; when both are empty, r is unchanged.
    /// </summary>
    private void SwapLeftCenterUnits(ref LayoutInfo r)
    {
      if (layoutInfo.CenterUnitIndex != UnitIndex.None)
      {
        r.LeftUnitIndex = layoutInfo.CenterUnitIndex;
        r.CenterUnitIndex = layoutInfo.LeftUnitIndex;
      }
      else if (layoutInfo.BottomUnitIndex != UnitIndex.None)
      {
        r.LeftUnitIndex = layoutInfo.BottomUnitIndex;
        r.BottomUnitIndex = layoutInfo.LeftUnitIndex;
      }
    }

    private void SwapRightCenterUnits(ref LayoutInfo r)
    {
      if (layoutInfo.CenterUnitIndex != UnitIndex.None)
      {
        r.CenterUnitIndex = layoutInfo.RightUnitIndex;
        r.RightUnitIndex = layoutInfo.CenterUnitIndex;
      }
      else if (layoutInfo.BottomUnitIndex != UnitIndex.None)
      {
        r.BottomUnitIndex = layoutInfo.RightUnitIndex;
        r.RightUnitIndex = layoutInfo.BottomUnitIndex;
      }
    }

    #endregion

    #region IAction Members

    public bool Enabled
    {
      get
      {
        switch (type)
        {
        case SwapTypeEnum.LeftRight:
          return true;
        case SwapTypeEnum.LeftCenter:
          // LeftCenter and RightCenter need exactly three visible units, the named side filled,
          // and a center or bottom unit. LeftRight is always enabled because its swap falls back
          // or changes nothing.
          return compareControl.UnitsContainer.VisibleCount == 3 && layoutInfo.LeftUnitIndex != UnitIndex.None 
            && (layoutInfo.CenterUnitIndex != UnitIndex.None || layoutInfo.BottomUnitIndex != UnitIndex.None);
        case SwapTypeEnum.RightCenter:
          return compareControl.UnitsContainer.VisibleCount == 3 && layoutInfo.RightUnitIndex != UnitIndex.None 
            && (layoutInfo.CenterUnitIndex != UnitIndex.None || layoutInfo.BottomUnitIndex != UnitIndex.None);
        default:
          return false;
        }
      }
    }

    public string Description
    {
      get { return "Swap Action"; }
    }

    public bool Execute(params object[] args)
    {
      // Reads come from the current layout and writes go to r, which is handed back in one
      // assignment.
      LayoutInfo r = layoutInfo;
      switch (type)
      {
      case SwapTypeEnum.LeftRight:
        SwapLeftRightUnits(ref r);
        break;
      case SwapTypeEnum.LeftCenter:
        SwapLeftCenterUnits(ref r);
        break;
      case SwapTypeEnum.RightCenter:
        SwapRightCenterUnits(ref r);
        break;
      }
      // Assigned even when no slot changed; Execute does not check Enabled and always returns
      // true.
      compareControl.LayoutManager.LayoutInfo = r;

      return true;
    }

    #endregion
  }

  public class SwapLeftCenterAction : SwapAction
  {
    public SwapLeftCenterAction(TextCompareControl compareControl)
      : base(compareControl, SwapTypeEnum.LeftCenter)
    {
    }
  }

  public class SwapLeftRightAction : SwapAction
  {
    public SwapLeftRightAction(TextCompareControl compareControl)
      : base(compareControl, SwapTypeEnum.LeftRight)
    {
    }
  }

  public class SwapRightCenterAction : SwapAction
  {
    public SwapRightCenterAction(TextCompareControl compareControl)
      : base(compareControl, SwapTypeEnum.RightCenter)
    {
    }
  }
}
