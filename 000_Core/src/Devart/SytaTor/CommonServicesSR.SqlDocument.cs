// The SQL document's commands' texts and tool tips of 054's CommandBarSetup (execute, parameters, history, the profiler's history, the SQL menu); each answers its own key, like the others of CommonServicesSR.
namespace Devart.SytaTor
{
  public static partial class CommonServicesSR
  {
    public static string AddParameterCmdText
    {
      get { return "AddParameterCmdText"; }
    }

    public static string AddParameterCmdToolTip
    {
      get { return "AddParameterCmdToolTip"; }
    }

    public static string CreateDataReportCmdText
    {
      get { return "CreateDataReportCmdText"; }
    }

    public static string CreateDataReportCmdToolTip
    {
      get { return "CreateDataReportCmdToolTip"; }
    }

    public static string DatabaseSelectorCmdText
    {
      get { return "DatabaseSelectorCmdText"; }
    }

    public static string DatabaseSelectorCmdToolTip
    {
      get { return "DatabaseSelectorCmdToolTip"; }
    }

    public static string DesignSqlCmdText
    {
      get { return "DesignSqlCmdText"; }
    }

    public static string DesignSqlCmdToolTip
    {
      get { return "DesignSqlCmdToolTip"; }
    }

    public static string ExecPlanCmdText
    {
      get { return "ExecPlanCmdText"; }
    }

    public static string ExecPlanCmdToolTip
    {
      get { return "ExecPlanCmdToolTip"; }
    }

    public static string ExecuteCmdText
    {
      get { return "ExecuteCmdText"; }
    }

    public static string ExecuteCurrentCmdText
    {
      get { return "ExecuteCurrentCmdText"; }
    }

    public static string ExecuteCurrentCmdToolTip
    {
      get { return "ExecuteCurrentCmdToolTip"; }
    }

    public static string ExecuteSelectionCmdText
    {
      get { return "ExecuteSelectionCmdText"; }
    }

    public static string ExecutionOptionsCmdText
    {
      get { return "ExecutionOptionsCmdText"; }
    }

    public static string HistoryCmdText
    {
      get { return "HistoryCmdText"; }
    }

    public static string HistoryCmdToolTip
    {
      get { return "HistoryCmdToolTip"; }
    }

    public static string InsertSqlCmdText
    {
      get { return "InsertSqlCmdText"; }
    }

    public static string InsertSqlCmdToolTip
    {
      get { return "InsertSqlCmdToolTip"; }
    }

    public static string MoveDownParameterCmdText
    {
      get { return "MoveDownParameterCmdText"; }
    }

    public static string MoveDownParameterCmdToolTip
    {
      get { return "MoveDownParameterCmdToolTip"; }
    }

    public static string MoveUpParameterCmdText
    {
      get { return "MoveUpParameterCmdText"; }
    }

    public static string MoveUpParameterCmdToolTip
    {
      get { return "MoveUpParameterCmdToolTip"; }
    }

    public static string NextCmdText
    {
      get { return "NextCmdText"; }
    }

    public static string NextCmdToolTip
    {
      get { return "NextCmdToolTip"; }
    }

    public static string OptionsCmdText
    {
      get { return "OptionsCmdText"; }
    }

    public static string ParametersCmdText
    {
      get { return "ParametersCmdText"; }
    }

    public static string ParametersCmdToolTip
    {
      get { return "ParametersCmdToolTip"; }
    }

    public static string PrevCmdText
    {
      get { return "PrevCmdText"; }
    }

    public static string PrevCmdToolTip
    {
      get { return "PrevCmdToolTip"; }
    }

    public static string ProfilerHistoryEditLabelCmdText
    {
      get { return "ProfilerHistoryEditLabelCmdText"; }
    }

    public static string ProfilerHistoryEditLabelCmdToolTip
    {
      get { return "ProfilerHistoryEditLabelCmdToolTip"; }
    }

    public static string ProfilerHistoryGetNewResultsCmdText
    {
      get { return "ProfilerHistoryGetNewResultsCmdText"; }
    }

    public static string ProfilerHistoryGetNewResultsCmdToolTip
    {
      get { return "ProfilerHistoryGetNewResultsCmdToolTip"; }
    }

    public static string ProfilerHistoryMenu
    {
      get { return "ProfilerHistoryMenu"; }
    }

    public static string ProfilerHistoryRemoveAllCmdText
    {
      get { return "ProfilerHistoryRemoveAllCmdText"; }
    }

    public static string ProfilerHistoryRemoveAllCmdToolTip
    {
      get { return "ProfilerHistoryRemoveAllCmdToolTip"; }
    }

    public static string RefreshDbObjectCmdText
    {
      get { return "RefreshDbObjectCmdText"; }
    }

    public static string RefreshDbObjectCmdTooltip
    {
      get { return "RefreshDbObjectCmdTooltip"; }
    }

    public static string RemoveParameterCmdText
    {
      get { return "RemoveParameterCmdText"; }
    }

    public static string RemoveParameterCmdToolTip
    {
      get { return "RemoveParameterCmdToolTip"; }
    }

    public static string ScriptChangesCmdTooltip
    {
      get { return "ScriptChangesCmdTooltip"; }
    }

    public static string ScriptChangesToClipboardCmdTooltip
    {
      get { return "ScriptChangesToClipboardCmdTooltip"; }
    }

    public static string ScriptChangesToQueryCmdTooltip
    {
      get { return "ScriptChangesToQueryCmdTooltip"; }
    }

    public static string SqlMenu
    {
      get { return "SqlMenu"; }
    }

    public static string SqlProfilingModeCmdText
    {
      get { return "SqlProfilingModeCmdText"; }
    }

    public static string SqlProfilingModeCmdToolTip
    {
      get { return "SqlProfilingModeCmdToolTip"; }
    }

    public static string TextViewCmdText
    {
      get { return "TextViewCmdText"; }
    }

    public static string TextViewCmdToolTip
    {
      get { return "TextViewCmdToolTip"; }
    }

    public static string UpdateDatabaseCmdText
    {
      get { return "UpdateDatabaseCmdText"; }
    }

    public static string UpdateDatabaseCmdTooltip
    {
      get { return "UpdateDatabaseCmdTooltip"; }
    }
  }
}
