using System.Collections.Generic;
using DevExpress.XtraBars;

namespace Devart.Shell.Studio.Main
{
  /// <summary>
  /// Lays out the main window's bars: the main menu takes the whole first row at the top; the
  /// toolbars docked at each side are packed into rows in the order of their row and column, so
  /// no two share a place; the status bar keeps the bottom edge.
  /// </summary>
  internal static class BarLayoutHelper
  {
    public static void ApplyMenuLayout(BarManager barManager)
    {
      if (barManager == null)
        return;
      Bar menu = barManager.MainMenu;
      if (menu == null)
        return;
      menu.DockStyle = BarDockStyle.Top;
      menu.OptionsBar.UseWholeRow = true;
      menu.OptionsBar.MultiLine = true;
      menu.DockRow = 0;
      menu.DockCol = 0;
      menu.ApplyDockRowCol();
    }

    public static void ApplyBarLayout(BarManager barManager)
    {
      if (barManager == null)
        return;
      Dictionary<BarDockStyle, List<Bar>> sides = new Dictionary<BarDockStyle, List<Bar>>();
      foreach (Bar bar in barManager.Bars)
      {
        if (bar.IsMainMenu || bar.IsStatusBar || !bar.Visible)
          continue;
        if (bar.DockStyle == BarDockStyle.None || bar.DockStyle == BarDockStyle.Standalone)
          continue;
        List<Bar> list;
        if (!sides.TryGetValue(bar.DockStyle, out list))
          sides[bar.DockStyle] = list = new List<Bar>();
        list.Add(bar);
      }
      foreach (KeyValuePair<BarDockStyle, List<Bar>> side in sides)
      {
        List<Bar> bars = side.Value;
        bars.Sort(CompareByPlace);
        bool menuOnTop = side.Key == BarDockStyle.Top && barManager.MainMenu != null && barManager.MainMenu.Visible
          && barManager.MainMenu.DockStyle == BarDockStyle.Top;
        int firstRow = menuOnTop ? 1 : 0;
        int row = firstRow - 1;
        int col = 0;
        int groupRow = 0;
        bool newRow = true;
        foreach (Bar bar in bars)
        {
          int wanted = bar.DockRow < 0 ? int.MaxValue : bar.DockRow;
          if (newRow || wanted != groupRow || bar.OptionsBar.UseWholeRow)
          {
            row++;
            col = 0;
            groupRow = wanted;
          }
          bar.DockRow = row;
          bar.DockCol = col++;
          newRow = bar.OptionsBar.UseWholeRow;
          bar.ApplyDockRowCol();
        }
      }
    }

    private static int CompareByPlace(Bar x, Bar y)
    {
      int rowX = x.DockRow < 0 ? int.MaxValue : x.DockRow;
      int rowY = y.DockRow < 0 ? int.MaxValue : y.DockRow;
      if (rowX != rowY)
        return rowX.CompareTo(rowY);
      int colX = x.DockCol < 0 ? int.MaxValue : x.DockCol;
      int colY = y.DockCol < 0 ? int.MaxValue : y.DockCol;
      return colX.CompareTo(colY);
    }
  }
}
