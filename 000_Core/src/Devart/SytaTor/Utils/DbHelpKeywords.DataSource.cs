// The Data Source window's help topic (054); it answers its own name, like the others of DbHelpKeywords.
namespace Devart.SytaTor.Utils
{
  public static partial class DbHelpKeywords
  {
    public static string DataSourceWindow
    {
      get { return "DataSourceWindow"; }
    }
  }
}
