using System.Runtime.CompilerServices;

namespace Devart.SytaTor.Wizards
{
  /// <summary>
  /// The captions of 001's data compare wizard pages. No resource file holds these texts, so each property answers
  /// its own key, the same each time.
  /// </summary>
  internal static class WizardsRes
  {
    public static string DataComparerConnectionsPage_chkCompareViewsText { get { return Key(); } }

    public static string DataComparerConnectionsPage_chkDifferenceText { get { return Key(); } }

    public static string DataComparerConnectionsPage_chkIdenticalText { get { return Key(); } }

    public static string DataComparerConnectionsPage_chkInSourceText { get { return Key(); } }

    public static string DataComparerConnectionsPage_chkInTargetText { get { return Key(); } }

    public static string DataComparerConnectionsPage_gbDisplayText { get { return Key(); } }

    public static string DataComparerOptions_chkCommitText { get { return Key(); } }

    public static string DataComparerOptions_chkCompareBlobText { get { return Key(); } }

    public static string DataComparerOptions_chkDisableKeyText { get { return Key(); } }

    public static string DataComparerOptions_chkIgnoreCaseText { get { return Key(); } }

    public static string DataComparerOptions_chkPaginalModeText { get { return Key(); } }

    public static string DataComparerOptions_gbComparisonText { get { return Key(); } }

    public static string DataComparerOptions_gbSyncronizationText { get { return Key(); } }

    public static string DataComparerOptions_lbCommitAfterText { get { return Key(); } }

    public static string DataComparerOptions_lbCommitRecordsText { get { return Key(); } }

    public static string DataComparerOptions_lbPageLengthText { get { return Key(); } }

    private static string Key([CallerMemberName] string key = null)
    {
      return key;
    }
  }
}
