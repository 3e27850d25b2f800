// The debugging option page's captions (054); each answers its own key, like the others of DebuggerRes.
namespace Devart.Shell
{
  internal partial class DebuggerRes
  {
    public static string DebuggingGeneralOptions_lbSec_Text
    {
      get { return "DebuggingGeneralOptions_lbSec_Text"; }
    }

    public static string DebuggingGeneralOptions_lbTimeout_Text
    {
      get { return "DebuggingGeneralOptions_lbTimeout_Text"; }
    }
  }
}
