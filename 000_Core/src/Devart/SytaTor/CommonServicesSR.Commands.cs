// The commands' texts and tool tips of 054's CommandRegistration (the explorer, Find Object, summary and project commands); each answers its own key, like the others of CommonServicesSR.
namespace Devart.SytaTor
{
  public static partial class CommonServicesSR
  {
    public static string ClearFilter
    {
      get { return "ClearFilter"; }
    }

    public static string DatabaseFindCmdText
    {
      get { return "DatabaseFindCmdText"; }
    }

    public static string DatabaseFindCmdTooltip
    {
      get { return "DatabaseFindCmdTooltip"; }
    }

    public static string NavigateBackCmdText
    {
      get { return "NavigateBackCmdText"; }
    }

    public static string NavigateBackCmdToolTip
    {
      get { return "NavigateBackCmdToolTip"; }
    }

    public static string NavigateForwardCmdText
    {
      get { return "NavigateForwardCmdText"; }
    }

    public static string NavigateForwardCmdToolTip
    {
      get { return "NavigateForwardCmdToolTip"; }
    }

    public static string NavigateToSourceCmdText
    {
      get { return "NavigateToSourceCmdText"; }
    }

    public static string NavigateToSourceCmdToolTip
    {
      get { return "NavigateToSourceCmdToolTip"; }
    }

    public static string NavigateUpCmdText
    {
      get { return "NavigateUpCmdText"; }
    }

    public static string NavigateUpCmdToolTip
    {
      get { return "NavigateUpCmdToolTip"; }
    }

    public static string NewConnectionCmdText
    {
      get { return "NewConnectionCmdText"; }
    }

    public static string ProjectAddConnectionCmdText
    {
      get { return "ProjectAddConnectionCmdText"; }
    }

    public static string ProjectAddConnectionCmdTooltip
    {
      get { return "ProjectAddConnectionCmdTooltip"; }
    }

    public static string ShowFilterSettings
    {
      get { return "ShowFilterSettings"; }
    }

    public static string ShowFilterSettingsTooltip
    {
      get { return "ShowFilterSettingsTooltip"; }
    }

    public static string SummaryDataCmdText
    {
      get { return "SummaryDataCmdText"; }
    }

    public static string SummaryDataCmdToolTip
    {
      get { return "SummaryDataCmdToolTip"; }
    }

    public static string SummaryDdlCmdText
    {
      get { return "SummaryDdlCmdText"; }
    }

    public static string SummaryDdlCmdToolTip
    {
      get { return "SummaryDdlCmdToolTip"; }
    }

    public static string SummaryPropertiesCmdText
    {
      get { return "SummaryPropertiesCmdText"; }
    }

    public static string SummaryPropertiesCmdToolTip
    {
      get { return "SummaryPropertiesCmdToolTip"; }
    }

    public static string SyncWithDbExplorerCmdText
    {
      get { return "SyncWithDbExplorerCmdText"; }
    }

    public static string ViewDataSourceCmdText
    {
      get { return "ViewDataSourceCmdText"; }
    }

    public static string ViewDataSourceCmdToolTip
    {
      get { return "ViewDataSourceCmdToolTip"; }
    }

    public static string ViewExplorerCmdText
    {
      get { return "ViewExplorerCmdText"; }
    }

    public static string ViewExplorerCmdToolTip
    {
      get { return "ViewExplorerCmdToolTip"; }
    }

    public static string ViewFindObjectsResultsCmdText
    {
      get { return "ViewFindObjectsResultsCmdText"; }
    }

    public static string ViewFindObjectsResultsCmdTooltip
    {
      get { return "ViewFindObjectsResultsCmdTooltip"; }
    }

    public static string ViewSummaryCmdText
    {
      get { return "ViewSummaryCmdText"; }
    }

    public static string ViewSummaryCmdToolTip
    {
      get { return "ViewSummaryCmdToolTip"; }
    }
  }
}
