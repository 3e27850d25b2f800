/*
 * Collapses the outlining regions that contain no added lines in each visible compare unit's
 * editor, or expands them all. Execute reads the requested behavior and runs SmartCollapseInternal
 * or ExpandInternal on the visible units through ActionForEach, inside the control's
 * BeginUpdate/EndUpdate. In Auto mode it tries to collapse first and expands everything only when
 * no unit changed. Both internal methods change regions inside the draw manager's multiple
 * operation and an editor compound action, and re-render the unit only if something changed.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Devart.Shell.Compare;
using Devart.IoC;

namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// Represents a "smart collapse" action in textual files
  /// </summary>
  public class SmartCollapseAction : IAction
  {
    #region Fields
    private readonly TextCompareControl compareControl;
    #endregion

    #region Constructors
    /// <summary>
    /// Constructs new instance of <see cref="SmartCollapseAction"/> class
    /// </summary>
    /// <param name="compareControl">Parent compare control</param>
    public SmartCollapseAction(TextCompareControl compareControl)
    {
      this.compareControl = compareControl;
    }
    #endregion

    #region Methods
    /// <summary>
    /// Gets list of colappsable regions from unit editor
    /// </summary>
    /// <param name="unit"><see cref="CompareUnit"/></param>
    /// <returns>List of <see cref="ICollapsableRegion"/></returns>
    private IList<ICollapsableRegion> GetCollapsableRegions(CompareUnit unit)
    {
      ICollapsableEditor textEditor = unit.Editor as ICollapsableEditor;
      if (textEditor == null)
        return null;
      return textEditor.GetCollapsableRegions();
    }

    /// <summary>
    /// Collapse unviewing regions
    /// </summary>
    /// <param name="unit"><see cref="CompareUnit"/> to work with</param>
    /// <returns><see langword="true"/> if collapsed something, <see langword="false"/> otherwise</returns>
    private bool SmartCollapseInternal(CompareUnit unit)
    {
      IList<ICollapsableRegion> regions = GetCollapsableRegions(unit);
      if (regions == null || regions.Count == 0)
        return false;
      List<CompareUnit.DiffNavigator.NavigationBlock> states = unit.NavigateHelper.GetNavigationBlocks();
      List<ICollapsableRegion> sortedRegions = new List<ICollapsableRegion>(regions);
      sortedRegions.Sort(CompareRegions);
      int lineStateIndex = 0;
      bool isBeginUpdate = false;
      compareControl.DrawManager.BeginMultipleOperation();
      try
      {
        foreach (ICollapsableRegion region in sortedRegions)
        {
          // Skips blocks that end above this region. Regions come in top-line order, so a block
          // skipped here also ends above the top of every later region.
          while (lineStateIndex < states.Count && states[lineStateIndex].GetScope().EndLine < region.Span.Top)
          {
            lineStateIndex++;
          }
          // A region spanning a single line is never collapsed; if it is collapsed now, the
          // comparison below expands it.
          bool canCollapse = region.Span.Bottom > region.Span.Top;
          if (canCollapse)
          {
            for (int i = lineStateIndex; i < states.Count; i++)
            {
              // Stops at the first block that starts below the region, so only blocks that can
              // overlap it are checked.
              if (states[i].GetScope().StartLine > region.Span.Bottom)
                break;
              if (states[i].IsAddition())
              {
                int endLine = states[i].GetScope().EndLine;
                // For a standalone addition the last line of its scope is not counted. Example: a
                // standalone scope of 10..14 gives endLine 13, so a region with top 12 overlaps
                // (12 < 13) and stays expanded, while a region with top 13 does not and may
                // collapse.
                if (states[i].IsStandalone())
                  endLine--;
                if (region.Span.Bottom >= states[i].GetScope().StartLine && region.Span.Top < endLine)
                {
                  canCollapse = false;
                  break;
                }
              }
            }
          }
          // Only regions whose state differs are touched, so a collapsed region that now covers an
          // addition gets expanded.
          if (region.IsCollapsed != canCollapse)
          {
            // The compound action is opened on the first change only, so a unit with nothing to
            // change starts none.
            if (!isBeginUpdate)
            {
              isBeginUpdate = true;
              ((ITextEditor)unit.Editor).StartCompoundAction("Smart Collapse");
            }
            region.IsCollapsed = canCollapse;
          }
        }
      }
      finally
      {
        // The nested finally ends the draw manager's multiple operation even if finishing the
        // compound action throws.
        try
        {
          if (isBeginUpdate)
            ((ITextEditor)unit.Editor).FinishCompoundAction();
        }
        finally
        {
          compareControl.DrawManager.CancelMultipleOperation();
        }
      }

      if (isBeginUpdate)
        compareControl.DrawManager.ManualRender(unit, true);

      return isBeginUpdate;
    }

    /// <summary>
    /// Expands all regions with differences
    /// </summary>
    /// <param name="unit"><see cref="CompareUnit"/> to wor with</param>
    /// <returns><see langword="true"/> if has differences, <see langword="false"/> otherwise</returns>
    private bool ExpandInternal(CompareUnit unit)
    {
      // Region order does not matter here: every collapsed region is expanded, and the result is
      // true only if at least one was collapsed.
      IList<ICollapsableRegion> regions = GetCollapsableRegions(unit);
      if (regions == null || regions.Count == 0)
        return false;

      bool isBeginUpdate = false;
      compareControl.DrawManager.BeginMultipleOperation(true);
      try
      {
        foreach (ICollapsableRegion region in regions)
        {
          if (region.IsCollapsed)
          {
            if (!isBeginUpdate)
            {
              isBeginUpdate = true;
              ((ITextEditor)unit.Editor).StartCompoundAction("Smart Expand");
            }
            region.IsCollapsed = false;
          }
        }
      }
      finally
      {
        try
        {
          if (isBeginUpdate)
            ((ITextEditor)unit.Editor).FinishCompoundAction();
        }
        finally
        {
          compareControl.DrawManager.CancelMultipleOperation();
        }
      }

      if (isBeginUpdate)
        compareControl.DrawManager.ManualRender(unit, true);

      return isBeginUpdate;
    }

    /// <summary>
    /// Compares two <see cref="ICollapsableRegion"/> by their regions
    /// </summary>
    /// <param name="region1"><see cref="ICollapsableRegion"/> to compare</param>
    /// <param name="region2"><see cref="ICollapsableRegion"/> to compare</param>
    /// <returns>A negative value, zero or a positive value by the top line and then by the bottom line.</returns>
    private int CompareRegions(ICollapsableRegion region1, ICollapsableRegion region2)
    {
      if (region1.Span.Top != region2.Span.Top)
        return region1.Span.Top.CompareTo(region2.Span.Top);
      return region1.Span.Bottom.CompareTo(region2.Span.Bottom);
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets a value indicating whether <see cref="SmartCollapseAction"/> is valid.
    /// </summary>
    /// <value><see langword="true"/> if enabled; otherwise, <see langword="false"/>.</value>
    public bool Enabled
    {
      get
      {
        // Enabled only when outlining is on and at least one visible unit's editor supports
        // collapsable regions.
        if (!compareControl.Options.UseOutlining)
          return false;
        foreach (CompareUnit unit in compareControl.UnitsContainer.VisibleUnits)
        {
          if (unit.Editor is ICollapsableEditor)
            return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Gets the description.
    /// </summary>
    public string Description
    {
      get { return "Expand Code Differences"; }
    }
    #endregion

    #region IAction Members
    /// <summary>
    /// Runs the action on every visible unit, because &amp;= does not short-circuit. It returns
    /// true only if each call returned true, and true when there are no visible units.
    /// </summary>
    private bool ActionForEach(Predicate<CompareUnit> action)
    {
      bool result = true;
      foreach (CompareUnit unit in compareControl.UnitsContainer.VisibleUnits)
        result &= action(unit);
      return result;
    }

    /// <summary>
    /// Executes a smart collapse action.
    /// </summary>
    /// <param name="args">The action arguments.</param>
    public virtual bool Execute(params object[] args)
    {
      // The behavior argument is used only when it is the single argument; anything else means
      // Auto.
      SmartCollapseBehavior behavior = (args.Length == 1 && (args[0] is SmartCollapseBehavior))
                                        ? (SmartCollapseBehavior)args[0]
                                        : SmartCollapseBehavior.Auto;
      compareControl.BeginUpdate();
      try
      {
        bool result = false;
        switch (behavior)
        {
          case SmartCollapseBehavior.Collapse:
            // Collapse proceeds only when every visible unit has at least one region, and its
            // result is then true only if every unit changed something.
            if (ActionForEach(delegate(CompareUnit unit)
            {
              return GetCollapsableRegions(unit) != null && GetCollapsableRegions(unit).Count > 0;
            }))
              result = ActionForEach(delegate(CompareUnit unit) { return SmartCollapseInternal(unit); });
            break;
          case SmartCollapseBehavior.Expand:
            result = ActionForEach(delegate(CompareUnit unit) { return ExpandInternal(unit); });
            break;
          case SmartCollapseBehavior.Auto:
            // |= does not short-circuit, so each visible unit is processed even after another one
            // has changed.
            foreach (CompareUnit visibleUnit in compareControl.UnitsContainer.VisibleUnits)
              result |= SmartCollapseInternal(visibleUnit);
            // If no unit changed, all regions in every visible unit are expanded instead.
            if (!result)
              result = ActionForEach(delegate(CompareUnit unit) { return ExpandInternal(unit); });
            break;
        }
        // After a change, the active unit's line selection is reset from its caret, passing the
        // line (Y) before the column (X).
        if (result && compareControl.ActiveUnit != null && compareControl.ActiveUnit.Editor != null)
        {
          Point pos = ((ITextEditor)compareControl.ActiveUnit.Editor).CaretPosition;
          compareControl.ActiveUnit.NavigateHelper.SelectLineRange(pos.Y, pos.X);
        }
        // Always reports success; EndUpdate in the finally block pairs with the BeginUpdate above
        // even on an exception.
        return true;
      }
      finally
      {
        compareControl.EndUpdate();
      }
    }
    #endregion
  }
}
