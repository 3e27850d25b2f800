/*
 * Layout swap actions. Slots First, Second, Third and Fourth hold the left, center, right and
 * bottom units; ViewModeAction.Latched pairs them the same way. Execute fetches the current
 * layout, lets the swap helper write exchanged units into that copy by ref, and passes it to
 * SetLayoutInfo. Enabled decides per SwapPair whether a swap is offered. The subclasses only
 * choose the SwapPair.
 */
using System;
using Devart.IoC;


namespace Devart.Shell.TextCompare
{
  public class SwapRightCenterAction : SwapAction
  {
    public SwapRightCenterAction(TextCompareControl compareControl)
      : base(compareControl, SwapPair.RightCenter)
    {
    }
  }

  public abstract class SwapAction : IAction
  {
    readonly TextCompareControl compareControl;
    readonly SwapPair type;

    protected SwapAction(TextCompareControl compareControl, SwapPair type)
    {
      this.compareControl = compareControl;
      this.type = type;
    }

    /// <summary>
    /// Fetched anew from the layout manager on every access, so the helpers read slot values
    /// through this while writing into result.
    /// </summary>
    private TextCompareControl.LayoutInfo LayoutInfo
    {
      get { return compareControl.LayoutManager.GetLayoutInfo(); }
    }

    /// <summary>
    /// Left and right are exchanged when both are occupied. If only left is occupied, it swaps with
    /// center or bottom. If only right is occupied, it swaps with center or bottom. With neither
    /// occupied, or no partner found, nothing changes. Example: left = A, right empty, center = B
    /// gives left = B, center = A.
    /// </summary>
    private void SwapLeftRight(ref TextCompareControl.LayoutInfo result)
    {
      if (LayoutInfo.GetFirstUnit() != UnitIndex.None)
      {
        if (LayoutInfo.GetThirdUnit() != UnitIndex.None)
        {
          result.SetFirstUnit(LayoutInfo.GetThirdUnit());
          result.SetThirdUnit(LayoutInfo.GetFirstUnit());
          return;
        }
      }

      if (LayoutInfo.GetFirstUnit() != UnitIndex.None)
      {
        if (LayoutInfo.GetSecondUnit() != UnitIndex.None || LayoutInfo.GetFourthUnit() != UnitIndex.None)
        {
          this.SwapLeftCenter(ref result);
        }

        return;
      }

      if (LayoutInfo.GetThirdUnit() != UnitIndex.None)
      {
        if (LayoutInfo.GetSecondUnit() != UnitIndex.None || LayoutInfo.GetFourthUnit() != UnitIndex.None)
        {
          this.SwapRightCenter(ref result);
        }
      }
    }

    /// <summary>
    /// The center slot is preferred, and the bottom slot is used only when center is empty. With
    /// both empty the layout is left as it was.
    /// </summary>
    private void SwapLeftCenter(ref TextCompareControl.LayoutInfo result)
    {
      if (LayoutInfo.GetSecondUnit() != UnitIndex.None)
      {
        result.SetFirstUnit(LayoutInfo.GetSecondUnit());
        result.SetSecondUnit(LayoutInfo.GetFirstUnit());

        return;
      }

      if (LayoutInfo.GetFourthUnit() != UnitIndex.None)
      {
        result.SetFirstUnit(LayoutInfo.GetFourthUnit());
        result.SetFourthUnit(LayoutInfo.GetFirstUnit());
      }
    }

    /// <summary>
    /// Same preference as SwapLeftCenter, but the right unit is exchanged with center, or with
    /// bottom when center is empty.
    /// </summary>
    private void SwapRightCenter(ref TextCompareControl.LayoutInfo result)
    {
      if (LayoutInfo.GetSecondUnit() != UnitIndex.None)
      {
        result.SetSecondUnit(LayoutInfo.GetThirdUnit());
        result.SetThirdUnit(LayoutInfo.GetSecondUnit());

        return;
      }

      if (LayoutInfo.GetFourthUnit() != UnitIndex.None)
      {
        result.SetFourthUnit(LayoutInfo.GetThirdUnit());
        result.SetThirdUnit(LayoutInfo.GetFourthUnit());
      }
    }

    #region IAction Members

    /// <summary>
    /// LeftRight is always offered. The other two pairs need exactly three visible units, an
    /// occupied outer slot, and an occupied center or bottom slot. Any other SwapPair value gives
    /// false.
    /// </summary>
    public bool Enabled
    {
      get
      {
        switch (type)
        {
          case SwapPair.LeftRight:
            return true;

          case SwapPair.LeftCenter:
            if (compareControl.UnitsContainer.VisibleCount == 3)
            {
              if (LayoutInfo.GetFirstUnit() != UnitIndex.None)
              {
                return LayoutInfo.GetSecondUnit() != UnitIndex.None || LayoutInfo.GetFourthUnit() != UnitIndex.None;
              }
            }

            return false;

          case SwapPair.RightCenter:
            if (compareControl.UnitsContainer.VisibleCount == 3)
            {
              if (LayoutInfo.GetThirdUnit() != UnitIndex.None)
              {
                return LayoutInfo.GetSecondUnit() != UnitIndex.None || LayoutInfo.GetFourthUnit() != UnitIndex.None;
              }
            }

            return false;
        }

        return false;
      }
    }

    public string Description
    {
      get { return "Swap Action"; }
    }

    /// <summary>
    /// Enabled is not checked here, and the layout is written back and true returned even when the
    /// helper changed nothing.
    /// </summary>
    public bool Execute(params object[] args)
    {
      var info = LayoutInfo;

      switch (type)
      {
        case SwapPair.LeftRight:
          this.SwapLeftRight(ref info);
          break;
        case SwapPair.LeftCenter:
          this.SwapLeftCenter(ref info);
          break;
        case SwapPair.RightCenter:
          this.SwapRightCenter(ref info);
          break;
      }

      compareControl.LayoutManager.SetLayoutInfo(info);

      return true;
    }

    #endregion

    protected enum SwapPair
    {
      LeftRight,
      LeftCenter,
      RightCenter
    }
  }

  public class SwapLeftCenterAction : SwapAction
  {
    public SwapLeftCenterAction(TextCompareControl compareControl)
      : base(compareControl, SwapPair.LeftCenter)
    {
    }
  }

  public class SwapLeftRightAction : SwapAction
  {
    public SwapLeftRightAction(TextCompareControl compareControl)
      : base(compareControl, SwapPair.LeftRight)
    {
    }
  }
}
