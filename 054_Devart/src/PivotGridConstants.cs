/*
 * Holds fixed identifiers and display strings for a PivotGrid tool window. The window GUID is
 * parsed once into a static field, and a getter hands it out.
 */
using System;

internal static class PivotGridConstants
{
  public const string PivotGridCommandSetGuid = "2BDA1684-5913-4b83-A006-83D99DB4246B";

  public const string PivotGridToolbarGuid = "5EFC6F1A-1496-46ab-8E84-A58A97CDB2E3";

  private static readonly Guid toolWindowGuid = new Guid("{F17CDC7E-7393-4e84-ACF8-E36FE4DD43E7}");

  public static string GetWindowTitle()
  {
    return "PivotGrid";
  }

  public static string GetCategoryName()
  {
    return "PivotGrid";
  }

  public static string GetToolbarName()
  {
    return "PivotGrid Toolbar";
  }

  public static string GetMenuName()
  {
    return "PivotGrid";
  }

  public static Guid GetToolWindowGuid()
  {
    return toolWindowGuid;
  }
}
