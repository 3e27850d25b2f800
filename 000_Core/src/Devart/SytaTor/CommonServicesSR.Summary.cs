// The summary window's texts (054's SummaryWindow2 and its panels); each answers its own key, like the others of CommonServicesSR.
namespace Devart.SytaTor
{
  public static partial class CommonServicesSR
  {
    public static string NoSummaryInfo
    {
      get { return "NoSummaryInfo"; }
    }

    public static string NoSummaryInfoForSeveralObjects
    {
      get { return "NoSummaryInfoForSeveralObjects"; }
    }

    public static string SummaryInfoLoading
    {
      get { return "SummaryInfoLoading"; }
    }

    public static string SummaryViewNotSupportedBySummaryObject
    {
      get { return "SummaryViewNotSupportedBySummaryObject"; }
    }

    public static string SummaryItemsCount
    {
      get { return "SummaryItemsCount"; }
    }

    public static string SummaryNoObjectsSelected
    {
      get { return "SummaryNoObjectsSelected"; }
    }

    /// <summary>Formatted with the number of selected objects.</summary>
    public static string SelectedObjects
    {
      get { return "SelectedObjects {0}"; }
    }
  }
}
