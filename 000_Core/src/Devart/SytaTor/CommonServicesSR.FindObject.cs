// The search windows' strings (032); each answers its own key, like the others of CommonServicesSR.
namespace Devart.SytaTor
{
  public static partial class CommonServicesSR
  {
    public static string DataMask
    {
      get { return "DataMask"; }
    }

    public static string FindObject
    {
      get { return "FindObject"; }
    }

    public static string FindObjectControl_lbSchemaText
    {
      get { return "FindObjectControl_lbSchemaText"; }
    }

    public static string FindObjectForm_Invalid_DataMask
    {
      get { return "FindObjectForm_Invalid_DataMask"; }
    }

    public static string FindObjectForm_No_Database
    {
      get { return "FindObjectForm_No_Database"; }
    }

    public static string FindObjectForm_No_ObjectTypes
    {
      get { return "FindObjectForm_No_ObjectTypes"; }
    }

    public static string FindObjectForm_SearchCanceled
    {
      get { return "FindObjectForm_SearchCanceled"; }
    }

    public static string FindObjectForm_StartSearch
    {
      get { return "FindObjectForm_StartSearch"; }
    }

    public static string FindObjectForm_StopSearch
    {
      get { return "FindObjectForm_StopSearch"; }
    }

    public static string FindObjectResultsCaption
    {
      get { return "FindObjectResultsCaption"; }
    }

    public static string FindObjectResultsCaption_FindFull
    {
      get { return "FindObjectResultsCaption_FindFull"; }
    }

    public static string FindOptions
    {
      get { return "FindOptions"; }
    }

    public static string LinesFound
    {
      get { return "LinesFound"; }
    }

    public static string LookIn
    {
      get { return "LookIn"; }
    }

    public static string MatchingObjects
    {
      get { return "MatchingObjects"; }
    }

    public static string NavigateToDataCmdText
    {
      get { return "NavigateToDataCmdText"; }
    }

    public static string NavigateToDataCmdToolTip
    {
      get { return "NavigateToDataCmdToolTip"; }
    }

    public static string NavigateToDataHint
    {
      get { return "NavigateToDataHint"; }
    }

    public static string NavigateToSourceHint
    {
      get { return "NavigateToSourceHint"; }
    }

    public static string SourceTextMask
    {
      get { return "SourceTextMask"; }
    }

    public static string TotalFound
    {
      get { return "TotalFound"; }
    }
  }
}
