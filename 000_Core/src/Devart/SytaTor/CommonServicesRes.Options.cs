// The output option page's captions (054); each answers its own key, like the others of CommonServicesRes.
namespace Devart.SytaTor
{
  internal partial class CommonServicesRes
  {
    public static string EnvOutputOptions_chkDeleteLogFile_Text
    {
      get { return "EnvOutputOptions_chkDeleteLogFile_Text"; }
    }

    public static string EnvOutputOptions_chkEnableLogging_Text
    {
      get { return "EnvOutputOptions_chkEnableLogging_Text"; }
    }

    public static string EnvOutputOptions_chkHandleExceptions_Text
    {
      get { return "EnvOutputOptions_chkHandleExceptions_Text"; }
    }

    public static string EnvOutputOptions_chkShowEventTime_Text
    {
      get { return "EnvOutputOptions_chkShowEventTime_Text"; }
    }

    public static string EnvOutputOptions_chkWriteToSqlLog_Text
    {
      get { return "EnvOutputOptions_chkWriteToSqlLog_Text"; }
    }
  }
}
